using System.Collections.Generic;
using Peltezo.Naturdata.Domain;
using Peltezo.Naturdata.Domain.ApiContracts;
using Peltezo.Naturdata.Domain.ApiContracts.Inventors;
using Peltezo.Naturdata.Domain.Tasks;
using log4net;

namespace Peltezo.Naturdata.NaturDbService13Proxy
{
    /// <summary>
    /// Creates a surveyor when the id is 0 and updates the surveyor with that id otherwise.
    /// </summary>
    public class InventorUpdateTask : WSTaskBase
    {
        private readonly int _inventorId;
        private readonly UpsertInventorRequest _request;

        /// <summary>
        /// The request is read by Title and ExecuteWSCall without a null check, so a null request
        /// fails there.
        /// </summary>
        public InventorUpdateTask(ILog log, int inventorId, UpsertInventorRequest request)
            : base(log)
        {
            _inventorId = inventorId;
            _request = request;
        }

        public override string Title
        {
            get
            {
                if (_inventorId == 0)
                {
                    return string.Format("Inventører oprettes: {0} {1}", _request.FirstName, _request.LastName);
                }
                return string.Format("Inventører opdateres: {0} {1}", _request.FirstName, _request.LastName);
            }
        }

        public override IEnumerable<ReceiptStructure> ExecuteWSCall()
        {
            ServiceResult<int> updateResult;
            // Id 0 means a new record: it is sent with POST to the create URL, while any other id
            // is sent with PUT to that surveyor's URL.
            if (_inventorId == 0)
            {
                var url = ApiUrls.CreateInventor();
                updateResult = base.PostApiData<int>(url, _request);
            }
            else
            {
                var url = ApiUrls.UpdateInventor(_inventorId);
                updateResult = base.PutApiData<int>(url, _request);
            }
            
            var receipts = updateResult.ToReceipts();
            // The failure text comes from the receipts; the success text depends on whether this
            // was a create or an update.
            if (!updateResult.Success)
            {
                base.ExecutionResult.AddNewSubResult(GetReceiptMessages(receipts));
            }
            else
            {
                if (_inventorId == 0)
                {
                    base.ExecutionResult.AddNewSubResult("Inventører blev succesfuldt oprettet");
                }
                else
                {
                    base.ExecutionResult.AddNewSubResult("Inventører blev succesfuldt opdateret");
                }
            }

            return receipts;
        }
    }
}
