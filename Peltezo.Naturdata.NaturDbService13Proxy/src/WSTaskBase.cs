/*
 * Base for tasks built on REST calls. Execute runs the subclass's ExecuteWSCall and marks
 * ExecutionResult Succeeded when every receipt is OK. Otherwise it stores the receipt texts or the
 * exception message, marks it Failed and runs AdditionalActionOnFailed. The Get, Post, Put and
 * Delete helpers all go through Send, which attaches the token and sends any body as JSON. When
 * the call, the reply or its parsing fails, Send returns a failed ServiceResult instead of
 * throwing.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using Peltezo.Naturdata.Domain.ApiContracts;
using log4net;
using Newtonsoft.Json;

namespace Peltezo.Naturdata.Domain.Tasks
{
    /// <summary>
    /// A task made of calls to the REST service: relative urls are resolved against the api:baseUrl setting, the
    /// bearer token comes from ApiTokenProvider and every answer is read as a ServiceResult envelope.
    /// </summary>
    public abstract class WSTaskBase : ITask
    {
        /// <summary>
        /// One client is shared by every task, and its five-minute timeout bounds each request.
        /// </summary>
        private static readonly HttpClient Client = new HttpClient { Timeout = TimeSpan.FromMinutes(5) };
        protected readonly ILog _log;

        protected WSTaskBase(ILog log)
        {
            _log = log;
            StopOnFailed = true;
            // Execute updates this same object on each run and sets ErrorMessage only on failure.
            ExecutionResult = new ExecutionResult();
        }

        public virtual string Title
        {
            get { return GetType().Name; }
        }

        public virtual Guid Id
        {
            get { return Guid.Empty; }
        }

        public bool StopOnFailed { get; set; }

        public ExecutionResult ExecutionResult { get; protected set; }

        public virtual IEnumerable<ITask> ChildTasks
        {
            get { return Enumerable.Empty<ITask>(); }
        }

        public Action<string> OnProgress { get; set; }

        protected Action AdditionalActionOnFailed { get; set; }

        public virtual IEnumerable<ReceiptStructure> ExecuteWSCall()
        {
            // Without an override there are no receipts, and Execute counts that as success.
            return Enumerable.Empty<ReceiptStructure>();
        }

        public ExecutionResult Execute()
        {
            ExecutionResult.Status = ProcessStatus.Running;
            try
            {
                // A null sequence counts as empty, and ToList makes a lazy ExecuteWSCall run only
                // once.
                var receipts = (ExecuteWSCall() ?? Enumerable.Empty<ReceiptStructure>()).ToList();
                if (IsReceiptOK(receipts))
                {
                    ExecutionResult.Status = ProcessStatus.Succeeded;
                    return ExecutionResult;
                }
                ExecutionResult.ErrorMessage = GetReceiptMessages(receipts);
            }
            catch (Exception e)
            {
                _log.Error(Title, e);
                ExecutionResult.ErrorMessage = e.Message;
            }
            ExecutionResult.Status = ProcessStatus.Failed;
            // This runs after Status is set to Failed, so the callback sees the failed state.
            if (AdditionalActionOnFailed != null) AdditionalActionOnFailed();
            return ExecutionResult;
        }

        protected bool IsReceiptOK(IEnumerable<ReceiptStructure> receipts)
        {
            // ResultCode must be exactly 0 and the reason OK in any case, so "ok" passes; an empty
            // list passes too.
            return receipts.All(x => x.ResultCode == 0 && string.Equals(x.ResultReason, "OK", StringComparison.OrdinalIgnoreCase));
        }

        protected string GetReceiptMessages(IEnumerable<ReceiptStructure> receipts)
        {
            return string.Join("; ", receipts.Select(x => x.ToString()));
        }

        protected ServiceResult<T> GetApiData<T>(string url)
        {
            return Send<T>(HttpMethod.Get, url, null);
        }

        protected ServiceResult<T> PostApiData<T>(string url, object body)
        {
            return Send<T>(HttpMethod.Post, url, body);
        }

        protected ServiceResult<T> PutApiData<T>(string url, object body)
        {
            return Send<T>(HttpMethod.Put, url, body);
        }

        protected ServiceResult<T> DeleteApiData<T>(string url)
        {
            return Send<T>(HttpMethod.Delete, url, null);
        }

        private ServiceResult<T> Send<T>(HttpMethod method, string url, object body)
        {
            try
            {
                var uri = new Uri(new Uri(ConfigurationManager.AppSettings["api:baseUrl"]), url);
                using (var request = new HttpRequestMessage(method, uri))
                {
                    var token = ApiTokenProvider.AccessToken;
                    if (!string.IsNullOrEmpty(token))
                        request.Headers.Authorization = new AuthenticationHeaderValue(ApiTokenProvider.TokenType ?? "Bearer", token);
                    if (body != null)
                        request.Content = new StringContent(JsonConvert.SerializeObject(body), Encoding.UTF8, "application/json");
                    // Blocking on Result wraps timeouts and network errors in AggregateException;
                    // the outer catch reports the inner message.
                    using (var response = Client.SendAsync(request).Result)
                    {
                        var text = response.Content.ReadAsStringAsync().Result;
                        ServiceResult<T> result = null;
                        try
                        {
                            // A body that isn't JSON, such as an HTML error page, throws here and
                            // leaves result null.
                            result = JsonConvert.DeserializeObject<ServiceResult<T>>(text);
                        }
                        catch (JsonException)
                        {
                        }
                        // Any HTTP status whose body parses as an envelope returns that envelope;
                        // otherwise the failure names the method, the uri and the status, such as
                        // 404 Not Found.
                        return result ?? Failure<T>(method + " " + uri + ": " + (int)response.StatusCode + " " + response.ReasonPhrase);
                    }
                }
            }
            catch (Exception e)
            {
                _log.Error(method + " " + url, e);
                // The relative url is used here, since the full uri may not have been built.
                return Failure<T>(method + " " + url + ": " + e.GetBaseException().Message);
            }
        }

        private static ServiceResult<T> Failure<T>(string message)
        {
            return new ServiceResult<T> { Success = false, ReasonCode = (int)BusinessErrorCode.ServiceAgentError, ReasonMessage = message, ErrorMessage = message };
        }
    }
}
