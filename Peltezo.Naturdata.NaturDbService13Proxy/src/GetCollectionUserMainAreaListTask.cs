using System;
using System.Collections.Generic;
using Peltezo.Naturdata.Domain;
using Peltezo.Naturdata.Domain.ApiContracts;
using Peltezo.Naturdata.Domain.ApiContracts.MainAreas;
using Peltezo.Naturdata.Domain.Tasks;
using log4net;

namespace Peltezo.Naturdata.NaturDbService13Proxy
{
    /// <summary>
    /// Fetches the current user's main areas and hands them to the callback; the title can be
    /// replaced before running.
    /// </summary>
    public class GetCollectionUserMainAreaListTask : WSTaskBase
    {
        private readonly Action<IEnumerable<MainAreaItemDto>> _taskCompleted;
        private readonly ICurrentUser _currentUser;
        private readonly bool _isOnlyOwn;
        private string _title = "Hent mine steder";

        /// <summary>
        /// Arguments are not checked; a null callback or user only fails when the call runs.
        /// </summary>
        public GetCollectionUserMainAreaListTask(ILog log, Action<IEnumerable<MainAreaItemDto>> taskCompleted, 
                                                 ICurrentUser currentUser, bool isOnlyOwn) : base(log)
        {
            _taskCompleted = taskCompleted;
            _currentUser = currentUser;
            _isOnlyOwn = isOnlyOwn;
        }

        public override string Title
        {
            get { return _title; }
        }

        public void SetTitle(string title)
        {
            _title = title;
        }

        public override IEnumerable<ReceiptStructure> ExecuteWSCall()
        {
            // Uses the municipality from the current user's metadata; the page argument is fixed
            // at 1, so only that page is requested.
            var url = ApiUrls.GetMainAreas(_currentUser.GetMetadata().MunicipalityID, 1, _isOnlyOwn, true);
            var result = GetApiData<SearchResponse<MainAreaItemDto>>(url);
            // The callback runs only on success; failures reach the caller through the receipts
            // alone.
            if(result.Success)
            {
                _taskCompleted(result.Data.Items);
            }
            return result.ToReceipts();
        }

    }
}
