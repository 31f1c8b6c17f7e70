using System.Collections.Generic;
using System.Linq;
using Peltezo.Naturdata.Domain;
using Peltezo.Naturdata.Domain.ApiContracts;
using Peltezo.Naturdata.Domain.ApiContracts.MainAreas;
using Peltezo.Naturdata.Domain.Tasks;
using log4net;

namespace Peltezo.Naturdata.NaturDbService13Proxy
{
    /// <summary>
    /// Creates a saved place when the request id is 0 and updates the existing one otherwise; the
    /// same id test picks the title and the success message.
    /// </summary>
    public class UpdateUserMainAreaTask : WSTaskBase
    {
        private readonly UpsertMainAreaRequest _request;

        public UpdateUserMainAreaTask(ILog log, UpsertMainAreaRequest request)
            : base(log)
        {
            _request = request;
        }

        public override string Title
        {
            get { return string.Format(_request.Id == 0 ? "Mine steder oprettes: {0} " : "Mine steder opdateres: {0}", _request.Name); }
        }

        public override IEnumerable<ReceiptStructure> ExecuteWSCall()
        {
            ServiceResult<int> result;
            List<ReceiptStructure> receipts;
            if (_request.Id == 0)
            {
                var url = ApiUrls.CreateMainArea();
                result = PostApiData<int>(url, _request);
            }
            else
            {
                var url = ApiUrls.UpdateMainArea(_request.Id);
                result = PutApiData<int>(url, _request);
            }
            // Receipts are materialised once so the failure message and the returned sequence read
            // the same list.
            receipts = result.ToReceipts().ToList();

            // On failure the receipt messages become the sub-result; on success only a fixed
            // message is added.
            if (!result.Success)
            {
                ExecutionResult.AddNewSubResult(GetReceiptMessages(receipts));
            }
            else
            {
                ExecutionResult.AddNewSubResult(_request.Id == 0 ? "Mine steder blev succesfuldt oprettet" : "Mine steder blev succesfuldt opdateret");
            }

            return receipts;
        }
    }
}
