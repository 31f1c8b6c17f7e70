/*
 * Builds the task list that commits local activities and runs it once a service token is
 * available, which may mean after the user signs in. The list runs in a Worker as one multi-step
 * scenario on the given dispatcher. Closures inside each activity's chain capture the server copy
 * returned by the commit step, so the later document step can replace the local activity with it.
 * The summary task at the end reads the list of committed copies, and its HasFailedTask is what
 * the completion callback receives.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Threading;
using Peltezo.Naturdata.Client.Infrastructure;
using Peltezo.Naturdata.Client.Infrastructure.Interfaces;
using Peltezo.Naturdata.Domain;
using Peltezo.Naturdata.Domain.CommandBus;
using Peltezo.Naturdata.Domain.Commands;
using Peltezo.Naturdata.Domain.Impl;
using Peltezo.Naturdata.Domain.Impl.ActivityCommitment;
using Peltezo.Naturdata.Domain.Repositories;
using Peltezo.Naturdata.Domain.Tasks;
using Peltezo.Naturdata.NaturDbService13Proxy;
using log4net;

namespace Peltezo.Naturdata.Client.Tasks
{
    /// <summary>
    /// Commits local activities to the service. Each activity runs the same chain sharing one CommitActivityContext:
    /// initiate, completion check, create/update on the service, document upload, start status (see BuildTasks), local copy update and
    /// the commit history; a summary of all activities ends the run.
    /// </summary>
    public class ActivityCommitmentService : IActivityCommitmentService
    {
        private readonly ILog _log;
        private readonly ICommandSender _commandSender;
        private readonly ActivityStatusChecker _statusChecker;
        private readonly IActivityCommitHistoryRepository _historyRepository;
        private readonly IRequestSecurityToken _requestSecurityToken;

        public ActivityCommitmentService(ILog log, ICommandSender commandSender, ActivityStatusChecker statusChecker,
            IActivityCommitHistoryRepository historyRepository, IRequestSecurityToken requestSecurityToken)
        {
            if (log == null) throw new ArgumentNullException("log");
            if (commandSender == null) throw new ArgumentNullException("commandSender");
            if (statusChecker == null) throw new ArgumentNullException("statusChecker");
            if (historyRepository == null) throw new ArgumentNullException("historyRepository");
            if (requestSecurityToken == null) throw new ArgumentNullException("requestSecurityToken");
            _log = log;
            _commandSender = commandSender;
            _statusChecker = statusChecker;
            _historyRepository = historyRepository;
            _requestSecurityToken = requestSecurityToken;
        }

        public void Commit(IEnumerable<ActivityStructure> activityStructures, Dispatcher dispatcher, bool turnOnAdditionAction, Action<bool> callbackAfterCommitted, Action callbackAfterCloseButtonClicked = null)
        {
            CommitActivitySummaryTask summary;
            // The tasks are built before the token request, so ToUpload has already read every
            // document file into memory, and the existence filter has run, before sign-in and
            // before any step executes.
            var tasks = BuildTasks(activityStructures.ToList(), turnOnAdditionAction, out summary);
            _requestSecurityToken.RequestToken(() =>
            {
                var worker = new Worker(new MultiStepsTaskScenario("Indlevering af aktiviteter", tasks, dispatcher), _log)
                {
                    InvokeOnCompleteCloseButtonClicked = callbackAfterCloseButtonClicked != null
                };
                // On completion, the caller learns whether any step failed from the summary, and
                // the close callback runs afterwards. A failed worker always reports true and does
                // not call the close callback.
                worker.WorkerCompleted += w =>
                {
                    callbackAfterCommitted(summary.HasFailedTask);
                    if (callbackAfterCloseButtonClicked != null) callbackAfterCloseButtonClicked();
                };
                worker.WorkerFailed += status => callbackAfterCommitted(true);
                worker.Run();
            });
        }

        /// <summary>
        /// The start action is sent only when asked for, and only for an activity not committed yet or standing where the
        /// start action begins.
        /// </summary>
        internal List<ITask> BuildTasks(List<ActivityStructure> activities, bool turnOnAdditionAction, out CommitActivitySummaryTask summary)
        {
            // Filled by each commit step's callback with the server copy; the summary task
            // receives this same list and reads it after the chains have run.
            var committed = new List<ActivityStructure>();
            var tasks = new List<ITask>();
            foreach (var activity in activities)
            {
                // The context and serverCopy are declared inside the loop, so each activity's
                // lambdas capture their own variables and never those of another activity.
                var context = new CommitActivityContext();
                ActivityStructure serverCopy = null;
                var chain = new List<ITask>
                {
                    new InitiateCommittingActivityTask(activity, _log) { CommitActivityContext = context },
                    new CheckActivityCompletionTask(activity, _log, _statusChecker) { CommitActivityContext = context },
                    new ActivityCommitTask(activity, updated => { serverCopy = updated; committed.Add(updated); }, RecordReceipts, _log) { CommitActivityContext = context },
                    new DocumentPutAllTask(activity.Identifier, activity.DocumentStructures.Where(d => File.Exists(d.LocalPathFile)).Select(ToUpload).ToList(),
                        documents => UpdateLocalCopy(activity, serverCopy, documents), _log) { CommitActivityContext = context, OriginalDocuments = activity.DocumentStructures }
                };
                // The status step is added only when asked for, and only for an activity with
                // Identifier 0 or one whose status equals the start action's from-status. Every
                // other activity keeps its status after the commit.
                if (turnOnAdditionAction && (activity.Identifier == 0 || activity.StatusCode == ConstantProvider.StartActionRole.FromStatusID))
                    chain.Add(new ValidateActivityAfterCommitTask(activity.Id, (id, statusId) => _commandSender.Send(new ChangeActivityStatusCodeCommand(id, statusId, null)), _log) { CommitActivityContext = context });
                chain.Add(new UpdateLocalActivityAfterCommitTask(activity, _log));
                // chain.ToList() is a snapshot taken before this task is added, so the history
                // covers the steps before it but not the history task itself.
                chain.Add(new RecordCommitHistoryTask(activity, context, chain.ToList(), _historyRepository, _log));
                tasks.AddRange(chain);
            }
            summary = new CommitActivitySummaryTask(activities, committed, _log);
            // The summary is added last so that it runs after every activity's chain.
            tasks.Add(summary);
            return tasks;
        }

        private void RecordReceipts(ActivityStructure activity, IEnumerable<ReceiptStructure> receipts)
        {
            // Each call sends one command, with a new Guid, that carries all receipts of the
            // activity.
            _commandSender.Send(new RecordCommitActivityReceiptsCommand(Guid.NewGuid(), activity, receipts.ToList()));
        }

        /// <summary>
        /// Replaces the local activity with the service's copy (committed, with the server ids) keeping its local id
        /// and its documents, which now carry their server ids.
        /// </summary>
        private void UpdateLocalCopy(ActivityStructure activity, ActivityStructure serverCopy, List<DocumentStructure> documents)
        {
            if (serverCopy == null)
            {
                return;
            }
            // The recreated activity keeps the local Id, so it takes the place of the deleted one
            // under the same id.
            serverCopy.Id = activity.Id;
            // A null document list from the upload becomes an empty list, so the loop below and
            // the new activity always have a list.
            serverCopy.DocumentStructures = documents ?? new List<DocumentStructure>();
            foreach (var document in serverCopy.DocumentStructures)
            {
                // Each document is linked to the server identifier of its activity and to the
                // local id.
                document.ActivityId = serverCopy.Identifier;
                document.LocalActivityId = activity.Id;
            }
            // The delete is sent before the create because both use the same local id.
            _commandSender.Send(new DeleteActivityCommand(activity.Id));
            _commandSender.Send(new CreateActivityCommand(activity.Id, serverCopy));
        }

        private static DocumentUploadStructure ToUpload(DocumentStructure document)
        {
            DocumentSupportedFileType fileType;
            // The type comes from FileTypeName, or else from the file's extension without its dot,
            // and is parsed ignoring case; for example, "JPG" matches a member named Jpg. If the
            // parse fails, fileType keeps the enum's default value.
            Enum.TryParse((document.FileTypeName ?? Path.GetExtension(document.LocalPathFile)).TrimStart('.'), true, out fileType);
            return new DocumentUploadStructure
            {
                DocumentId = document.Identifier,
                LocalDocumentId = document.Id,
                DocumentTitle = document.TitleName,
                DocumentDescription = document.DescriptionText,
                DocumentFilename = document.Id + Path.GetExtension(document.LocalPathFile),
                DocumentFiletype = fileType,
                ContentAsBytes = File.ReadAllBytes(document.LocalPathFile),
                Location = document.LocationStructure
            };
        }

        /// <summary>
        /// Writes the outcome of one activity's commit to the commit history: the messages of its failed steps, or none.
        /// </summary>
        private class RecordCommitHistoryTask : TaskBase
        {
            private readonly ActivityStructure _activity;
            private readonly CommitActivityContext _context;
            private readonly List<ITask> _chain;
            private readonly IActivityCommitHistoryRepository _repository;

            public RecordCommitHistoryTask(ActivityStructure activity, CommitActivityContext context, List<ITask> chain, IActivityCommitHistoryRepository repository, ILog log)
                : base(log, null)
            {
                _activity = activity;
                _context = context;
                _chain = chain;
                _repository = repository;
            }

            /// <summary>
            /// Created once per instance, so Id stays the same for the task's lifetime.
            /// </summary>
            private readonly Guid _id = Guid.NewGuid();

            public override string Title { get { return "Gemmer indleveringshistorik"; } }

            public override Guid Id { get { return _id; } }

            public override bool StopOnFailed { get { return false; } }

            protected override void ExecuteTask()
            {
                // Each failed step becomes "Title: message", and the lines are joined with
                // newlines; with no failures, ErrorMessage stays null. ActivityId is taken from
                // the context that the earlier steps filled.
                var errors = _chain.Where(t => t.ExecutionResult.Status == ProcessStatus.Failed).Select(t => t.Title + ": " + t.ExecutionResult.ErrorMessage).ToList();
                _repository.Save(new ActivityCommitHistory
                {
                    Id = Guid.NewGuid(),
                    ActivityLocalId = _activity.Id,
                    ActivityId = _context.ActivityId,
                    CommittedAt = DateTime.Now,
                    ErrorMessage = errors.Count == 0 ? null : string.Join(Environment.NewLine, errors)
                });
            }
        }
    }
}
