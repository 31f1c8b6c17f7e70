using System;
using System.Collections.Generic;
using System.Linq;
using Peltezo.Naturdata.Domain;
using Peltezo.Naturdata.Domain.ApiContracts.Observations;
using Peltezo.Naturdata.Domain.Impl.ActivityCommitment;
using Peltezo.Naturdata.Domain.Tasks;
using log4net;

namespace Peltezo.Naturdata.NaturDbService13Proxy
{
    /// <summary>
    /// Marks a just-committed activity as started on the server, using the server id that the
    /// commit step leaves in CommitActivityContext.
    /// </summary>
    public class ValidateActivityAfterCommitTask : WSTaskBase
    {
        private int _activityIdentifier;
        private readonly Guid _actId;
        private readonly Action<Guid, int> _onCompletion;
        private readonly Guid _id;

        /// <summary>
        /// The local GUID is required because it is handed back through onCompletion to identify
        /// the activity.
        /// </summary>
        public ValidateActivityAfterCommitTask(Guid actId, Action<Guid, int> onCompletion, ILog log)
            : base(log)
        {
            if (actId == Guid.Empty)
            {
                throw new ArgumentException("activity local id cannot be empty GUID value.", "actId");
            }
            if (onCompletion == null)
            {
                throw new ArgumentNullException("onCompletion");
            }
            _actId = actId;
            _onCompletion = onCompletion;
            // Each instance gets its own Id, so two tasks for the same activity are never treated
            // as the same task.
            _id = Guid.NewGuid();
        }

        public override string Title
        {
            get { return "Aktiviteten sættes som afsluttet …"; }
        }

        public override Guid Id
        {
            get { return _id; }
        }

        public CommitActivityContext CommitActivityContext { get; set; }

        public override IEnumerable<ReceiptStructure> ExecuteWSCall()
        {
            // Failure here does not stop later tasks in the run.
            StopOnFailed = false;
            // CommitActivityContext must be set before execution; a missing context throws here.
            _activityIdentifier = CommitActivityContext.ActivityId;
            // An id of 0 means the commit produced no server id, so no call is made and no
            // receipts are returned.
            if (_activityIdentifier == 0)
            {
                ExecutionResult.AddNewSubResult("Something went wrong. The activity server id cannot be 0.");
                return Enumerable.Empty<ReceiptStructure>();
            }

            var request = new UpdateActivityStatusRequest
                {
                    ActionId = ConstantProvider.StartActionRole.ActionID,
                };
            var url = ApiUrls.UpdateActivityStatus(_activityIdentifier);
            var result = PostApiData<int>(url, request);

            var receipts = result.ToReceipts();
            if (result.Success)
            {
                ExecutionResult.AddNewSubResult(string.Format("Aktivitet {0} blev succesfuldt opdateret med ny status", _activityIdentifier));
                // The callback receives the target status of the start action, not a value read
                // back from the server.
                _onCompletion.Invoke(_actId, ConstantProvider.StartActionRole.ToStatusID);
            }
            else
            {
                ExecutionResult.AddNewSubResult(string.Format("Der opstod en fejl for aktivitet {0}", _activityIdentifier));
                ExecutionResult.AddNewSubResult(GetReceiptMessages(receipts));
            }

            return receipts;
        }
    }
}
