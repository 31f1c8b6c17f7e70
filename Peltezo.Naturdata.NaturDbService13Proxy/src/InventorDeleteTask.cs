using System.Collections.Generic;
using Peltezo.Naturdata.Domain;
using Peltezo.Naturdata.Domain.ApiContracts;
using Peltezo.Naturdata.Domain.Tasks;
using log4net;

namespace Peltezo.Naturdata.NaturDbService13Proxy
{
    /// <summary>
    /// Deletes one surveyor by id through the API; the name is used only in the title shown to the
    /// user.
    /// </summary>
    public class InventorDeleteTask : WSTaskBase
    {
        private readonly int _inventorId;
        private readonly string _inventorName;

        public InventorDeleteTask(ILog log, int inventorId, string inventorName)
            : base(log)
        {
            _inventorId = inventorId;
            _inventorName = inventorName;
        }

        public override string Title
        {
            get
            {
                return "Sletter inventører: " + _inventorName;
            }
        }

        public override IEnumerable<ReceiptStructure> ExecuteWSCall()
        {
            var url = ApiUrls.DeleteInventor(_inventorId);
            var result = base.DeleteApiData<int>(url);
            var receipts = result.ToReceipts();
            // On failure the receipt messages become the user-visible sub-result; in both cases
            // the receipts are returned to the caller.
            if (!result.Success)
            {
                base.ExecutionResult.AddNewSubResult(GetReceiptMessages(receipts));
            }
            else
            {
                base.ExecutionResult.AddNewSubResult("Inventører blev succesfuldt slettet");
            }

            return receipts;
        }
    }
}
