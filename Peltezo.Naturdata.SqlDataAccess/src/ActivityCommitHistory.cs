/*
 * One commit attempt of a local activity: when it ran, the server id it got and the error text of a
 * failed attempt (null or empty when it succeeded). Rows are only appended; see
 * ActivityCommitHistoryRepository and ActivityCommitHistoryReadRepository.
 */
using System;
using System.Data.Objects.DataClasses;
using System.Runtime.Serialization;

namespace Peltezo.Naturdata.SqlDataAccess
{
    /// <summary>
    /// IsReference keeps object identity when DataContractSerializer serializes the entity;
    /// EdmEntityType maps this class to the model's ActivityCommitHistory entity.
    /// </summary>
    [DataContract(IsReference = true)]
    [Serializable]
    [EdmEntityType(NamespaceName = "Peltezo.Naturdata.SqlDataAccess", Name = "ActivityCommitHistory")]
    public class ActivityCommitHistory : EntityObject
    {
        private Guid _ID;
        private Guid _ActivityLocalId;
        private int _ActivityId;
        /// <summary>
        /// CommittedAt orders the attempts: the read side takes the newest one as an activity's
        /// last commit.
        /// </summary>
        private DateTime _CommittedAt;
        private string _ErrorMessage;

        /// <summary>
        /// This is the entity key, and unlike the other setters, its setter reports a change only
        /// when the value differs.
        /// </summary>
        [EdmScalarProperty(EntityKeyProperty = true, IsNullable = false)]
        [DataMember]
        public Guid ID
        {
            get { return _ID; }
            set
            {
                if (_ID != value)
                {
                    ReportPropertyChanging("ID");
                    _ID = StructuralObject.SetValidValue(value);
                    ReportPropertyChanged("ID");
                }
            }
        }

        [EdmScalarProperty(EntityKeyProperty = false, IsNullable = false)]
        [DataMember]
        public Guid ActivityLocalId
        {
            get { return _ActivityLocalId; }
            // This setter reports changing and changed on every assignment, even when the value is
            // the same.
            set { ReportPropertyChanging("ActivityLocalId"); _ActivityLocalId = StructuralObject.SetValidValue(value); ReportPropertyChanged("ActivityLocalId"); }
        }

        [EdmScalarProperty(EntityKeyProperty = false, IsNullable = false)]
        [DataMember]
        public int ActivityId
        {
            get { return _ActivityId; }
            set { ReportPropertyChanging("ActivityId"); _ActivityId = StructuralObject.SetValidValue(value); ReportPropertyChanged("ActivityId"); }
        }

        [EdmScalarProperty(EntityKeyProperty = false, IsNullable = false)]
        [DataMember]
        public DateTime CommittedAt
        {
            get { return _CommittedAt; }
            set { ReportPropertyChanging("CommittedAt"); _CommittedAt = StructuralObject.SetValidValue(value); ReportPropertyChanged("CommittedAt"); }
        }

        [EdmScalarProperty(EntityKeyProperty = false, IsNullable = true)]
        [DataMember]
        public string ErrorMessage
        {
            get { return _ErrorMessage; }
            // SetValidValue with true lets a null string through, matching the column's
            // IsNullable.
            set { ReportPropertyChanging("ErrorMessage"); _ErrorMessage = StructuralObject.SetValidValue(value, true); ReportPropertyChanged("ErrorMessage"); }
        }
    }

    public static class ActivityCommitHistoryMapping
    {
        /// <summary>
        /// Builds a new entity from the domain object; adding it to a context is left to the
        /// caller.
        /// </summary>
        public static ActivityCommitHistory ToEntityObject(this Domain.ActivityCommitHistory history)
        {
            return new ActivityCommitHistory
            {
                ID = history.Id == Guid.Empty ? Guid.NewGuid() : history.Id,
                ActivityLocalId = history.ActivityLocalId,
                ActivityId = history.ActivityId,
                CommittedAt = history.CommittedAt,
                ErrorMessage = history.ErrorMessage
            };
        }

        /// <summary>
        /// Copies all five columns back, so an entity and the dto made from it share the same Id.
        /// </summary>
        public static Domain.ActivityCommitHistory ToDto(this ActivityCommitHistory entity)
        {
            return new Domain.ActivityCommitHistory
            {
                Id = entity.ID,
                ActivityLocalId = entity.ActivityLocalId,
                ActivityId = entity.ActivityId,
                CommittedAt = entity.CommittedAt,
                ErrorMessage = entity.ErrorMessage
            };
        }
    }
}
