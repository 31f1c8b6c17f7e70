using System;
using System.Configuration;
using System.Linq;
using System.Net;
using System.Threading;
using Microsoft.Practices.Prism.Events;
using Peltezo.Naturdata.Client.Events;
using Peltezo.Naturdata.Client.Helpers;
using Peltezo.Naturdata.Client.Infrastructure.IoC;
using Peltezo.Naturdata.Client.Tasks;
using Peltezo.Naturdata.Client.ViewModels;
using Peltezo.Naturdata.Domain.Repositories;
using Peltezo.Naturdata.SqlDataAccess;
using Peltezo.Naturdata.Tests.TestSupport;
using Xunit;

namespace Peltezo.Naturdata.Tests.Client
{
    /// <summary>
    /// Messages: fetched at the start of the session (StartupRunner's task), listed by the message list of the main window;
    /// reading one opens a WPF popup, so its marking is done here through the repository as ViewCommand does.
    /// </summary>
    [Collection(NaturDbServerCollection.Name)]
    public class MessageJobsTests
    {
        private static readonly string Endpoint = ConfigurationManager.AppSettings["MessageEndpoint"];

        private static void Post(string subject)
        {
            using (var client = new WebClient())
            {
                client.Headers[HttpRequestHeader.ContentType] = "application/json";
                client.UploadString(Endpoint, "{\"Subject\":\"" + subject + "\",\"Message\":\"Tekst\",\"AvailableFrom\":\"2026-01-01T00:00:00\",\"AvailableTo\":null}");
            }
        }

        /// <summary>
        /// StartupRunner.CheckDataIsMissingAndStartDownloadingDataIfNot's fetch (the runner's ready event then goes through
        /// Dispatcher.Invoke, which Mono's WindowsBase doesn't implement): it runs in the background and tells the new unread count.
        /// </summary>
        private static int Fetch()
        {
            var unread = -1;
            using (var done = new ManualResetEventSlim())
            {
                var token = Container.Current.Resolve<IEventAggregator>().GetEvent<FetchMessagesDoneEvent>().Subscribe(n => { unread = n; done.Set(); }, ThreadOption.PublisherThread, true);
                new FetchMessagesFromExternalEndpointTask(Endpoint, new MessageRepository(new SqlObjectContextFactory(AppConfigManager.Instance.BuildConnectionString())), Container.Current.Resolve<IEventAggregator>()).Execute();
                done.Wait(TimeSpan.FromSeconds(20));
                Container.Current.Resolve<IEventAggregator>().GetEvent<FetchMessagesDoneEvent>().Unsubscribe(token);
            }
            return unread;
        }

        [Fact]
        public void Messages_AreFetchedAtStart_ListedWithTheUnreadCount_AndOneReadStaysReadAtTheNextFetch()
        {
            var user = ClientSession.User;
            var first = "Besked " + Guid.NewGuid();
            Post(first);

            var unread = Fetch();

            var list = UserJobsTests.ViewModel<MessageListViewModel>();
            Assert.True(unread >= 3);
            Assert.Equal(unread, list.UnreadCount);
            list.LoadData();
            var item = list.Messages.Single(m => m.Subject == first);
            Assert.False(item.Read);

            var repository = Container.Current.Resolve<IMessageRepository>();
            repository.MarkAsRead(item.Id);
            repository.SaveChange();
            Assert.Equal(unread - 1, UserJobsTests.ViewModel<MessageListViewModel>().UnreadCount);

            Post("Besked " + Guid.NewGuid());
            Assert.Equal(unread, Fetch());
            Assert.True(Container.Current.Resolve<IMessageRepository>().GetBy(item.Id).Read);
        }
    }
}
