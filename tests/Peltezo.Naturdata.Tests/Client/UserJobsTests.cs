/*
 * Drives the client's view models and helpers against the signed-in session of the shared server
 * collection. The tests cover the revision log, the bug report mail, switching and removing local
 * users, the remembered list sort and activity image files. ViewModel registers a view model type
 * on demand as transient and resolves it with no arguments, a dictionary or an argument object.
 * CallPrivate reaches non-public methods, Run executes a task list through ScenarioImpl, and
 * Commit sends a locally saved activity through ClientJobTests.RunCommit and reads it back. Tests
 * that switch the session or overwrite the preference file restore the first user or the saved
 * preferences in finally blocks, so later tests in the collection see the original state.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Threading;
using Castle.MicroKernel.Registration;
using log4net.Config;
using Newtonsoft.Json.Linq;
using Peltezo.Naturdata.Client;
using Peltezo.Naturdata.Client.Comparers;
using Peltezo.Naturdata.Client.Helpers;
using Peltezo.Naturdata.Client.Infrastructure;
using Peltezo.Naturdata.Client.Infrastructure.Interfaces;
using Peltezo.Naturdata.Client.Infrastructure.IoC;
using Peltezo.Naturdata.Client.Models;
using Peltezo.Naturdata.Client.Tasks;
using Peltezo.Naturdata.Client.ViewModels;
using Peltezo.Naturdata.Client.ViewModels.UserControls;
using Peltezo.Naturdata.Domain;
using Peltezo.Naturdata.Domain.CommandBus;
using Peltezo.Naturdata.Domain.Commands;
using Peltezo.Naturdata.Domain.Models;
using Peltezo.Naturdata.Domain.ReadModelFacades;
using Peltezo.Naturdata.Domain.Services;
using Peltezo.Naturdata.Domain.Tasks;
using Peltezo.Naturdata.Tests.TestSupport;
using Xunit;

namespace Peltezo.Naturdata.Tests.Client
{
    /// <summary>
    /// The user's own jobs below their screens, in the signed-in session of ClientSession. Where a view model
    /// hands its tasks to a Worker (a WPF popup that can't load under Mono), its own task list is run through ScenarioImpl.
    /// </summary>
    [Collection(NaturDbServerCollection.Name)]
    public class UserJobsTests
    {
        private static T Resolve<T>() { return Container.Current.Resolve<T>(); }

        /// <summary>A view model as ViewModelServiceInstaller's convention registers it (transient, by its class); the installer scans WPF types.</summary>
        internal static T ViewModel<T>(object arguments = null) where T : class
        {
            // The registration is added only once per type, because Windsor throws when the same
            // component is registered twice; later calls reuse it.
            if (!Container.Current.Kernel.HasComponent(typeof(T)))
                Container.Current.Register(Component.For<T>().LifestyleTransient());
            // A dictionary goes to Windsor's IDictionary overload. Any other object, such as the
            // anonymous { activityId } below, goes to the overload that takes an argument object.
            // Null resolves with no arguments.
            var typed = arguments as System.Collections.IDictionary;
            return arguments == null ? Container.Current.Resolve<T>() : typed != null ? Container.Current.Resolve<T>(typed) : Container.Current.Resolve<T>(arguments);
        }

        /// <summary>
        /// Looks the name up only among non-public instance methods, so a public method or a static
        /// one is not found.
        /// </summary>
        internal static object CallPrivate(object target, string method, params object[] arguments)
        {
            try
            {
                return target.GetType().GetMethod(method, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(target, arguments);
            }
            catch (TargetInvocationException e)
            {
                // Rethrows what the invoked method raised, so the test sees that exception's own
                // type and message rather than reflection's wrapper.
                throw e.InnerException;
            }
        }

        /// <summary>Runs a view model's task list as its Worker does, and fails with the tasks' errors.</summary>
        internal static void Run(IEnumerable<ITask> tasks)
        {
            // After the run, the model's ProcessModels carry each task's name and result, and the
            // failure message is built from them.
            var model = new WaitDialogModel();
            // Any status other than Completed fails the call. The message lists every process
            // model as "name: error", with an empty error where a task has no result.
            if (new ScenarioImpl("", tasks.ToList()).ExecuteRegisteredTasks(model) != ProcessStatus.Completed)
                throw new InvalidOperationException(string.Join(Environment.NewLine, model.ProcessModels.Select(m => m.Name + ": " + m.Result?.ErrorMessage)));
        }

        private static ActivityStructure Commit(ActivityStructure activity)
        {
            // Fails the test if any commit task failed, then rereads the activity so the caller
            // gets the state after the commit rather than the structure it passed in.
            Assert.False(ClientJobTests.RunCommit(activity).HasFailedTask);
            return Resolve<IActivityReadModelFacade>().GetById(activity.Id);
        }

        [Fact]
        public void ChangeLog_OfACommittedActivityChangedAndCommittedAgain_ShowsTheChangedFieldsAndRegistrationsOfTheLatestRevision()
        {
            var user = ClientSession.User;
            // The first commit gives the activity its first revision, so the second commit below
            // produces exactly one change entry.
            var committed = Commit(ClientJobTests.SaveLocalActivity(20, true));
            // ActivityViewModel's save of changed core data and registrations (Vandstand 302 → 303), then a new commit
            var sub = committed.SubActivityStructures.Single();
            sub.CodeRegStructures.Single().CodeIdentifier = 303;
            // Both commands go in one batch so core data and registrations change together. The
            // journal number change is what the "Journal" assertion finds.
            Resolve<ICommandSender>().SendBatch(new ChangeActivityCoreDataCommand(committed.Id, committed.StartDateTime, committed.EndDateTime, "J-rev-2", committed.InventorStructures, committed.PurposeId, committed.NoteText),
                new ChangeSubActivityRegsCommand(committed.Id, sub));
            // The changed structure is read back before the commit so that the commit sends the
            // new values.
            Commit(Resolve<IActivityReadModelFacade>().GetById(committed.Id));

            // ActivityViewModel.RevisionView
            var revisions = ViewModel<ActivityRevisionViewModel>(new { activityId = committed.Identifier });

            Assert.True(revisions.HasData);
            Assert.False(revisions.HasError);
            // Two commits give a single change entry, which is marked as latest and preselected.
            Assert.True(revisions.ChangedAtItems.Single().IsLatest);
            Assert.Same(revisions.ChangedAtItems[0], revisions.SelectedItem);
            Assert.Contains(revisions.ActivityRevisions, r => r.Field.Contains("Journal"));
            // Exactly one registration change is listed, the Vandstand value in the sub-activity
            // named Arter.
            Assert.Single(revisions.ActivityRevisions, r => r.Field == "Vandstand" && r.SubActivityName == "Arter");
            // RevisionText is a JSON array with one element per listed revision. Its ChangedAt is
            // the selected entry's time, written day first with a 24-hour clock.
            var shown = JArray.Parse(revisions.RevisionText);
            Assert.Equal(revisions.ActivityRevisions.Count, shown.Count);
            Assert.Equal(revisions.SelectedItem.ChangedAt.ToString("dd-MM-yyyy HH:mm:ss"), (string)shown[0]["ChangedAt"]);
        }

        [Fact]
        public void ChangeLog_IsEmptyForAnActivityCommittedOnce_AndAFailedCallShowsTheServiceError()
        {
            var user = ClientSession.User;
            var once = Commit(ClientJobTests.SaveLocalActivity(20, true));

            // Constructed directly rather than through the container. The flags are checked with
            // no further call, so the constructor itself has fetched the log.
            var empty = new ActivityRevisionViewModel(once.Identifier);
            // The test expects this identifier to make the fetch fail with a service error rather
            // than return an empty log.
            var unknown = new ActivityRevisionViewModel(int.MaxValue - 7);

            // A single commit has no changes to list: no data, a "no log" message, and
            // ChangedAtItems left null rather than empty.
            Assert.False(empty.HasData);
            Assert.StartsWith("Der er ingen log", empty.FetchDataErrorMessage);
            Assert.Null(empty.ChangedAtItems);
            Assert.True(unknown.HasError);
            Assert.StartsWith("Der opstod et problem", unknown.FetchDataErrorMessage);
        }

        [Fact]
        public void BugReport_SendsTheMessage_TheUserData_AndTheErrorLog_ToTheMailEndpoint_ThenCloses()
        {
            var user = ClientSession.User;
            // App.OnStartup configures log4net from its file; the error file is what the report attaches
            XmlConfigurator.Configure(new FileInfo(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "log4net.config")));
            // A unique error line lets the assertion find this run's entry in the attached log,
            // even if the log file already holds earlier errors.
            var error = "Fejl under test " + Guid.NewGuid();
            Logger.Current.Error(error);
            var report = ViewModel<BugReportViewModel>();
            report.FromEmail = "karen@localhost";
            report.Message = "Kortet viser intet";
            // Both an address and a message are set before sending is expected to be enabled.
            Assert.True(report.IsSendEnabled);
            var closed = new ManualResetEventSlim();
            // The send completes asynchronously, and the view model signals the end only by
            // setting IsOpen to false, so the test waits on that change.
            report.PropertyChanged += (s, e) => { if (e.PropertyName == "IsOpen" && !report.IsOpen) closed.Set(); };

            // what SendCommand runs when SendMailEndpoint is set (the command's own method also builds the SMTP branch's Worker, which Mono can't compile)
            CallPrivate(report, "SendByRestApi", new Uri(ConfigurationManager.AppSettings["SendMailEndpoint"]));

            // Waits at most 20 seconds for the close, then expects the form to be enabled.
            Assert.True(closed.Wait(TimeSpan.FromSeconds(20)));
            Assert.True(report.IsEnabled);
            // A GET on the endpoint returns a JSON array of the mails it has received, and the
            // last element is the one just sent. UTF-8 is set so that non-ASCII letters in the
            // body decode correctly.
            var mail = (JObject)JArray.Parse(new WebClient { Encoding = System.Text.Encoding.UTF8 }.DownloadString(ConfigurationManager.AppSettings["SendMailEndpoint"])).Last;
            Assert.Equal("[Bug Report] from karen@localhost", (string)mail["Subject"]);
            Assert.StartsWith("Kortet viser intet", (string)mail["Body"]);
            // The body carries the signed-in user's account key next to the typed message.
            Assert.Contains(user.UniqueAccountKey, (string)mail["Body"]);
            Assert.Contains(error, (string)mail["Error"]);
            Assert.Equal("karen@localhost", (string)mail["FromEmail"]);
        }

        [Fact]
        public void ChangeUser_OpensTheOtherUsersOwnDatabase_AndRemovingThatLocalUserDeletesItsProfileAndFolder()
        {
            var first = ClientSession.User;
            // A local activity of the first user; finding it at the end proves that the first
            // user's database is open again.
            var firstActivity = ClientJobTests.SaveLocalActivity(20, false);
            var second = ClientSession.NewUser("Søren Skifter");
            // Saving the metadata adds the second user to the user metadata file, which the
            // removal at the end is checked against.
            ApplicationContext.Current.SaveUserMetadata(second);
            // Lists the ids of local activities in whichever database the current session has
            // open; it is used both before and after switching back.
            Func<List<Guid>> local = () => Resolve<IActivityService>().Search(new SearchActivityOnViewCriterion { ActivityState = ActivityState.LocalActivity, Keyword = "" }).Select(a => a.Id).ToList();
            // StartupUserSessionTask (less the WPF App's flag, which can't load here), then StartupRunner's database check
            Action<UserMetadata> startSession = u =>
            {
                StartupUserSessionTask.Start(u);
                new ChangeScriptManager(ClientSession.Log).DetectAndRun();
            };
            // The finally block switches back to the first user and signs in again even when an
            // assertion fails, because every later test in the collection relies on that session.
            try
            {
                startSession(second);
                // The connection string quotes the data source, so the text between the first pair
                // of quotes is the database path, which must lie in the second user's folder.
                Assert.StartsWith(second.Path, AppConfigManager.Instance.BuildConnectionString().Split('"')[1]);
                Assert.Empty(local());
                // After the switch there is no valid API token, which is why the finally block
                // signs in again after restoring the first user.
                Assert.False(ApiTokenProvider.IsValid());
            }
            finally
            {
                startSession(first);
                NaturDbServerFixture.SignIn();
            }
            Assert.Contains(firstActivity.Id, local());

            // SelectUserViewModel.DoRemoveCommand resolves the confirmation with the chosen user; its Remove runs this, then closes the WPF popup
            var remove = ViewModel<RemoveLocalUserViewModel>(new TypedArgument<UserMetadata>(second));
            remove.IncludeDataFolder = true;
            Assert.Contains("Søren Skifter", remove.Title);
            // With IncludeDataFolder set, the removal also deletes the user's folder. The checks
            // cover the metadata list, the metadata file and the folders of both users.
            ApplicationContext.Current.RemoveUserMetadata(second, remove.IncludeDataFolder);

            Assert.DoesNotContain(ApplicationContext.Current.UserMetadatas, u => u.UniqueAccountKey == second.UniqueAccountKey);
            Assert.DoesNotContain(second.UniqueAccountKey, File.ReadAllText(AppConfigManager.Instance.UserMetadataFile));
            Assert.Contains(first.UniqueAccountKey, File.ReadAllText(AppConfigManager.Instance.UserMetadataFile));
            Assert.False(Directory.Exists(second.Path));
            // The first user's database file survives the removal of the other user.
            Assert.True(File.Exists(Path.Combine(first.Path, "NaturData.db")));
        }

        [Fact]
        public void RememberedSort_IsKeptInTheUsersPreferenceFile_AndOrdersTheActivityList_AnUnreadableFileGivesDefaults()
        {
            var user = ClientSession.User;
            // The current preferences are kept so that the finally block can write them back,
            // since the test later overwrites the file with invalid content.
            var saved = AppConfigManager.Instance.GetUserPreference();
            try
            {
                // MainWindow stores the clicked column, ActivityViewModel's save the activity's inventors and purpose
                var up = AppConfigManager.Instance.GetUserPreference();
                up.ActivityListSortColumn = "LocationName";
                up.ActivityListSortDirection = System.ComponentModel.ListSortDirection.Descending;
                up.InventorIds = new List<int> { 501 };
                up.PurposeId = 602;
                AppConfigManager.Instance.StoreUserPreference(up);

                // MainWindowViewModel sorts the list it shows with the remembered column; ActivityCoreDataBuilder preselects the rest
                var stored = AppConfigManager.Instance.GetUserPreference();
                // Inserted as Engen, Skoven, Mosen, so a descending sort on LocationName has to
                // move every item.
                var items = new List<ActivityItemModel> { new ActivityItemModel { LocationName = "Engen" }, new ActivityItemModel { LocationName = "Skoven" }, new ActivityItemModel { LocationName = "Mosen" } };
                items.Sort(new ActivityComparer(stored.ActivityListSortColumn, stored.ActivityListSortDirection));
                Assert.Equal(new[] { "Skoven", "Mosen", "Engen" }, items.Select(i => i.LocationName));
                Assert.Equal(new[] { 501 }, stored.InventorIds);
                Assert.Equal(602, stored.PurposeId);

                // Writes text that is not JSON, in UTF-16. GetUserPreference then returns defaults
                // instead of throwing, with no sort column.
                File.WriteAllText(AppConfigManager.Instance.UserPreferenceFile, "{ ikke json", System.Text.Encoding.Unicode);
                Assert.Null(AppConfigManager.Instance.GetUserPreference().ActivityListSortColumn);
            }
            finally
            {
                // Restores the preferences saved before the test, whatever the test left in the
                // file.
                AppConfigManager.Instance.StoreUserPreference(saved);
            }
        }

        [Fact]
        public void ActivityImages_OfADownloadedActivity_AreWrittenAsPngs_AndStartupRemovesImagesOfActivitiesNoLongerLocal()
        {
            var user = ClientSession.User;
            var committed = ActivityJobsTests.Committed();
            var folder = AppConfigManager.Instance.ActivityImagesFolderPath;
            var stale = Path.Combine(folder, "99999999_s.png");
            // An empty png named for an id that the local search does not return; the clean-up has
            // to remove it by its name alone.
            File.WriteAllBytes(stale, new byte[0]);

            // SearchActivityViewModel.DoGetActivity hands the downloaded activity to the image task that follows the download
            Assert.Equal(ProcessStatus.Succeeded, new GenerateActivityImagesTask(committed.Identifier, Logger.Current) { Activity = committed }.Execute().Status);

            // Image.FromFile reads the format from the file content, so RawFormat proves PNG data
            // and not just the extension. The using releases each file before the clean-up runs.
            foreach (var suffix in new[] { "_s.png", "_o.png" })
                using (var png = System.Drawing.Image.FromFile(Path.Combine(folder, committed.Identifier + suffix)))
                {
                    Assert.Equal(System.Drawing.Imaging.ImageFormat.Png.Guid, png.RawFormat.Guid);
                    Assert.Equal(1000, png.Width);
                    Assert.Equal(425, png.Height);
                }

            // MainWindowViewModel.CleanUpActivityImages at start
            var localIds = Resolve<IActivityService>().Search(new SearchActivityOnViewCriterion { ActivityState = ActivityState.LocalActivity }).Select(p => p.ActivityId).ToList();
            // Deletes image files whose id is not in the list of local ids and keeps the rest, so
            // the committed activity's image must remain.
            ActivityHelper.CleanUpActivityImages(folder, localIds);

            Assert.False(File.Exists(stale));
            Assert.True(File.Exists(Path.Combine(folder, committed.Identifier + "_s.png")));
        }
    }
}
