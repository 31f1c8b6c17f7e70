namespace Peltezo.Naturdata.NaturDbService13Proxy
{
    using System;
    using System.Collections.Generic;
    using Domain;
    using Domain.ApiContracts;
    using Castle.Windsor;
    using Domain.Infrastructure.Interfaces;
    using log4net;
    using Domain.Tasks;

    /// <summary>
    /// Deletes one activity on the service and reports the identifier back through the callback so
    /// the local copy can be removed too.
    /// </summary>
    public class ActivityDeleteByIdentifierTask : WSTaskBase
    {
        private readonly int _activityIdentifier;
        private readonly Action<int> _deletionSuccess;
        public ActivityDeleteByIdentifierTask(int activityIdentifier, Action<int> deletionSuccess, ILog log)
            : base(log)
        {
            // Identifiers start at 1; zero or negative values are rejected before any call is
            // made.
            if (activityIdentifier < 1)
            {
                throw new ArgumentOutOfRangeException("activityIdentifier");
            }
            if (deletionSuccess == null)
            {
                throw new ArgumentNullException("deletionSuccess");
            }
            _activityIdentifier = activityIdentifier;
            _deletionSuccess = deletionSuccess;
        }
        public override string Title
        {
            get
            {
                return "Sletter aktivitet med ID: " + _activityIdentifier;
            }
        }
        public override IEnumerable<ReceiptStructure> ExecuteWSCall()
        {
            var url = ApiUrls.DeleteActivity(_activityIdentifier);
            var result = DeleteApiData<int>(url);
            var receipts = result.ToReceipts();
            if (!result.Success)
            {
                // Reason code 4 is treated like success for the local store: the callback still
                // runs so the local activity is removed, while the receipt messages are still
                // reported.
                if (result.ReasonCode == 4)
                {
                    //Fjern aktiviteten fra den lokale database
                    _deletionSuccess(_activityIdentifier);
                }
                ExecutionResult.AddNewSubResult(GetReceiptMessages(receipts));
            }
            else
            {
                ExecutionResult.AddNewSubResult("Aktiviteten blev slettet");
                _deletionSuccess(_activityIdentifier);
            }
            return receipts;
        }
    }
}
