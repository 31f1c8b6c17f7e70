using System;
using System.Collections.Generic;
using System.Linq;
using Peltezo.Naturdata.Domain;
using Peltezo.Naturdata.Domain.ApiContracts;
using Peltezo.Naturdata.Domain.ApiContracts.Observations;
using Peltezo.Naturdata.Domain.Impl.ActivityCommitment;
using Peltezo.Naturdata.Domain.Tasks;
using log4net;

namespace Peltezo.Naturdata.NaturDbService13Proxy
{
    /// <summary>
    /// Uploads a set of documents for an activity, then reads back the saved documents to copy
    /// server ids onto the local copies.
    /// </summary>
    public class DocumentPutAllTask : WSTaskBase
    {
        private int _activityId;
        private readonly List<DocumentUploadStructure> _documentUploadStructures;
        private readonly Action<List<DocumentStructure>> _taskCompleted;

        private readonly Guid _id;

        /// <summary>
        /// OriginalDocuments must be set before running; it is used on both the success and failure
        /// paths.
        /// </summary>
        public DocumentPutAllTask(int activityId, List<DocumentUploadStructure> documentUploadStructures,
            Action<List<DocumentStructure>> taskCompleted, 
            ILog log) : base(log)
        {
            if(null==documentUploadStructures)
            {
                throw new ArgumentNullException("documentUploadStructures");
            }
            if (null == taskCompleted)
            {
                throw new ArgumentNullException("taskCompleted");
            }
            
            _id = Guid.NewGuid();
            _activityId = activityId;
            _documentUploadStructures = documentUploadStructures;
            _taskCompleted = taskCompleted;
            // On failure the callback still receives the unchanged originals, so the caller always
            // gets its list back.
            AdditionalActionOnFailed = () => _taskCompleted(OriginalDocuments);
        }

        /// <summary>
        /// Local documents whose Identifier and location Identifier are filled in with server ids
        /// during the run.
        /// </summary>
        public List<DocumentStructure> OriginalDocuments { get; set; }

        public override string Title
        {
            get { return "Dokumenter Indleveres"; }
        }

        public override Guid Id
        {
            get { return _id; }
        }

        public override IEnumerable<ReceiptStructure> ExecuteWSCall()
        {
            // The activity id is taken from the commit context, not the constructor, because the
            // activity may only get its id in an earlier step of the same commit.
            _activityId = CommitActivityContext.ActivityId;
            // Skips the whole upload when an earlier step was cancelled or left no saved activity,
            // returning no receipts.
            if(CommitActivityContext.Cancelled || _activityId <= 0)
            {
                ExecutionResult.AddNewSubResult("Dette trin ignoreres grundet en fejl i et todligere trin.");
                return Enumerable.Empty<ReceiptStructure>();
            }
            var url = string.Empty;
            var receipts = new List<ReceiptStructure>();

            foreach (DocumentUploadStructure uploadStructure in _documentUploadStructures)
            {
                var request = new UpsertDocumentRequest()
                                  {
                                      Id = uploadStructure.DocumentId,
                                      Description = uploadStructure.DocumentDescription,
                                      FileName = uploadStructure.DocumentFilename,
                                      Content = uploadStructure.ContentAsBytes,
                                      Title = uploadStructure.DocumentTitle,
                                      Extension = uploadStructure.DocumentFiletype.ToString(),
                                      Location = uploadStructure.Location != null ? uploadStructure.Location.ToRequest() : null
                                  };
                ServiceResult<int> documentAddResult;
                // A positive id means the document already exists on the server and is updated;
                // otherwise it is created.
                if (request.Id > 0)
                {
                    url = ApiUrls.UpdateDocument(_activityId, request.Id);
                    documentAddResult = PutApiData<int>(url, request);
                }
                else
                {
                    url = ApiUrls.CreateDocument(_activityId);
                    documentAddResult = PostApiData<int>(url, request);
                }
                var documentAddReceipts = documentAddResult.ToReceipts();
                var identifier = documentAddResult.Data;
                receipts.AddRange(documentAddReceipts);
                // Each document is judged on its own, so one failed upload does not stop the rest.
                if(IsReceiptOK(documentAddReceipts))
                {
                    ExecutionResult.AddNewSubResult(string.Format("Dokumentet {0} blev succesfuldt indleveret", uploadStructure.DocumentTitle));
                    // Matched on the local id; documents with no local counterpart keep no server
                    // id.
                    var original = OriginalDocuments.FirstOrDefault(x => x.Id == uploadStructure.LocalDocumentId);
                    if(null != original)
                    {
                        original.Identifier = identifier;
                    }
                }
                else
                {
                    ExecutionResult.AddNewSubResult("Dokumentindlevering fejlede med fejlen: " + String.Join(";", documentAddReceipts.Select(re => re.ToString())));
                }
                
            }
            // Re-reading the activity's documents is the only way the location ids created on the
            // server reach the local copies.
            url = ApiUrls.GetDocuments(_activityId);
            var result = GetApiData<SearchResponse<DocumentItemDto>>(url);
            var localityReceipts = result.ToReceipts();
            receipts.AddRange(localityReceipts);
            if (result.Success)
            {
                foreach (var newDocument in result.Data.Items.Where(a => a.Location != null))
                {
                    // Matches on the Identifier set above, so only documents uploaded successfully
                    // in this run, or already carrying a server id, get a location id.
                    var originalDocument = OriginalDocuments.FirstOrDefault(x=> x.Identifier == newDocument.Id);
                    if (originalDocument != null && null != originalDocument.LocationStructure)
                    {
                        originalDocument.LocationStructure.Identifier = newDocument.Location.Id;
                    }
                }
            }
            else
            {
                ExecutionResult.AddNewSubResult("Undlader at opdatere lokale dokumenter lokalitet struktur: " + String.Join(";", localityReceipts.Select(re => re.ToString())));
            }

            // Called even when some uploads failed, with whatever ids were filled in.
            _taskCompleted(OriginalDocuments);
            
            return receipts;
        }

        /// <summary>
        /// Must be set before running; it is read without a null check.
        /// </summary>
        public CommitActivityContext CommitActivityContext { get; set; }
    }
}
