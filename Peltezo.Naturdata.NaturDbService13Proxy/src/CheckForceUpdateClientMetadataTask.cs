namespace Peltezo.Naturdata.NaturDbService13Proxy
{
    using System.Collections.Generic;
    using System.Linq;
    using Domain;
    using Domain.Infrastructure.Interfaces;
    using Castle.Windsor;
    using log4net;
    using Domain.Tasks;
    
    /// <summary>
    /// Reads stored metadata, queues a child task for each out-of-date or missing entry, and keeps
    /// the metadata index entry.
    /// </summary>
    public class CheckForceUpdateClientMetadataTask : TaskBase 
    {
        private IWindsorContainer _container;
        private readonly IMetadata _metadata;
        private readonly List<ITask> _childTasks = new List<ITask>();

        public CheckForceUpdateClientMetadataTask(ILog log,  System.Action<object> onTaskCompleted, IWindsorContainer container, IMetadata metadata)
            : base(log, onTaskCompleted)
        {
            _container = container;
            _metadata = metadata;
        }

        public override string Title
        {
            get
            {
                return "Tjekker om der findes opdaterede metadata";
            }
        }

        public ClientMetadata MetadataIndex { get; private set; }

        protected override void ExecuteTask()
        {
            //Get stored metadata.
            var clientMetadata = _metadata.GetMetadatasFromStorage().ToList();

            //Get out of date metadata.
            var outOfDateMetadata = _metadata.FindOutOfDateOrMissedMetadatas(clientMetadata, true).ToList();

            // The second argument to FindOutOfDateOrMissedMetadatas is true here.
            var outOfDateMetadataTasks = MetadataTasksBuilder.BuildTaskList(_container, outOfDateMetadata).ToList();

            foreach (var metadataTask in outOfDateMetadataTasks)
            {
                _childTasks.Add(metadataTask);
            }

            // Stays null when no stored entry is named "MetadataIndex".
            MetadataIndex = clientMetadata.FirstOrDefault(p => p.ObjectName == "MetadataIndex");
        }

        public override IEnumerable<ITask> ChildTasks
        {
            get
            {
                return _childTasks;
            }
        }
    }
}
