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
    /// Downloads the species lists through the repository; the "Species" key must match the one in
    /// MetadataTasksBuilder.
    /// </summary>
    public class GetSpeciesListTask : MetatadataTaskBase, IProxyTask<SpeciesDto, SpeciesStructure>
    {
        private readonly ISpeciesRepository _repository;

        public GetSpeciesListTask(ISpeciesRepository repository, IClientMetadataRepository metadataRepository, ILog log)
        : base(metadataRepository, log)
        {
            if (repository == null) throw new ArgumentNullException("repository");
            _repository = repository;
        }

        public override string Title
        {
            get { return "Henter artslister"; }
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
            get { return "Species"; }
        }
    }
}
