using System;
using System.Collections.Generic;
using System.Linq;
using Peltezo.Naturdata.Domain;
using Peltezo.Naturdata.Domain.Metadata;
using Peltezo.Naturdata.Domain.Tasks;
using log4net;

namespace Peltezo.Naturdata.NaturDbService13Proxy
{
    /// <summary>
    /// Task that refreshes the local metadata index itself; it shares the metadata base with the
    /// reference-list tasks but passes its own repository to that base.
    /// </summary>
    public class GetClientMetadataTask : MetatadataTaskBase, IProxyTask<ClientMetadata, ClientMetadata>
    {
        private const string Prefix = "temp";
        private readonly IClientMetadataRepository _repository;

        public GetClientMetadataTask(IClientMetadataRepository repository,
                                      ILog log) : base(repository, log)
        {
            // Checked here as well as in the base call, because this class keeps its own reference
            // for DownloadMetadata.
            if (null == repository)
                throw new ArgumentNullException("repository");

            _repository = repository;
        }

        public override string Title
        {
            get { return "Download MetadataIndex"; }
        }

        /// <summary>
        /// The repository does the download and storage; no receipts are produced here, so an empty
        /// sequence counts as success to callers.
        /// </summary>
        public override IEnumerable<ReceiptStructure> DownloadMetadata()
        {
            _repository.FetchDataFromServer();
            return Enumerable.Empty<ReceiptStructure>();
        }

        /// <summary>
        /// Key naming the metadata area this task serves.
        /// </summary>
        public string AppliedForRequiredParameter
        {
            get
            {
                return "MetadataIndex";
            }
        }
    }
}
