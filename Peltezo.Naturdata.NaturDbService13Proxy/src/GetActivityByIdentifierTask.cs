using System;
using System.Collections.Generic;
using Peltezo.Naturdata.Domain;
using Peltezo.Naturdata.Domain.ApiContracts;
using Peltezo.Naturdata.Domain.ApiContracts.Observations;
using Peltezo.Naturdata.Domain.Tasks;
using log4net;

namespace Peltezo.Naturdata.NaturDbService13Proxy
{
    /// <summary>
    /// Fetches one activity by id, converts it to the domain structure and hands it to the
    /// callback.
    /// </summary>
    public class GetActivityByIdentifierTask : WSTaskBase
    {
        private readonly int _activityId;
        private readonly Action<ActivityStructure> _taskCompleted;

        /// <summary>
        /// Arguments are not checked; a null callback only fails if the call returns data.
        /// </summary>
        public GetActivityByIdentifierTask(int activityId, Action<ActivityStructure> taskCompleted, 
                                                ILog log) : base(log)
        {
            _activityId = activityId;
            _taskCompleted = taskCompleted;
        }

        public override string Title
        {
            get { return "Henter aktivitet(er): " + _activityId; }
        }

        public override IEnumerable<ReceiptStructure> ExecuteWSCall()
        {
            var url = ApiUrls.GetActivityById(_activityId);
            var result = GetApiData<ActivityDetailDto>(url); 
            // The callback is skipped on failure and on an empty result, so the caller may never
            // be called back; receipts tell it why.
            if(result.Success)
            {
                ActivityDetailDto data = result.Data;
                if (data != null)
                {
                    var domain = data.ToDomain();
                    _taskCompleted(domain);
                }
            }
            return result.ToReceipts();
        }

    }
}
