/*
 * Abstract base for tasks run while committing one activity. It requires a non-null
 * ActivityStructure, passes the log and completion callback to TaskBase, and gives each instance a
 * new Guid as its Id. The shorter constructor supplies a callback that does nothing.
 */
using System;
using Peltezo.Naturdata.Domain.Domain;
using Peltezo.Naturdata.Domain.Tasks;
using log4net;

namespace Peltezo.Naturdata.Domain.Impl.ActivityCommitment
{
    public abstract class ActivityCommitmentTaskBase : TaskBase
    {
        public override Guid Id
        {
            get { return _id; }
        }

        protected ActivityCommitmentTaskBase(ActivityStructure activityStructure, Action<object> onTaskCompleted, ILog log)
            : base(log, onTaskCompleted)
        {
            if (activityStructure == null)
            {
                throw new ArgumentNullException("activityStructure");
            }

            ActivityStructure = activityStructure;

            _id = Guid.NewGuid();
        }

        protected ActivityCommitmentTaskBase(ActivityStructure activityStructure, ILog log) : this(activityStructure, obj => { }, log)
        {
        }

        public ActivityStructure ActivityStructure { get; private set; }
        private readonly Guid _id;
    }
}
