/*
 * Runs activity image generation on a background task and waits at most Timeout seconds for it. A
 * timeout and a generation error are both logged and rethrown as the same generic exception, and
 * StopOnFailed is false.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Peltezo.Naturdata.Client.Helpers;
using Peltezo.Naturdata.Domain;
using Peltezo.Naturdata.Domain.Tasks;
using log4net;

namespace Peltezo.Naturdata.Client.Tasks
{
    public class GenerateActivityImagesTask : TaskBase
    {
        private readonly int _activityId;

        /// <summary>
        /// Seconds that ExecuteTask waits for the generation.
        /// </summary>
        public int Timeout { get; set; } = 30;

        public GenerateActivityImagesTask(int activityId, ILog log)
            : base(log, null)
        {
            _activityId = activityId;
        }

        public ActivityStructure Activity { set; get; }

        public override bool StopOnFailed { get { return false; } }
        public override string Title { get { return "Henter kortudsnit"; } }

        protected override void ExecuteTask()
        {
            try
            {
                var folderPath = AppConfigManager.Instance.ActivityImagesFolderPath;
                var task = Task.Factory.StartNew(() => ActivityHelper.GenerateActivityImages(folderPath, Activity, 1000, 425));

                // Wait returns false once the timeout passes, but the generation is not cancelled
                // and may keep running. An error thrown by the generation reaches this point
                // wrapped in an AggregateException.
                if (!task.Wait(TimeSpan.FromSeconds(Timeout)))
                {
                    throw new Exception("Timed out");
                }
            }
            catch (Exception e)
            {
                Log.Error(e);
                throw new Exception("Der opstod timeout ifm. at hente data fra en ekstern service, men fortsæt uden problemer");
            }
        }
    }
}
