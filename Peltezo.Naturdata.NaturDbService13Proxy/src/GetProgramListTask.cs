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
    /// Downloads programs and activity types through the repository; the "Programs" key must match
    /// the one in MetadataTasksBuilder.
    /// </summary>
    public class GetProgramListTask : MetatadataTaskBase, IProxyTask<ProgramDto, ProgramStructure>
    {
        private readonly IProgramRepository _programRepository;

        public GetProgramListTask(IProgramRepository programRepository, IClientMetadataRepository metadataRepository, ILog log)
        : base(metadataRepository, log)
        {
            if (programRepository == null) throw new ArgumentNullException("programRepository");
            _programRepository = programRepository;
        }

        public override string Title
        {
            get { return "Henter programmer og aktivitetstyper"; }
        }

        public override IEnumerable<ReceiptStructure> DownloadMetadata()
        {
            // Any exception from the repository escapes; on success the empty receipt list is all
            // that is returned.
            _programRepository.FetchDataFromServer();

            return Enumerable.Empty<ReceiptStructure>();
        }

        public string AppliedForRequiredParameter
        {
            get { return "Programs"; }
        }
    }
}
