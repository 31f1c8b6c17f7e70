using System;
using System.Collections.Generic;
using System.Linq;
using Peltezo.Naturdata.Domain;
using Peltezo.Naturdata.Domain.ApiContracts.Metadata;
using Peltezo.Naturdata.Domain.Metadata;
using Peltezo.Naturdata.Domain.Tasks;
using log4net;

namespace Peltezo.Naturdata.NaturDbService13Proxy
{
    /// <summary>
    /// Downloads the status-based visibility list through the repository; the "VisibleByStatuses"
    /// key must match the one in MetadataTasksBuilder.
    /// </summary>
    public class GetVisibleByStatusListTask : MetatadataTaskBase, IProxyTask<VisibleByStatusDto, VisibleByStatusStructure>
    {
        private readonly IVisibleByStatusRepository _repository;

        public GetVisibleByStatusListTask(IVisibleByStatusRepository repository, IClientMetadataRepository metadataRepository, ILog log)
        : base(metadataRepository, log)
        {
            if (repository == null) throw new ArgumentNullException("repository");
            _repository = repository;
        }

        public override string Title
        {
            get { return "Henter statusbestemt visibilitetsliste"; }
        }

        public override IEnumerable<ReceiptStructure> DownloadMetadata()
        {
            // Any exception from the repository escapes this method; it never produces receipts of
            // its own.
            _repository.FetchDataFromServer();

            return Enumerable.Empty<ReceiptStructure>();
        }

        public string AppliedForRequiredParameter
        {
            get { return "VisibleByStatuses"; }
        }
    }
}
