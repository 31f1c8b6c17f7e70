using System;
using System.Collections.Generic;
using System.Linq;
using Peltezo.Naturdata.Domain.ApiContracts.Metadata;
using Peltezo.Naturdata.Domain.Metadata;
using Peltezo.Naturdata.Domain.Tasks;
using log4net;

namespace Peltezo.Naturdata.NaturDbService13Proxy
{
    /// <summary>
    /// Refreshes the local code lists; the metadata index repository goes to the base, the code
    /// list repository is used for the download.
    /// </summary>
    public class GetCodeListTask : MetatadataTaskBase, IProxyTask<CodeDto, Peltezo.Naturdata.Domain.CodeStructure>
    {
        private readonly ICodeListRepository _repository;

        public GetCodeListTask(ICodeListRepository repository, IClientMetadataRepository metadataRepository, ILog log) : base(metadataRepository, log)
        {
            if (null == repository)
                throw new ArgumentNullException("repository");

            _repository = repository;
        }

        public override string Title
        {
            get { return "Henter kodelister"; }
        }

        /// <summary>
        /// Download and storage are left to the repository; the empty receipt list means this
        /// method itself never reports a failure.
        /// </summary>
        public override IEnumerable<Domain.ReceiptStructure> DownloadMetadata()
        {
            _repository.FetchDataFromServer();
            return Enumerable.Empty<Domain.ReceiptStructure>();
        }


        /// <summary>
        /// Key naming the metadata area this task serves.
        /// </summary>
        public string AppliedForRequiredParameter
        {
            get
            {
                return "Codes";
            }
        }
    }
}
