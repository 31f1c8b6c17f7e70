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
    /// Runs one search and hands the grouped tree to the callback; the callback runs only when the
    /// call succeeds.
    /// </summary>
    public class SearchActivityTreeNodesTask : WSTaskBase
    {
        private readonly ActivitySearchRequest _searchRequest;
        private readonly Action<IList<ActivityTreeNodeStructure>> _taskCompleted;

        public SearchActivityTreeNodesTask(
              ILog log
            , ActivitySearchRequest searchRequest
            , Action<IList<ActivityTreeNodeStructure>> taskCompleted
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
            get { return "Søger efter aktiviteter"; }
        }

        public override IEnumerable<ReceiptStructure> ExecuteWSCall()
        {
            var requestUrl = ApiUrls.SearchActivityTreeNodes() ?? "";
            // The receipts are returned whether or not the call succeeded, so failures reach the
            // caller through them rather than through the callback.
            var result = PostApiData<SearchResponse<ActivityTreeNodeDto>>(requestUrl, _searchRequest);

            if (result.Success)
            {
                _taskCompleted(result.Data.Items.Select(CreateTreeNode).ToList());
            }
            return result.ToReceipts();
        }

        /// <summary>
        /// Maps a node and its whole subtree recursively; depth follows the response, so a very
        /// deep tree uses matching stack depth.
        /// </summary>
        private ActivityTreeNodeStructure CreateTreeNode(ActivityTreeNodeDto dtoNode)
        {
            var mappedTopNode = new ActivityTreeNodeStructure
            {
                Id = dtoNode.Id,
                Name = dtoNode.Name,
                Type = (ActivityTreeNodeType) dtoNode.FacetType,
                TotalActivities = dtoNode.Count,
                Children = new List<ActivityTreeNodeStructure>()
            };
            
            // A null child list yields an empty Children list, never null.
            if (dtoNode.ChildNodes != null)
            {
                foreach (var child in dtoNode.ChildNodes)
                {
                    var dtoChildNode = CreateTreeNode(child);
                    mappedTopNode.Children.Add(dtoChildNode);
                }
            }
            
            return mappedTopNode;
        }
    }
}
