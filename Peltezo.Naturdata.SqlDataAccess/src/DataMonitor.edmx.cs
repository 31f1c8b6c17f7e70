/*
 * Defines two Entity Framework entity objects for a monitoring database: one holds an activity's
 * calculated indices and species counts and links to an AktivitetStruktur entity, and the other
 * holds the outcome of an activity's receipt. Each mapped column is a property whose setter
 * reports the change before and after storing the value, so an ObjectContext tracking the entity
 * can record the edit and write it on save. Static factories fill only the non-nullable columns,
 * and both types carry a Guid ID key and a LocalActivityID. Partial hook methods around every
 * setter let another part of each partial class react to changes. DataContract with
 * IsReference=true lets serialized graphs keep shared entities and cycles intact.
 */
using System;

namespace Peltezo.Naturdata.SqlDataAccess
{
    #region Entities
    
    [global::System.Data.Objects.DataClasses.EdmEntityTypeAttribute(NamespaceName="Peltezo.Naturdata.SqlDataAccess", Name="AktBSACSStruktur")]
    [global::System.Runtime.Serialization.DataContractAttribute(IsReference=true)]
    [global::System.Serializable()]
    public partial class AktBSACSStruktur : global::System.Data.Objects.DataClasses.EntityObject
    {
        #region Factory Method
        
        /// <summary>
        /// Create a new AktBSACSStruktur object.
        /// </summary>
        /// <param name="id">Initial value of the ID property.</param>
        /// <param name="aktID">Initial value of the AktID property.</param>
        /// <param name="calculatedAt">Initial value of the CalculatedAt property.</param>
        /// <param name="localActivityID">Initial value of the LocalActivityID property.</param>
        public static AktBSACSStruktur CreateAktBSACSStruktur(global::System.Guid id, global::System.Int32 aktID, global::System.DateTime calculatedAt, global::System.Guid localActivityID)
        {
            // The factory fills properties through their public setters, so each assignment raises
            // the same notifications as a later edit. Only the four non-nullable columns are
            // filled, and the seven nullable indices and counts stay null until assigned. Creating
            // the object with new instead leaves ID, AktID, CalculatedAt and LocalActivityID at
            // their type defaults, which the non-null mapping still accepts and saves as they are.
            AktBSACSStruktur aktBSACSStruktur = new AktBSACSStruktur();
            // ID goes through the key setter, which skips every notification when the incoming
            // Guid equals what the field already holds.
            aktBSACSStruktur.ID = id;
            aktBSACSStruktur.AktID = aktID;
            aktBSACSStruktur.CalculatedAt = calculatedAt;
            // Setter order does not matter here, because no setter reads another property.
            aktBSACSStruktur.LocalActivityID = localActivityID;
            return aktBSACSStruktur;
        }
        
        #endregion
        #region Primitive Properties
        
        /// <summary>
        /// EntityKeyProperty=true makes ID the entity key. The object context identifies tracked
        /// rows of this type by ID, so two objects with the same ID cannot both be attached to one
        /// context.
        /// </summary>
        [global::System.Data.Objects.DataClasses.EdmScalarPropertyAttribute(EntityKeyProperty=true, IsNullable=false)]
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public global::System.Guid ID
        {
            get
            {
                // Reading returns the field directly and never involves the change tracker.
                return _ID;
            }
            set
            {
                // Only the key setter has this equality check. If ID holds g1, assigning g1 again
                // does nothing. Assigning g2 to an entity the context already tracks is rejected
                // at ReportPropertyChanging, before the field changes. New IDs therefore belong on
                // objects before they are added or attached.
                if (_ID != value)
                {
                    // The Changing hook runs before the tracker is told, so an implementation in
                    // another part of the class still sees the old field value alongside the
                    // incoming one.
                    this.OnIDChanging(value);
                    // Entity Framework expects ReportPropertyChanging before the field write and
                    // ReportPropertyChanged after it, because the pair lets it capture the
                    // original value and record the column as changed. Removing or swapping either
                    // call breaks that tracking.
                    this.ReportPropertyChanging("ID");
                    // For a value type such as Guid, SetValidValue returns its argument unchanged,
                    // so the field gets exactly the assigned value.
                    _ID = global::System.Data.Objects.DataClasses.StructuralObject.SetValidValue(value);
                    this.ReportPropertyChanged("ID");
                    // The Changed hook runs last, after the tracker has been told, so it sees the
                    // stored value.
                    this.OnIDChanged();
                }
            }
        }
        /// <summary>
        /// Writing this field directly bypasses the notifications, and the tracker would not see
        /// the change.
        /// </summary>
        private global::System.Guid _ID;
        /// <summary>
        /// These are partial hooks: if no other part of the class implements them, calls to them
        /// have no effect.
        /// </summary>
        partial void OnIDChanging(global::System.Guid value);
        partial void OnIDChanged();
    
