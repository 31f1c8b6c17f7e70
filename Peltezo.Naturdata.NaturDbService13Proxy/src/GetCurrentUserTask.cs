using System;
using System.Collections.Generic;
using System.Linq;
using Peltezo.Naturdata.Domain;
using Peltezo.Naturdata.Domain.ApiContracts;
using Peltezo.Naturdata.Domain.Tasks;
using log4net;

namespace Peltezo.Naturdata.NaturDbService13Proxy
{
    /// <summary>
    /// Fetches the signed-in user's account from the API and hands it to the callback as a
    /// CurrentUser; the callback runs only when the call succeeded and returned data.
    /// </summary>
    public class GetCurrentUserTask : WSTaskBase
    {
        private readonly Action<CurrentUser> _onCompleted;

        /// <summary>
        /// Create the task
        /// </summary>
        /// <param name="onCompleted">Callback for completion</param>
        /// <param name="log">The Log object</param>
        public GetCurrentUserTask(Action<CurrentUser> onCompleted, ILog log)
            : base(log)
        {
            if (onCompleted == null) throw new ArgumentNullException("onCompleted");
            _onCompleted = onCompleted;
        }

        /// <summary>
        /// Retrieve the data from the API and call back with the current user
        /// </summary>
        public override IEnumerable<ReceiptStructure> ExecuteWSCall()
        {
            var url = ApiUrls.GetCurrentUser();
            var result = GetApiData<UserAccountDto>(url);

            // Make sure we have an OK status and some data
            if (!result.Success) return result.ToReceipts();

            // A successful call with no body still returns its receipts, but the callback is never
            // invoked.
            if (result.Data == null) return result.ToReceipts();

            var data = result.Data;

            // Cvr is kept both as the raw value in SamlId and as its string form in Cvr;
            // UserCompany is set to an empty string, not left null.
            var user = new CurrentUser
            {
                CommonName = data.Name,
                Cvr = data.Cvr.ToString(),
                Mail = data.Email,
                MunicipalityID = data.AuthorityId,
                MunicipalityName = data.AuthorityName,
                SamlId = data.Cvr,
                Roles = data.Roles,
                Uid = data.Id,
                UniqueKey = data.UniqueKey,
                Upn = data.Name,
                UserCompany = string.Empty,
            };

            _onCompleted(user);

            return result.ToReceipts();
        }
    }
}
