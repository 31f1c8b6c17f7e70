using System;
using System.Collections.Generic;
using System.Linq;
using Peltezo.Naturdata.Domain;
using Peltezo.Naturdata.Domain.ApiContracts;
using Peltezo.Naturdata.Domain.ApiContracts.Observations;
using Peltezo.Naturdata.Domain.Tasks;
using log4net;

namespace Peltezo.Naturdata.NaturDbService13Proxy
{
    /// <summary>
    /// Runs one activity search and hands the mapped page with its total to the callback; the
    /// callback runs only on success.
    /// </summary>
    public class SearchActivityListTask : WSTaskBase
    {

        private readonly ActivitySearchRequest _searchRequest;
        private readonly Action<ActivitySearchResultStructure> _taskCompleted;

        public SearchActivityListTask(
              ILog log
            , ActivitySearchRequest searchRequest
            , Action<ActivitySearchResultStructure> taskCompleted
            )
            : base(log)
        {

            if (searchRequest == null)
            {
                throw new ArgumentNullException("searchRequest");
            }

            _searchRequest = searchRequest;
            _taskCompleted = taskCompleted;
        }

        public override string Title
        {
            get { return "Henter aktiviteter"; }
        }

        public override IEnumerable<ReceiptStructure> ExecuteWSCall()
        {
            var requestUrl = ApiUrls.SearchActivities() ?? "";
            var result = PostApiData<SearchResponse<ActivitySearchItemDto>>(requestUrl, _searchRequest);

            if (result.Success)
            {
                var structure = new ActivitySearchResultStructure();

                // A missing total becomes 0.
                structure.Total = (int)result.Data.Total.GetValueOrDefault();
                // Location, Inventors and SpeciesItems are dereferenced directly, so each item
                // must carry them; string.Join throws on a null collection.
                structure.SearchResultStructures = result.Data.Items.Select(p => new SearchResultStructure
                {
                    ActivityId = p.Id,
                    ParentProgramName = p.ParentProgramName,
                    ProgramId = p.ProgramId,
                    ProgramName = p.ProgramName,
                    AuthorityName = p.AuthorityName,
                    StartDateTime = p.StartDateTime,
                    LocationName = p.Location.Name,
                    Inventors = string.Join(", ", p.Inventors),
                    NumberOfDoucments = p.NoOfDocuments,
                    StatusName = p.StatusName,
                    JournalNumber = p.JournalNumber,
                    SpeciesNames = string.Join(", ", p.SpeciesItems.Select(x => x.Name))
                }).ToList();

                _taskCompleted(structure);
            }

            // Receipts are returned on both success and failure, so the caller learns of a failed
            // search from them.
            return result.ToReceipts();
        }
    }
}