        /// <summary>
        /// This setter and every one below it lack the key setter's equality check. Assigning AktID
        /// = 5 when AktID is already 5 still raises both notifications and is reported to a
        /// tracking context as a change.
        /// </summary>
        [global::System.Data.Objects.DataClasses.EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public global::System.Int32 AktID
        {
            get
            {
                return _AktID;
            }
            set
            {
                this.OnAktIDChanging(value);
                this.ReportPropertyChanging("AktID");
                // SetValidValue returns an int unchanged, and no range is checked, so zero and
                // negative ids are stored as given.
                _AktID = global::System.Data.Objects.DataClasses.StructuralObject.SetValidValue(value);
                this.ReportPropertyChanged("AktID");
                this.OnAktIDChanged();
            }
        }
        private global::System.Int32 _AktID;
        partial void OnAktIDChanging(global::System.Int32 value);
        partial void OnAktIDChanged();
    
        /// <summary>
        /// CalculatedAt is non-nullable and required by the factory. The setter stores any DateTime
        /// it receives, with no range check.
        /// </summary>
        [global::System.Data.Objects.DataClasses.EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public global::System.DateTime CalculatedAt
        {
            get
            {
                return _CalculatedAt;
            }
            set
            {
                this.OnCalculatedAtChanging(value);
                this.ReportPropertyChanging("CalculatedAt");
                // SetValidValue hands the DateTime back as is, and its Kind is not altered here.
                _CalculatedAt = global::System.Data.Objects.DataClasses.StructuralObject.SetValidValue(value);
                this.ReportPropertyChanged("CalculatedAt");
                this.OnCalculatedAtChanged();
            }
        }
        private global::System.DateTime _CalculatedAt;
        partial void OnCalculatedAtChanging(global::System.DateTime value);
        partial void OnCalculatedAtChanged();
    
        /// <summary>
        /// The three indices are nullable doubles that the factory never sets. A freshly created
        /// row has no index values, and the getter returns null, until a caller assigns them.
        /// </summary>
        [global::System.Data.Objects.DataClasses.EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public Nullable<global::System.Double> BiologicalStatusIndex
        {
            get
            {
                return _BiologicalStatusIndex;
            }
            set
            {
                this.OnBiologicalStatusIndexChanging(value);
                this.ReportPropertyChanging("BiologicalStatusIndex");
                // Null passes through SetValidValue for Nullable<double> unchanged and is stored
                // as a database NULL, as the IsNullable=true mapping allows.
                _BiologicalStatusIndex = global::System.Data.Objects.DataClasses.StructuralObject.SetValidValue(value);
                this.ReportPropertyChanged("BiologicalStatusIndex");
                this.OnBiologicalStatusIndexChanged();
            }
        }
        private Nullable<global::System.Double> _BiologicalStatusIndex;
        partial void OnBiologicalStatusIndexChanging(Nullable<global::System.Double> value);
        partial void OnBiologicalStatusIndexChanged();
    
        [global::System.Data.Objects.DataClasses.EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public Nullable<global::System.Double> StructuralIndex
        {
            get
            {
                return _StructuralIndex;
            }
            set
            {
                this.OnStructuralIndexChanging(value);
                this.ReportPropertyChanging("StructuralIndex");
                // Like the other indices, any double is accepted here, including NaN or negative
                // values, because nothing checks the range.
                _StructuralIndex = global::System.Data.Objects.DataClasses.StructuralObject.SetValidValue(value);
                this.ReportPropertyChanged("StructuralIndex");
                this.OnStructuralIndexChanged();
            }
        }
        private Nullable<global::System.Double> _StructuralIndex;
        partial void OnStructuralIndexChanging(Nullable<global::System.Double> value);
        partial void OnStructuralIndexChanged();
    
        [global::System.Data.Objects.DataClasses.EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public Nullable<global::System.Double> SpeciesIndex
        {
            get
            {
                return _SpeciesIndex;
            }
            set
            {
                this.OnSpeciesIndexChanging(value);
                this.ReportPropertyChanging("SpeciesIndex");
                _SpeciesIndex = global::System.Data.Objects.DataClasses.StructuralObject.SetValidValue(value);
                this.ReportPropertyChanged("SpeciesIndex");
                this.OnSpeciesIndexChanged();
            }
        }
        private Nullable<global::System.Double> _SpeciesIndex;
        partial void OnSpeciesIndexChanging(Nullable<global::System.Double> value);
        partial void OnSpeciesIndexChanged();
    
        /// <summary>
        /// The species counts are nullable ints. No setter checks their range or how they relate,
        /// so a TotalSpecies smaller than ProblemSpecies, SensitiveSpecies or
        /// HighlySensitiveSpecies, or a negative count, is stored as given.
        /// </summary>
        [global::System.Data.Objects.DataClasses.EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public Nullable<global::System.Int32> TotalSpecies
        {
            get
            {
                return _TotalSpecies;
            }
            set
            {
                this.OnTotalSpeciesChanging(value);
                this.ReportPropertyChanging("TotalSpecies");
                _TotalSpecies = global::System.Data.Objects.DataClasses.StructuralObject.SetValidValue(value);
                this.ReportPropertyChanged("TotalSpecies");
                this.OnTotalSpeciesChanged();
            }
        }
        private Nullable<global::System.Int32> _TotalSpecies;
        partial void OnTotalSpeciesChanging(Nullable<global::System.Int32> value);
        partial void OnTotalSpeciesChanged();
    
        [global::System.Data.Objects.DataClasses.EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public Nullable<global::System.Int32> ProblemSpecies
        {
            get
            {
                return _ProblemSpecies;
            }
            set
            {
                this.OnProblemSpeciesChanging(value);
                this.ReportPropertyChanging("ProblemSpecies");
                // Assigning null clears the count to NULL, and assigning the same number again is
                // still reported as a change.
                _ProblemSpecies = global::System.Data.Objects.DataClasses.StructuralObject.SetValidValue(value);
                this.ReportPropertyChanged("ProblemSpecies");
                this.OnProblemSpeciesChanged();
            }
        }
        private Nullable<global::System.Int32> _ProblemSpecies;
        partial void OnProblemSpeciesChanging(Nullable<global::System.Int32> value);
        partial void OnProblemSpeciesChanged();
    
        [global::System.Data.Objects.DataClasses.EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public Nullable<global::System.Int32> SensitiveSpecies
        {
            get
            {
                return _SensitiveSpecies;
            }
            set
            {
                this.OnSensitiveSpeciesChanging(value);
                this.ReportPropertyChanging("SensitiveSpecies");
                _SensitiveSpecies = global::System.Data.Objects.DataClasses.StructuralObject.SetValidValue(value);
                this.ReportPropertyChanged("SensitiveSpecies");
                this.OnSensitiveSpeciesChanged();
            }
        }
        private Nullable<global::System.Int32> _SensitiveSpecies;
        partial void OnSensitiveSpeciesChanging(Nullable<global::System.Int32> value);
        partial void OnSensitiveSpeciesChanged();
    
        [global::System.Data.Objects.DataClasses.EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public Nullable<global::System.Int32> HighlySensitiveSpecies
        {
            get
            {
                return _HighlySensitiveSpecies;
            }
            set
            {
                this.OnHighlySensitiveSpeciesChanging(value);
                this.ReportPropertyChanging("HighlySensitiveSpecies");
                // Raising both notifications even for an unchanged value means code that sets
                // every count after a calculation marks each of these columns as edited on a
                // tracked entity.
                _HighlySensitiveSpecies = global::System.Data.Objects.DataClasses.StructuralObject.SetValidValue(value);
                this.ReportPropertyChanged("HighlySensitiveSpecies");
                this.OnHighlySensitiveSpeciesChanged();
            }
        }
        private Nullable<global::System.Int32> _HighlySensitiveSpecies;
        partial void OnHighlySensitiveSpeciesChanging(Nullable<global::System.Int32> value);
        partial void OnHighlySensitiveSpeciesChanged();
    
        /// <summary>
        /// TotalIndicatorSpecies is stored independently of the other counts. Nothing derives it
        /// from them or keeps it in step when they change.
        /// </summary>
        [global::System.Data.Objects.DataClasses.EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public Nullable<global::System.Int32> TotalIndicatorSpecies
        {
            get
            {
                return _TotalIndicatorSpecies;
            }
            set
            {
                this.OnTotalIndicatorSpeciesChanging(value);
                this.ReportPropertyChanging("TotalIndicatorSpecies");
                _TotalIndicatorSpecies = global::System.Data.Objects.DataClasses.StructuralObject.SetValidValue(value);
                this.ReportPropertyChanged("TotalIndicatorSpecies");
                this.OnTotalIndicatorSpeciesChanged();
            }
        }
        private Nullable<global::System.Int32> _TotalIndicatorSpecies;
        partial void OnTotalIndicatorSpeciesChanging(Nullable<global::System.Int32> value);
        partial void OnTotalIndicatorSpeciesChanged();
    
        /// <summary>
        /// LocalActivityID is non-nullable but outside the key, so changing it on a tracked entity
        /// is reported as an ordinary column edit and is not rejected as a key change.
        /// </summary>
        [global::System.Data.Objects.DataClasses.EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public global::System.Guid LocalActivityID
        {
            get
            {
                return _LocalActivityID;
            }
            set
            {
                this.OnLocalActivityIDChanging(value);
                this.ReportPropertyChanging("LocalActivityID");
                _LocalActivityID = global::System.Data.Objects.DataClasses.StructuralObject.SetValidValue(value);
                this.ReportPropertyChanged("LocalActivityID");
                this.OnLocalActivityIDChanged();
            }
        }
        private global::System.Guid _LocalActivityID;
        partial void OnLocalActivityIDChanging(global::System.Guid value);
        partial void OnLocalActivityIDChanged();

        #endregion
        #region Navigation Properties
        
        /// <summary>
        /// Targets an associated AktivitetStruktur.
        /// </summary>
        /// <returns>The target AktivitetStruktur referenced by this AktBSACSStruktur.</returns>
        [global::System.Xml.Serialization.XmlIgnoreAttribute()]
        [global::System.Xml.Serialization.SoapIgnoreAttribute()]
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        [global::System.Data.Objects.DataClasses.EdmRelationshipNavigationPropertyAttribute("Peltezo.Naturdata.SqlDataAccess", "FK_AktBSACSStruktur_AktivitetStruktur_0", "AktivitetStruktur")]
        public AktivitetStruktur AktivitetStruktur
        {
            // The getter asks the relationship manager for this entity's end of the
            // FK_AktBSACSStruktur_AktivitetStruktur_0 association and returns its Value. That
            // Value is null while no related AktivitetStruktur is attached or loaded.
            get
            {
                return ((global::System.Data.Objects.DataClasses.IEntityWithRelationships)(this)).RelationshipManager.GetRelatedReference<AktivitetStruktur>("Peltezo.Naturdata.SqlDataAccess.FK_AktBSACSStruktur_AktivitetStruktur_0", "AktivitetStruktur").Value;
            }
            // Assigning Value sets the related AktivitetStruktur for this association and replaces
            // any previous one. Assigning null removes the link.
            set
            {
                ((global::System.Data.Objects.DataClasses.IEntityWithRelationships)(this)).RelationshipManager.GetRelatedReference<AktivitetStruktur>("Peltezo.Naturdata.SqlDataAccess.FK_AktBSACSStruktur_AktivitetStruktur_0", "AktivitetStruktur").Value = value;
            }
        }
        /// <summary>
        /// Targets an associated AktivitetStruktur.
        /// </summary>
        /// <returns>The target AktivitetStruktur referenced by this AktBSACSStruktur.</returns>
        [global::System.ComponentModel.BrowsableAttribute(false)]
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public global::System.Data.Objects.DataClasses.EntityReference<AktivitetStruktur> AktivitetStrukturReference
        {
            // The getter returns the same EntityReference that the navigation property reads.
            // Callers can use it to check IsLoaded or call Load to fetch the related row
            // explicitly.
            get
            {
                return ((global::System.Data.Objects.DataClasses.IEntityWithRelationships)(this)).RelationshipManager.GetRelatedReference<AktivitetStruktur>("Peltezo.Naturdata.SqlDataAccess.FK_AktBSACSStruktur_AktivitetStruktur_0", "AktivitetStruktur");
            }
            set
            {
                // A null assignment is ignored, and the existing reference stays in place. A
                // non-null reference, such as one read back through its DataMember during
                // deserialization, goes to InitializeRelatedReference and becomes this entity's
                // reference for the association.
                if ((value != null))
                {
                    ((global::System.Data.Objects.DataClasses.IEntityWithRelationships)(this)).RelationshipManager.InitializeRelatedReference<AktivitetStruktur>("Peltezo.Naturdata.SqlDataAccess.FK_AktBSACSStruktur_AktivitetStruktur_0", "AktivitetStruktur", value);
                }
            }
        }

        #endregion
    }
    
    [global::System.Data.Objects.DataClasses.EdmEntityTypeAttribute(NamespaceName="Peltezo.Naturdata.SqlDataAccess", Name="AktivitetKvittering")]
    [global::System.Runtime.Serialization.DataContractAttribute(IsReference=true)]
    [global::System.Serializable()]
    public partial class AktivitetKvittering : global::System.Data.Objects.DataClasses.EntityObject
    {
        #region Factory Method
        
        /// <summary>
        /// Create a new AktivitetKvittering object.
        /// </summary>
        /// <param name="aktivitetsID">Initial value of the AktivitetsID property.</param>
        /// <param name="resultKode">Initial value of the ResultKode property.</param>
        /// <param name="localActivityID">Initial value of the LocalActivityID property.</param>
        /// <param name="id">Initial value of the ID property.</param>
        public static AktivitetKvittering CreateAktivitetKvittering(global::System.Int32 aktivitetsID, global::System.Int32 resultKode, global::System.Guid localActivityID, global::System.Guid id)
        {
            // The factory fills only AktivitetsID, ResultKode, LocalActivityID and ID, the columns
            // the mapping marks non-nullable. ResultActor, ResultDetail and ResultReason start
            // null.
            AktivitetKvittering aktivitetKvittering = new AktivitetKvittering();
            aktivitetKvittering.AktivitetsID = aktivitetsID;
            aktivitetKvittering.ResultKode = resultKode;
            aktivitetKvittering.LocalActivityID = localActivityID;
            // ID is assigned last here, but it uses the same guarded key setter as in
            // AktBSACSStruktur, and the order has no effect on the result.
            aktivitetKvittering.ID = id;
            return aktivitetKvittering;
        }
        
        #endregion
        #region Primitive Properties
        
        /// <summary>
        /// AktivitetsID is a plain int column outside the key. It is stored without range checks
        /// and reported as changed on every assignment.
        /// </summary>
        [global::System.Data.Objects.DataClasses.EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public global::System.Int32 AktivitetsID
        {
            get
            {
                return _AktivitetsID;
            }
            set
            {
                this.OnAktivitetsIDChanging(value);
                this.ReportPropertyChanging("AktivitetsID");
                _AktivitetsID = global::System.Data.Objects.DataClasses.StructuralObject.SetValidValue(value);
                this.ReportPropertyChanged("AktivitetsID");
                this.OnAktivitetsIDChanged();
            }
        }
        private global::System.Int32 _AktivitetsID;
        partial void OnAktivitetsIDChanging(global::System.Int32 value);
        partial void OnAktivitetsIDChanged();
    
        /// <summary>
        /// ResultActor, ResultDetail and ResultReason are nullable strings, and the factory leaves
        /// them null.
        /// </summary>
        [global::System.Data.Objects.DataClasses.EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public global::System.String ResultActor
        {
            get
            {
                return _ResultActor;
            }
            set
            {
                this.OnResultActorChanging(value);
                this.ReportPropertyChanging("ResultActor");
                // The second SetValidValue argument marks the column nullable, so a null string is
                // stored as NULL instead of raising a constraint error. No length check or
                // trimming happens here.
                _ResultActor = global::System.Data.Objects.DataClasses.StructuralObject.SetValidValue(value, true);
                this.ReportPropertyChanged("ResultActor");
                this.OnResultActorChanged();
            }
        }
        private global::System.String _ResultActor;
        partial void OnResultActorChanging(global::System.String value);
        partial void OnResultActorChanged();
    
        [global::System.Data.Objects.DataClasses.EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public global::System.String ResultDetail
        {
            get
            {
                return _ResultDetail;
            }
            set
            {
                this.OnResultDetailChanging(value);
                this.ReportPropertyChanging("ResultDetail");
                // An empty string is kept as an empty string and is not turned into null.
                _ResultDetail = global::System.Data.Objects.DataClasses.StructuralObject.SetValidValue(value, true);
                this.ReportPropertyChanged("ResultDetail");
                this.OnResultDetailChanged();
            }
        }
        private global::System.String _ResultDetail;
        partial void OnResultDetailChanging(global::System.String value);
        partial void OnResultDetailChanged();
    
        /// <summary>
        /// ResultKode is a non-nullable int set by the factory. No value is mapped to a meaning in
        /// this class, and any int is accepted.
        /// </summary>
        [global::System.Data.Objects.DataClasses.EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public global::System.Int32 ResultKode
        {
            get
            {
                return _ResultKode;
            }
            set
            {
                this.OnResultKodeChanging(value);
                this.ReportPropertyChanging("ResultKode");
                _ResultKode = global::System.Data.Objects.DataClasses.StructuralObject.SetValidValue(value);
                this.ReportPropertyChanged("ResultKode");
                this.OnResultKodeChanged();
            }
        }
        private global::System.Int32 _ResultKode;
        partial void OnResultKodeChanging(global::System.Int32 value);
        partial void OnResultKodeChanged();
    
        [global::System.Data.Objects.DataClasses.EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public global::System.String ResultReason
        {
            get
            {
                return _ResultReason;
            }
            set
            {
                this.OnResultReasonChanging(value);
                this.ReportPropertyChanging("ResultReason");
                // Like the other text columns, the reason is stored exactly as passed, including
                // null.
                _ResultReason = global::System.Data.Objects.DataClasses.StructuralObject.SetValidValue(value, true);
                this.ReportPropertyChanged("ResultReason");
                this.OnResultReasonChanged();
            }
        }
        private global::System.String _ResultReason;
        partial void OnResultReasonChanging(global::System.String value);
        partial void OnResultReasonChanged();
    
        /// <summary>
        /// LocalActivityID has the same name and Guid type as the column on AktBSACSStruktur, but
        /// this class declares no association through it. Any matching of the two entities by this
        /// value happens in queries.
        /// </summary>
        [global::System.Data.Objects.DataClasses.EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public global::System.Guid LocalActivityID
        {
            get
            {
                return _LocalActivityID;
            }
            set
            {
                this.OnLocalActivityIDChanging(value);
                this.ReportPropertyChanging("LocalActivityID");
                _LocalActivityID = global::System.Data.Objects.DataClasses.StructuralObject.SetValidValue(value);
                this.ReportPropertyChanged("LocalActivityID");
                this.OnLocalActivityIDChanged();
            }
        }
        private global::System.Guid _LocalActivityID;
        partial void OnLocalActivityIDChanging(global::System.Guid value);
        partial void OnLocalActivityIDChanged();
    
        /// <summary>
        /// The same key rule applies as for AktBSACSStruktur.ID: ID identifies tracked rows, and a
        /// tracked entity's key cannot be changed.
        /// </summary>
        [global::System.Data.Objects.DataClasses.EdmScalarPropertyAttribute(EntityKeyProperty=true, IsNullable=false)]
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public global::System.Guid ID
        {
            get
            {
                return _ID;
            }
            set
            {
                // Reassigning the current Guid skips both hooks and both notifications, so it is
                // harmless even on a tracked entity.
                if (_ID != value)
                {
                    this.OnIDChanging(value);
                    this.ReportPropertyChanging("ID");
                    _ID = global::System.Data.Objects.DataClasses.StructuralObject.SetValidValue(value);
                    this.ReportPropertyChanged("ID");
                    this.OnIDChanged();
                }
            }
        }
        /// <summary>
        /// This is the backing field for the key. Setting it directly would bypass both the
        /// notifications and the key-change rejection.
        /// </summary>
        private global::System.Guid _ID;
        partial void OnIDChanging(global::System.Guid value);
        partial void OnIDChanged();

        #endregion
    }

    #endregion
    
}
