namespace Peltezo.Naturdata.NaturDbService13Proxy
{
    using System.Collections.Generic;
    using Domain;
    using Domain.ApiContracts;
    using log4net;
    using Domain.Tasks;

    /// <summary>
    /// Deletes one of the user's main areas on the service; the name is used only in the title.
    /// </summary>
    public class DeleteUserMainAreaTask : WSTaskBase
    {
        private readonly int _mainAreaId;
        private readonly string _mainAreaName;

        public DeleteUserMainAreaTask(ILog log, int mainAreaId, string mainAreaName)
            : base(log)
        {
            _mainAreaId = mainAreaId;
            _mainAreaName = mainAreaName;
        }
        public override string Title
        {
            get
            {
                return "Sletter mine steder: " + _mainAreaName; 
            }
        }
        public override IEnumerable<ReceiptStructure> ExecuteWSCall()
        {
            var url = ApiUrls.DeleteMainArea(_mainAreaId);
            var result = DeleteApiData<int>(url);
            var receipts = result.ToReceipts();
            // On failure the service's receipt messages become the sub result, and the receipts
            // are returned either way.
            if (!result.Success)
            {
                ExecutionResult.AddNewSubResult(GetReceiptMessages(receipts));
            }
            else
            {
                ExecutionResult.AddNewSubResult("Mine steder blev succesfuldt slettet");
            }
            return receipts;
        }
    }
}
