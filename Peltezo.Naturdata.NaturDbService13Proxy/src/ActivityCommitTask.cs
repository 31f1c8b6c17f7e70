namespace Peltezo.Naturdata.NaturDbService13Proxy
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Net.Sockets;
    using Domain;
    using Domain.ApiContracts;
    using Domain.ApiContracts.Observations;
    using Domain.Impl.ActivityCommitment;
    using Peltezo.Naturdata.Domain.Infrastructure.Interfaces;
    using log4net;
    using Newtonsoft.Json;

    using Domain.Tasks;
    /// <summary>
    /// Creates or updates one activity on the service, then reads it back so the local copy matches
    /// the server.
    /// </summary>
    public class ActivityCommitTask : WSTaskBase
    {
        private readonly Guid _id;
        private readonly ActivityStructure _activityStructure;
        private readonly Action<ActivityStructure> _taskCompleted;
        private readonly Action<ActivityStructure, IEnumerable<ReceiptStructure>> _receiptHandlers; 
        public ActivityCommitTask(ActivityStructure activityStructure, Action<ActivityStructure> taskCompleted, 
                                    Action<ActivityStructure, IEnumerable<ReceiptStructure>> receiptHandlers,
                                    ILog log)
            : base(log)
        {
            if (activityStructure == null)
            {
                throw new ArgumentNullException("activityStructure");
            }
            if (taskCompleted == null)
            {
                throw new ArgumentNullException("taskCompleted");
            }
            if (receiptHandlers == null)
            {
                throw new ArgumentNullException("receiptHandlers");
            }
            _activityStructure = activityStructure;
            // A new Guid per task instance, so each commit task has its own Id.
            _id = Guid.NewGuid();
            _taskCompleted = taskCompleted;
            _receiptHandlers = receiptHandlers;
            // Failure of this step does not stop the surrounding task run.
            StopOnFailed = false;
        }

        public override string Title
        {
            get { return "Aktivitet indleveres"; }
        }

        public override IEnumerable<ReceiptStructure> ExecuteWSCall()
        {
            // A cancelled shared context means an earlier step failed; this step then adds a note
            // and sends nothing.
            if (CommitActivityContext.Cancelled)
            {
                ExecutionResult.AddNewSubResult("Dette trin ignoreres grundet en fejl i et todligere trin.");
                return Enumerable.Empty<ReceiptStructure>();    
            }
            
            var request = _activityStructure.ToRequest();
            // Request logging is wrapped so a serialization failure is only logged and never stops
            // the commit.
            try
            {
                _log.Debug("Aktivitet commmand");
                _log.Debug(JsonConvert.SerializeObject(request));
            }
            catch (Exception e)
            {
                _log.Error("Aktivitet commmand", e);
            }


            string url;
            ServiceResult<int> result;

            // A positive Identifier means the activity already exists on the server and is updated
            // with PUT; otherwise it is created with POST.
            if (_activityStructure.Identifier > 0) // An existing local saved activity
            {
                // If local guid is lost its probably not synced against the database, therefore fetch existing guid, the id or set a new one from server.
                url = ApiUrls.GetActivityById(_activityStructure.Identifier);
                var activityResult = GetApiData<ActivityDetailDto>(url);
                // The server's LocalGuid replaces the local one so the update matches the stored
                // record.
                if (activityResult.Success)
                {
                    request.LocalGuid = activityResult.Data.LocalGuid;
                }
                else if (activityResult.ReasonCode == 503)
                {
                    // On reason code 503 the request is reset before the update is sent.
                    request.Reset();
                }

                url = ApiUrls.UpdateActivity(_activityStructure.Identifier);
                result = PutApiData<int>(url, request);
            }
            else
            {
                url = ApiUrls.CreateActivity();
                result = PostApiData<int>(url, request);
            }
            

            var receipts = result.ToReceipts().ToList();
            var activityIdentifier = !result.Success && _activityStructure.Identifier > 0 ? _activityStructure.Identifier : result.Data;
            // The returned id is stored on the shared context and the activity; a failed update keeps
            // the existing id, so later steps see the latest result.
            CommitActivityContext.ActivityId = activityIdentifier;

            _activityStructure.Identifier = activityIdentifier;

            // Receipt handlers always receive the commit receipts, before success is checked.
            _receiptHandlers(_activityStructure, receipts);

            // Receipts that are only OK or code 300 count as success and go on to the refresh
            // step.
            if (!IsReceiptOK(receipts) && !IsBSACSError(receipts))
            {
                ExecutionResult.AddNewSubResult("Aktivitet fejlede ved indlevering med følgende kvittering: " + GetReceiptMessages(receipts));
                return receipts;
            }

            ExecutionResult.AddNewSubResult("Aktivitet blev succesfuldt indleveret med følgende kvittering: " + GetReceiptMessages(receipts));

            ExecutionResult.AddNewSubResult("Opdaterer den lokale aktivitets information baseret på indlevering til server.");
            // The saved activity is fetched again so the local copy holds server-set values.
            url = ApiUrls.GetActivityById(activityIdentifier);
            var activityResult2 = GetApiData<ActivityDetailDto>(url);
            var receipts2 = activityResult2.ToReceipts().ToList();
            if (activityResult2.Success)
            {
                //Keep reference Id and update activity.
                var updatedActivity = activityResult2.Data.ToDomain();
                // The local Id is copied onto the fetched activity so it replaces the same local
                // record.
                updatedActivity.Id = _activityStructure.Id;
                CommitActivityContext.ActivityId = updatedActivity.Identifier;
                _receiptHandlers(updatedActivity, receipts2);
                _taskCompleted(updatedActivity);
                ExecutionResult.AddNewSubResult("Opdateringer der lykkedes: " + GetReceiptMessages(receipts2));
            }
            else
            {
                ExecutionResult.AddNewSubResult("Opdateringer der fejlede: " + GetReceiptMessages(receipts2));
                _receiptHandlers(_activityStructure, receipts2);
            }

            // The commit receipts are returned, not those of the refresh.
            return receipts;
        }

        public override Guid Id
        {
            get
            {
                return _id;
            }
        }

        public CommitActivityContext CommitActivityContext { get; set;}

        private bool IsBSACSError(IEnumerable<ReceiptStructure>  receipts)
        {
            // This compares references only, so an empty list of another instance still goes on to
            // the checks below.
            if (receipts != Enumerable.Empty<ReceiptStructure>())
            {
                // True only when every receipt is OK or code 300 and at least one is 300; an empty
                // list gives false.
                if (receipts.All(x => (x.ResultCode == 0 && x.ResultReason.Equals("OK", StringComparison.OrdinalIgnoreCase)) || x.ResultCode == 300))
                {
                    return receipts.Any(x => x.ResultCode == 300);
                }
            }
            return false;
        }
    }
}
