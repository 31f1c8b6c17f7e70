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
    /// Refreshes the local region list; the metadata index repository goes to the base, the region
    /// repository is used for the download.
    /// </summary>
    public class GetRegionListTask : MetatadataTaskBase, IProxyTask<RegionDto, RegionStructure>
    {
        private readonly IRegionRepository _repository;

        public GetRegionListTask(IRegionRepository repository, IClientMetadataRepository metadataRepository, ILog log) : base(metadataRepository, log)
        {
            if (null == repository)
                throw new ArgumentNullException("repository");

            _repository = repository;
        }

        public override string Title
        {
            get { return "Henter kommune eller region"; }
        }

        /// <summary>
        /// Download and storage are left to the repository; the empty receipt list means this
        /// method itself never reports a failure.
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
                return "Regions";
            }
        }
    }
}
