/*
 * Base for metadata download tasks: ExecuteWSCall runs the subclass's DownloadMetadata once and,
 * only when every receipt is OK, records ClientMetadata through the metadata repository.
 */
using System.Collections.Generic;
using System.Linq;
using Peltezo.Naturdata.Domain;
using Peltezo.Naturdata.Domain.Metadata;
using Peltezo.Naturdata.Domain.Tasks;
using log4net;

namespace Peltezo.Naturdata.NaturDbService13Proxy
{
    /// <summary>
    /// A metadata download: when it succeeds, the version of the list it got (ClientMetadata) is recorded locally.
    /// </summary>
    public abstract class MetatadataTaskBase : WSTaskBase, IMetatadataTask
    {
        private readonly IClientMetadataRepository _metadataRepository;

        protected MetatadataTaskBase(IClientMetadataRepository metadataRepository, ILog log) : base(log)
        {
            _metadataRepository = metadataRepository;
        }

        public ClientMetadata ClientMetadata { get; set; }

        public abstract IEnumerable<ReceiptStructure> DownloadMetadata();

        public override IEnumerable<ReceiptStructure> ExecuteWSCall()
        {
            // ToList makes DownloadMetadata run once, and that same list is both checked and
            // returned.
            var receipts = DownloadMetadata().ToList();
            // An empty receipt list counts as OK, so a download that reports nothing still records
            // the version.
            if (IsReceiptOK(receipts))
                UpdateDownloadVersion();
            return receipts;
        }

        public void UpdateDownloadVersion()
        {
            // While ClientMetadata is null, a successful download records nothing.
            if (ClientMetadata != null)
                _metadataRepository.Upsert(ClientMetadata);
        }
    }
}
