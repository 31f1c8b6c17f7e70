using System;
using System.Collections.Generic;
using System.Linq;
using Peltezo.Naturdata.Domain;
using Peltezo.Naturdata.Domain.ApiContracts.Observations;
using Peltezo.Naturdata.Domain.Tasks;
using log4net;

namespace Peltezo.Naturdata.NaturDbService13Proxy
{
    /// <summary>
    /// Downloads one document's content for an activity and passes the bytes to the callback.
    /// </summary>
    public class DocumentGetTask : WSTaskBase
    {
        private readonly int _documentId;
        private readonly int _activityId;
        private readonly Action<byte[]> _taskCompleted;

        /// <summary>
        /// Zero ids are rejected up front because both are needed to build the content URL;
        /// negative ids are not checked.
        /// </summary>
        public DocumentGetTask(int documentId, int activityId, Action<byte[]> taskCompleted,
                                         ILog log) : base(log)
        {
            if(0 == documentId)
            {
                throw new ArgumentException("document id is 0", "documentId");
            }
            if (0 == activityId)
            {
                throw new ArgumentException("activity id is 0", "activityId");
            }
            if(null== taskCompleted)
            {
                throw new ArgumentNullException("taskCompleted");
            }

            _documentId = documentId;
            _activityId = activityId;
            _taskCompleted = taskCompleted;
        }

        public override string Title
        {
            get { return "Henter filen"; }
        }

        public override IEnumerable<ReceiptStructure> ExecuteWSCall()
        {
            var url = ApiUrls.GetDocumentContent(_activityId, _documentId);
            var result = GetApiData<byte[]>(url);
            var receipts = result.ToReceipts();
            // The null check cannot fail after the constructor check, so only the receipts decide
            // the outcome.
            if(IsReceiptOK(receipts) && null!=_taskCompleted)
            {
                ExecutionResult.AddNewSubResult("Filen blev succesfuldt hentet");
                var content = result.Data;
                _taskCompleted(content);
            }
            else
            {
                // All receipts are joined with ";" into one sub-result so the failure reason stays
                // visible.
                ExecutionResult.AddNewSubResult("Hent mislykkedes med fejl: " + String.Join(";", receipts.Select(x => x.ToString())));
            }
            return receipts;
        }
    }
}
