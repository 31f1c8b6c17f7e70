/*
 * Represents one stored sub-activity row as an Entity Framework entity. Each scalar setter wraps
 * its field write in ReportPropertyChanging and ReportPropertyChanged, so a context that tracks
 * the object records every edit. Two navigation properties link the row to AktivitetStruktur
 * parents through two separate relationships, FK_UnderAktivitetStruktur_0 and
 * FK_UnderAktivitetStruktur_1, and both are resolved through the RelationshipManager. The factory
 * method fills every non-nullable column. The three nullable ones (LocalUnderActivityID, StedNavn,
 * StedNr) are left null.
 */
using System;
using System.ComponentModel;
using System.Data.Objects.DataClasses;
using System.Runtime.Serialization;
using System.Xml.Serialization;

namespace Peltezo.Naturdata.SqlDataAccess
{
    /// <KeyProperties>
    /// ID
    /// </KeyProperties>
    [EdmEntityTypeAttribute(NamespaceName = "Peltezo.Naturdata.SqlDataAccess", Name = "UnderAktivitetStruktur")]
    [Serializable()]
    [DataContractAttribute(IsReference = true)]
    public class UnderAktivitetStruktur : EntityObject
    {
    
        #region Factory Method
    
        /// <summary>
        /// Create a new UnderAktivitetStruktur object.
        /// </summary>
        /// <param name="id">Initial value of the ID property.</param>
        /// <param name="aktivitetsID">Initial value of the AktivitetsID property.</param>
        /// <param name="localActivityID">Initial value of the LocalActivityID property.</param>
        /// <param name="underActivityId">Initial value of the UnderActivityId property.</param>
        /// <param name="programId">Initial value of the ProgramId property.</param>
        /// <param name="statusId">Initial value of the StatusId property.</param>
        /// <param name="startDateTime">Initial value of the StartDateTime property.</param>
        /// <param name="stedObjectId">Initial value of the StedObjectId property.</param>
        public static UnderAktivitetStruktur CreateUnderAktivitetStruktur(global::System.Guid id, global::System.Int32 aktivitetsID, global::System.Guid localActivityID, global::System.Int32 underActivityId, global::System.Int32 programId, global::System.Int32 statusId, global::System.DateTime startDateTime, global::System.Guid stedObjectId)
        {
            // Each value is assigned through its public setter, so the same notifications fire
            // here as for any later edit. LocalUnderActivityID, StedNavn and StedNr are not
            // parameters and stay null until set separately.
            UnderAktivitetStruktur underAktivitetStruktur = new UnderAktivitetStruktur();
            underAktivitetStruktur.ID = id;
            underAktivitetStruktur.AktivitetsID = aktivitetsID;
            underAktivitetStruktur.LocalActivityID = localActivityID;
            underAktivitetStruktur.UnderActivityId = underActivityId;
            underAktivitetStruktur.ProgramId = programId;
            underAktivitetStruktur.StatusId = statusId;
            underAktivitetStruktur.StartDateTime = startDateTime;
            underAktivitetStruktur.StedObjectId = stedObjectId;
            return underAktivitetStruktur;
        }

        #endregion

        #region Primitive Properties
    
        /// <summary>
        /// EntityKeyProperty=true makes ID the entity key, which the context uses to identify this
        /// object among tracked entities.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=true, IsNullable=false)]
        [DataMemberAttribute()]
        public global::System.Guid ID
        {
            get
            {
                return _ID;
            }
            set
            {
                // Only the key setter compares before reporting, so assigning the current key
                // again raises no change notification at all.
                if (_ID != value)
                {
                    // The order matters: Changing must fire before the field is overwritten so the
                    // tracker can still read the original value, and Changed must fire after it.
                    ReportPropertyChanging("ID");
                    // For a non-nullable value type such as Guid, SetValidValue passes the value
                    // through unchanged.
                    _ID = StructuralObject.SetValidValue(value);
                    ReportPropertyChanged("ID");
                }
            }
        }
        private global::System.Guid _ID;
    
