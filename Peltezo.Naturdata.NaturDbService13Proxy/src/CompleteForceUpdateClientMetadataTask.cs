namespace Peltezo.Naturdata.NaturDbService13Proxy
{
    using log4net;
    using Domain.Tasks;

    /// <summary>
    /// A closing step with no work of its own; its title reports that metadata is current.
    /// </summary>
    public class CompleteForceUpdateClientMetadataTask : TaskBase
    {
        public CompleteForceUpdateClientMetadataTask(ILog log,  System.Action<object> onTaskCompleted)
            : base(log, onTaskCompleted)
        {
        }

        public override string Title
        {
            get
            {
                return "Du har de nyeste metadata";
            }
        }

        protected override void ExecuteTask()
        {
        }
    }
}
