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
    /// Sends an action for one activity and, on success, reloads the activity to pass its
    /// IsAlternative flag to the callback.
    /// </summary>
    public class UpdateActivityStatusTask : WSTaskBase
    {
        private readonly ActivityStructure _activity;
        private readonly ActionRoleStructure _actionRole;
        private readonly Action<Guid, int, bool?> _onCompletion;

        public UpdateActivityStatusTask(ActivityStructure activity, ActionRoleStructure actionRole, Action<Guid, int, bool?> onCompletion, ILog log)
            : base(log)
        {
            if (activity == null)
            {
                throw new ArgumentNullException("activity");
            }
            if (onCompletion == null)
            {
                throw new ArgumentNullException("onCompletion");
            }
            _onCompletion = onCompletion;
            _activity = activity;
            _actionRole = actionRole;
        }

        public override string Title
        {
            // Title reads actionRole, so a null actionRole fails here and in ExecuteWSCall even
            // though the constructor accepts it.
            get { return string.Format("Aktivitet {0} opdateres med ny status: {1}", _activity.Identifier, _actionRole.ToStatusName); }
        }

        public override IEnumerable<ReceiptStructure> ExecuteWSCall()
        {
            var request = new UpdateActivityStatusRequest
            {
                ActionId = _actionRole.ActionID,
            };
            var url = ApiUrls.UpdateActivityStatus(_activity.Identifier);
            var result = PostApiData<int>(url, request);

            var receipts = result.ToReceipts().ToList();
            // Success is judged from the receipts rather than result.Success.
            if (IsReceiptOK(receipts))
            {
                ExecutionResult.AddNewSubResult(string.Format("Aktivitet {0} blev succesfuldt opdateret med ny status", _activity.Identifier));

                // A second request fetches the updated details; the callback gets the new status
                // id together with IsAlternative.
                url = ApiUrls.GetActivityById(_activity.Identifier);
                var detailResult = GetApiData<ActivityDetailDto>(url);

                bool? isAlternative = detailResult.Data != null ? detailResult.Data.IsAlternative : (bool?)null;
                _onCompletion.Invoke(_activity.Id, _actionRole.ToStatusID, isAlternative);
            }
            else
            {
                ExecutionResult.AddNewSubResult(string.Format("Der opstod en fejl for aktivitet {0}", _activity.Identifier));
                ExecutionResult.AddNewSubResult(GetReceiptMessages(receipts));

                // Reason code 503 is handled as the activity having been deleted on the server:
                // the callback receives status 20 and false, and empty receipts are returned
                // instead of the error receipts.
                if (result.ReasonCode == 503)
                {
                    ExecutionResult.AddNewSubResult("Denne aktivitet blev slettet, men du kan indlevere den igen hvis du mener dette er en fejl");
                    _onCompletion.Invoke(_activity.Id, 20, false);
                    return Enumerable.Empty<ReceiptStructure>();
                }
            }

            return receipts;
        }
    }
}