        /// <summary>
        /// Unlike ID, this and the remaining setters raise notifications on every assignment,
        /// including one that repeats the current value.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public global::System.Int32 AktivitetsID
        {
            get
            {
                return _AktivitetsID;
            }
            set
            {
                ReportPropertyChanging("AktivitetsID");
                _AktivitetsID = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("AktivitetsID");
            }
        }
        private global::System.Int32 _AktivitetsID;
    
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public global::System.Guid LocalActivityID
        {
            get
            {
                return _LocalActivityID;
            }
            set
            {
                ReportPropertyChanging("LocalActivityID");
                _LocalActivityID = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("LocalActivityID");
            }
        }
        private global::System.Guid _LocalActivityID;
    
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public global::System.Int32 UnderActivityId
        {
            get
            {
                return _UnderActivityId;
            }
            set
            {
                ReportPropertyChanging("UnderActivityId");
                _UnderActivityId = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("UnderActivityId");
            }
        }
        private global::System.Int32 _UnderActivityId;
    
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public global::System.Int32 ProgramId
        {
            get
            {
                return _ProgramId;
            }
            set
            {
                ReportPropertyChanging("ProgramId");
                _ProgramId = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("ProgramId");
            }
        }
        private global::System.Int32 _ProgramId;
    
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public global::System.Int32 StatusId
        {
            get
            {
                return _StatusId;
            }
            set
            {
                ReportPropertyChanging("StatusId");
                _StatusId = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("StatusId");
            }
        }
        private global::System.Int32 _StatusId;
    
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public global::System.DateTime StartDateTime
        {
            get
            {
                return _StartDateTime;
            }
            set
            {
                ReportPropertyChanging("StartDateTime");
                _StartDateTime = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("StartDateTime");
            }
        }
        private global::System.DateTime _StartDateTime;
    
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public global::System.Guid StedObjectId
        {
            get
            {
                return _StedObjectId;
            }
            set
            {
                ReportPropertyChanging("StedObjectId");
                _StedObjectId = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("StedObjectId");
            }
        }
        private global::System.Guid _StedObjectId;
    
        /// <summary>
        /// Nullable Guid with IsNullable=true, so null is a valid stored value and is also the
        /// default after CreateUnderAktivitetStruktur.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [DataMemberAttribute()]
        public Nullable<global::System.Guid> LocalUnderActivityID
        {
            get
            {
                return _LocalUnderActivityID;
            }
            set
            {
                ReportPropertyChanging("LocalUnderActivityID");
                _LocalUnderActivityID = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("LocalUnderActivityID");
            }
        }
        private Nullable<global::System.Guid> _LocalUnderActivityID;
    
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [DataMemberAttribute()]
        public global::System.String StedNavn
        {
            get
            {
                return _StedNavn;
            }
            set
            {
                ReportPropertyChanging("StedNavn");
                // The second argument true marks the column as nullable, so a null name is stored
                // as null instead of being rejected.
                _StedNavn = StructuralObject.SetValidValue(value, true);
                ReportPropertyChanged("StedNavn");
            }
        }
        private global::System.String _StedNavn;
    
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [DataMemberAttribute()]
        public global::System.String StedNr
        {
            get
            {
                return _StedNr;
            }
            set
            {
                ReportPropertyChanging("StedNr");
                // Same nullable rule as StedNavn: null is accepted and stored.
                _StedNr = StructuralObject.SetValidValue(value, true);
                ReportPropertyChanged("StedNr");
            }
        }
        private global::System.String _StedNr;

        #endregion

        #region Navigation Properties
    
