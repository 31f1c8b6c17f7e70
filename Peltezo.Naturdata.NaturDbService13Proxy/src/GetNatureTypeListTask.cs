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
    /// Downloads habitat types through the repository; the "NatureTypes" key must match the one in
    /// MetadataTasksBuilder.
    /// </summary>
    public class GetNatureTypeListTask : MetatadataTaskBase, IProxyTask<NatureTypeDto, NatureTypeStructure>
    {
        private readonly INatureTypeRepository _repository;

        public GetNatureTypeListTask(INatureTypeRepository repository, IClientMetadataRepository metadataRepository, ILog log)
        : base(metadataRepository, log)
        {
            if (repository == null) throw new ArgumentNullException("repository");
            _repository = repository;
        }

        public override string Title
        {
            get { return "Henter habitattyper"; }
        }

        public override IEnumerable<ReceiptStructure> DownloadMetadata()
        {
            // Any exception from the repository escapes this method, and no receipts are returned.
            _repository.FetchDataFromServer();

            return Enumerable.Empty<ReceiptStructure>();
        }

        public string AppliedForRequiredParameter
        {
            get { return "NatureTypes"; }
        }
    }
}
