namespace Peltezo.Naturdata.NaturDbService13Proxy
{
    using System;
    using Domain;
    using Domain.Infrastructure.Interfaces;
    using Domain.ApiContracts;
    using Domain.ApiContracts.Exports;
    using log4net;
    using Newtonsoft.Json;
    using Domain.Tasks;

    /// <summary>
    /// Holds an export criterion, a geometry format and a callback receiving the exported bytes.
    /// </summary>
    public class ExportGeometryTask : WSTaskBase
    {
        private readonly SearchCriterionStructure _searchCriterion;
        private readonly Action<byte[]> _taskCompleted;
        private readonly ExportGeomFormat _format;

        public ExportGeometryTask(SearchCriterionStructure searchCriterion, ExportGeomFormat format, Action<byte[]> taskCompleted, ILog log)
            : base(log)
        {
            // Only the criterion is checked for null; the callback and format are stored as given.
            if (searchCriterion == null)
            {
                throw new ArgumentNullException("searchCriterion");
            }
            _searchCriterion = searchCriterion;
            _taskCompleted = taskCompleted;
            _format = format;
        }
        public override string Title
        {
            get
            {
                return "Hent eksport fil";
            }
        }

        public override System.Collections.Generic.IEnumerable<ReceiptStructure> ExecuteWSCall()
        {
            var result = PostApiData<byte[]>(ApiUrls.ExportGeometry(_format), _searchCriterion.ToSearchRequest());
            if (result.Success && _taskCompleted != null)
                _taskCompleted(result.Data);
            return result.ToReceipts();
        }
    }
}
