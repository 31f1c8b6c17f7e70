/*
 * Fetches a JSON array of messages from an endpoint and reconciles the local message repository
 * with it. Local messages whose ids are missing from the response are removed, then each received
 * message is added or updated by its modification date. If the unread count rises, a
 * FetchMessagesDoneEvent publishes the new count.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Peltezo.Naturdata.Client.Events;
using Peltezo.Naturdata.Client.Helpers;
using Peltezo.Naturdata.Client.Infrastructure;
using Peltezo.Naturdata.Domain.Domain;
using Peltezo.Naturdata.Domain.Repositories;
using Newtonsoft.Json.Linq;
using Task = System.Threading.Tasks.Task;

namespace Peltezo.Naturdata.Client.Tasks
{
    public class FetchMessagesFromExternalEndpointTask
    {
        private readonly IMessageRepository _repository;
        private readonly string _endpoint;
        private readonly Microsoft.Practices.Prism.Events.IEventAggregator _eventAggregator;

        public FetchMessagesFromExternalEndpointTask(string endpoint, IMessageRepository repository, Microsoft.Practices.Prism.Events.IEventAggregator eventAggregator)
        {
            if (string.IsNullOrWhiteSpace(endpoint))
                throw new ArgumentNullException("endpoint");
            if (repository == null)
                throw new ArgumentNullException("repository");
            if (eventAggregator == null)
                throw new ArgumentNullException("eventAggregator");
            _endpoint = endpoint;
            _repository = repository;
            _eventAggregator = eventAggregator;
        }

        /// <summary>
        /// Returns as soon as the request starts; the reconciliation runs later in a continuation,
        /// so callers cannot tell from this call when it has finished.
        /// </summary>
        public void Execute()
        {
            Uri uri;
            // If the endpoint cannot be parsed as a URI, it is logged at debug level and nothing
            // is fetched.
            if (!Uri.TryCreate(_endpoint, UriKind.RelativeOrAbsolute, out uri))
            {
                Logger.Current.Debug("The endpoint is incorrect format: " + _endpoint);
                return;
            }

            var client = new HttpClient();
            client.GetStringAsync(uri).ContinueWith(t =>
            {
                // This is a deferred query, so the JSON is mapped to new Message objects again
                // each time it is enumerated: once for ids and once in the update loop.
                var messages = JArray.Parse(t.Result).Cast<JObject>().Select(x => new Message
                {
                    Content = x.SelectToken("Message").Value<string>(),
                    EndDate = x.SelectToken("AvailableTo").Value<DateTime?>(),
                    Id = x.SelectToken("Id").Value<int>(),
                    StartDate = x.SelectToken("AvailableFrom").Value<DateTime?>(),
                    Subject = x.SelectToken("Subject").Value<string>(),
                    UpdatedDate = x.SelectToken("ModifiedAt").Value<DateTime>()
                });
                var ids = messages.Select(x => x.Id).ToList();
                // Remove all local messages that was removed from the service
                var messagesToBeRemoved = _repository.Find().Where(x => !ids.Contains(x.Id)).ToList();

                // ToList has already collected the removal list, so the repository is not changed
                // while its Find result is still being read.
                foreach (var message in messagesToBeRemoved)
                {
                    _repository.Remove(message);
                }

                // Insert all new and update the old ones
                var unreadCount = _repository.UnreadCount;
                foreach (var message in messages)
                {
                    _repository.AddOrUpdateByUpdatedDate(message);
                }
                // The baseline is taken after the removals, so they cannot hide new unread
                // messages. For example, with 4 unread, removing one gives a baseline of 3; if the
                // updates bring it to 5, then 5 is published.
                if (_repository.UnreadCount > unreadCount)
                    _eventAggregator.GetEvent<FetchMessagesDoneEvent>().Publish(_repository.UnreadCount);
            });
        }
    }
}
