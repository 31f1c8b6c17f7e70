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
    /// Downloads statuses through the repository; the "Statuses" key must match the one in
    /// MetadataTasksBuilder.
    /// </summary>
    public class GetStatusListTask : MetatadataTaskBase, IProxyTask<StatusDto, StatusStructure>
    {
        private readonly IStatusRepository _repository;

        public GetStatusListTask(IStatusRepository repository, IClientMetadataRepository metadataRepository, ILog log)
        : base(metadataRepository, log)
        {
            if (repository == null) throw new ArgumentNullException("repository");
            _repository = repository;
        }

        public override string Title
        {
            get { return "Henter statuser"; }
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
            get { return "Statuses"; }
        }
    }
}
