using System;
using System.Collections.Generic;
using Peltezo.Naturdata.Domain;
using Peltezo.Naturdata.Domain.ApiContracts;
using Peltezo.Naturdata.Domain.Tasks;
using log4net;

namespace Peltezo.Naturdata.NaturDbService13Proxy
{
    /// <summary>
    /// Keeps the action but never calls it; running only returns the receipts of an empty result.
    /// </summary>
    public class OpenActivityTask : WSTaskBase
    {
        private Action<ActivityStructure> _action;

        public OpenActivityTask(Action<ActivityStructure> action, ILog log) : base(log)
        {
            _action = action;
        }

        public override IEnumerable<ReceiptStructure> ExecuteWSCall()
        {
            return new ServiceResult<ActivityStructure>().ToReceipts();
        }
    }
}