        /// <summary>
        /// XmlIgnore and SoapIgnore keep the related parent out of XML and SOAP serialization,
        /// while DataMember still includes it for data-contract serialization. IsReference=true on
        /// the class lets shared references survive that serialization.
        /// </summary>
        [XmlIgnoreAttribute()]
        [SoapIgnoreAttribute()]
        [DataMemberAttribute()]
        [EdmRelationshipNavigationPropertyAttribute("Peltezo.Naturdata.SqlDataAccess", "FK_UnderAktivitetStruktur_0", "AktivitetStruktur")]
        public AktivitetStruktur AktivitetStruktur
        {
            get
            {
                // Looks up the reference by the namespace-qualified relationship name and the
                // target role "AktivitetStruktur". Value is null when no parent is linked or the
                // parent has not been loaded.
                return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<AktivitetStruktur>("Peltezo.Naturdata.SqlDataAccess.FK_UnderAktivitetStruktur_0", "AktivitetStruktur").Value;
            }
            // Assigning Value links this row to the given parent under
            // FK_UnderAktivitetStruktur_0; assigning null removes that link.
            set
            {
                ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<AktivitetStruktur>("Peltezo.Naturdata.SqlDataAccess.FK_UnderAktivitetStruktur_0", "AktivitetStruktur").Value = value;
            }
        }
        /// <summary>
        /// Exposes the EntityReference itself, so callers can work on the relationship (for example
        /// load the parent or read its key) rather than only the parent object. Browsable(false)
        /// hides it from property grids.
        /// </summary>
        [BrowsableAttribute(false)]
        [DataMemberAttribute()]
        public EntityReference<AktivitetStruktur> AktivitetStrukturReference
        {
            get
            {
                return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<AktivitetStruktur>("Peltezo.Naturdata.SqlDataAccess.FK_UnderAktivitetStruktur_0", "AktivitetStruktur");
            }
            set
            {
                // A null assignment is ignored and the existing reference is kept. Only a non-null
                // reference is handed to InitializeRelatedReference, for example one restored by
                // deserialization.
                if ((value != null))
                {
                    ((IEntityWithRelationships)this).RelationshipManager.InitializeRelatedReference<AktivitetStruktur>("Peltezo.Naturdata.SqlDataAccess.FK_UnderAktivitetStruktur_0", "AktivitetStruktur", value);
                }
            }
        }
    
        /// <summary>
        /// Second, independent link to an AktivitetStruktur, through FK_UnderAktivitetStruktur_1.
        /// The relationship name here and in AktivitetStruktur1Reference must stay identical; using
        /// the _0 name by mistake would read or change the other parent link.
        /// </summary>
        [XmlIgnoreAttribute()]
        [SoapIgnoreAttribute()]
        [DataMemberAttribute()]
        [EdmRelationshipNavigationPropertyAttribute("Peltezo.Naturdata.SqlDataAccess", "FK_UnderAktivitetStruktur_1", "AktivitetStruktur")]
        public AktivitetStruktur AktivitetStruktur1
        {
            get
            {
                // Resolves through FK_UnderAktivitetStruktur_1, so it can return a different
                // parent than AktivitetStruktur, or the same one.
                return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<AktivitetStruktur>("Peltezo.Naturdata.SqlDataAccess.FK_UnderAktivitetStruktur_1", "AktivitetStruktur").Value;
            }
            set
            {
                ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<AktivitetStruktur>("Peltezo.Naturdata.SqlDataAccess.FK_UnderAktivitetStruktur_1", "AktivitetStruktur").Value = value;
            }
        }
        [BrowsableAttribute(false)]
        [DataMemberAttribute()]
        public EntityReference<AktivitetStruktur> AktivitetStruktur1Reference
        {
            get
            {
                return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<AktivitetStruktur>("Peltezo.Naturdata.SqlDataAccess.FK_UnderAktivitetStruktur_1", "AktivitetStruktur");
            }
            set
            {
                // Same rule as AktivitetStrukturReference: null is ignored and only a non-null
                // reference is initialized.
                if ((value != null))
                {
                    ((IEntityWithRelationships)this).RelationshipManager.InitializeRelatedReference<AktivitetStruktur>("Peltezo.Naturdata.SqlDataAccess.FK_UnderAktivitetStruktur_1", "AktivitetStruktur", value);
                }
            }
        }

        #endregion

    }
}
