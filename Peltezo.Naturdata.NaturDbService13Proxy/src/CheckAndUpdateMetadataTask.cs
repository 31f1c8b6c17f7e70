namespace Peltezo.Naturdata.NaturDbService13Proxy
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Domain;
    using Domain.Infrastructure.Interfaces;
    using Castle.Windsor;
    using log4net;
    using Domain.Tasks;

    /// <summary>
    /// Turns a list of out-of-date metadata into child tasks; it makes no service call itself and
    /// always returns no receipts.
    /// </summary>
    public class CheckAndUpdateMetadataTask : WSTaskBase
    {
        private readonly IWindsorContainer _container;
        private readonly IEnumerable<ClientMetadata> _outOfClientMetadatas;
        private readonly List<ITask> _childTasks;

        public CheckAndUpdateMetadataTask(IEnumerable<ClientMetadata> outOfClientMetadatas, IWindsorContainer container, ILog log)
            : base(log)
        {
            if (outOfClientMetadatas == null)
            {
                throw new ArgumentNullException("outOfClientMetadatas");
            }
            if (container == null)
            {
                throw new ArgumentNullException("container");
            }
            _container = container;
            _outOfClientMetadatas = outOfClientMetadatas;
            _childTasks = new List<ITask>();
            // Starts as not completed with an empty error message so sub results can be appended
            // during execution.
            ExecutionResult = new ExecutionResult{ ErrorMessage = string.Empty, Status = ProcessStatus.NotCompleted };
        }
        public override string Title
        {
            get
            {
                return "Der testes for om du har de nyeste metadata";
            }
        }

        public override IEnumerable<ReceiptStructure> ExecuteWSCall()
        {
            // An empty list adds no child tasks and only reports that all metadata is up to date.
            if (_outOfClientMetadatas.Any())
            {
                //Check for metadata to update.
                var metadataTasks = MetadataTasksBuilder.BuildTaskList(_container, _outOfClientMetadatas).ToList();

                // Child tasks are collected here and exposed through ChildTasks, so they exist
                // only after ExecuteWSCall has run.
                foreach (var metadataTask in metadataTasks)
                {
                    _childTasks.Add(metadataTask);
                }

                ExecutionResult.AddNewSubResult("Der er registreret metadata som ikke er ajour");
            }
            else
            {
                ExecutionResult.AddNewSubResult("Alle metadata er ajour");
            }

            return Enumerable.Empty<ReceiptStructure>();
        }
        public string AppliedForRequiredParameter
        {
            get
            {
                return "";
            }
        }

        public override IEnumerable<ITask> ChildTasks
        {
            get { return _childTasks; }
        }
    }
}
