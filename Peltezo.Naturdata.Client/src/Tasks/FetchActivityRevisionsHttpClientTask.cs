/*
 * Builds the request URL from the api:baseUrl setting plus the activity's API path and
 * "/revisions". It sends the token header only when a token is valid, blocks on the GET, then
 * unwraps the ServiceResult envelope and passes its data to the optional callback.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Net.Http;
using System.Net.Http.Headers;
using Peltezo.Naturdata.Domain;
using Peltezo.Naturdata.Domain.ApiContracts;
using Peltezo.Naturdata.NaturDbService13Proxy;
using Newtonsoft.Json;

namespace Peltezo.Naturdata.Client.Tasks
{
    /// <summary>
    /// Reads the change log of a committed activity from the service; throws when the call fails.
    /// </summary>
    public class FetchActivityRevisionsHttpClientTask
    {
        private readonly int _activityId;

        public FetchActivityRevisionsHttpClientTask(int activityId)
        {
            _activityId = activityId;
        }

        public Action<IList<ActivityRevisionDto>> ExecuteCompleted { get; set; }

        public void Execute()
        {
            using (var client = new HttpClient())
            {
                // Without a valid token, the request is sent with no Authorization header instead
                // of failing here.
                if (ApiTokenProvider.IsValid())
                {
                    client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue(ApiTokenProvider.TokenType, ApiTokenProvider.AccessToken);
                }
                // Follows Uri's relative resolution: if the base URL has no trailing slash, its
                // last path segment is replaced by the relative part rather than extended.
                var uri = new Uri(new Uri(ConfigurationManager.AppSettings["api:baseUrl"]), ApiUrls.GetActivityById(_activityId) + "/revisions");
                // .Result blocks the calling thread. A non-success HTTP status makes
                // GetStringAsync fail, which surfaces here as an AggregateException.
                var result = JsonConvert.DeserializeObject<ServiceResult<List<ActivityRevisionDto>>>(client.GetStringAsync(uri).Result);
                if (!result.Success)
                {
                    // Prefers the service's ReasonMessage and falls back to ErrorMessage when that
                    // is null.
                    throw new InvalidOperationException(result.ReasonMessage ?? result.ErrorMessage);
                }
                // The callback is optional; without one, the fetched revisions are simply dropped.
                ExecuteCompleted?.Invoke(result.Data);
            }
        }
    }
}
