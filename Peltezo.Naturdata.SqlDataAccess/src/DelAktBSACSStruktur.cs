/*
 * Maps one row of DelAktBSACSStruktur, a set of computed figures for one sub-activity: a Double
 * SpeciesIndex, five nullable species counts and the CalculatedAt time. Every value is stored
 * exactly as assigned. No setter computes, derives or cross-checks anything, so the code that
 * calculates the figures must fill the fields consistently itself. As in the registration
 * entities, each setter reports its change to an attached ObjectContext, and the parent
 * DelAktivitetStruktur is reached through the RelationshipManager. The factory sets the four
 * non-nullable columns, and every figure starts null.
 */
using System;

namespace Peltezo.Naturdata.SqlDataAccess
{
    #region Entities
    
    /// <summary>
    /// No Metadata Documentation available.
    /// </summary>
    [global::System.Runtime.Serialization.DataContractAttribute(IsReference=true)]
    [global::System.Serializable()]
    [global::System.Data.Objects.DataClasses.EdmEntityTypeAttribute(NamespaceName="Peltezo.Naturdata.SqlDataAccess", Name="DelAktBSACSStruktur")]
    public class DelAktBSACSStruktur : global::System.Data.Objects.DataClasses.EntityObject
    {
        #region Factory Method
    
        /// <summary>
        /// Create a new DelAktBSACSStruktur object.
        /// </summary>
        /// <param name="id">Initial value of the ID property.</param>
        /// <param name="delAktID">Initial value of the DelAktID property.</param>
        /// <param name="calculatedAt">Initial value of the CalculatedAt property.</param>
        /// <param name="localDelActivityID">Initial value of the LocalDelActivityID property.</param>
        public static DelAktBSACSStruktur CreateDelAktBSACSStruktur(global::System.Guid id, global::System.Int32 delAktID, global::System.DateTime calculatedAt, global::System.Guid localDelActivityID)
        {
            // The object is created detached, so the assignments below mark nothing as modified in
            // any context.
            DelAktBSACSStruktur delAktBSACSStruktur = new DelAktBSACSStruktur();
            // ID is the entity key, so two objects with the same id cannot both be added to one
            // context.
            delAktBSACSStruktur.ID = id;
            // The integer is named DelAktID here, not DelAktivitetID as in ArtRegStruktur and
            // ArtReg16PointsStruktur, so shared query code must use the right name for each type.
            delAktBSACSStruktur.DelAktID = delAktID;
            // CalculatedAt is required. The factory stores the given DateTime as it is and does
            // not supply the current time or convert its Kind.
            delAktBSACSStruktur.CalculatedAt = calculatedAt;
            delAktBSACSStruktur.LocalDelActivityID = localDelActivityID;
            // SpeciesIndex and all five count properties are still null on the returned object
            // until a caller assigns them.
            return delAktBSACSStruktur;
        }

        #endregion
        #region Primitive Properties
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [global::System.Data.Objects.DataClasses.EdmScalarPropertyAttribute(EntityKeyProperty=true, IsNullable=false)]
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public global::System.Guid ID
        {
            get
            {
                // This returns the stored key.
                return _ID;
            }
            set
            {
                // The equality guard on the key skips both reports when the same Guid is assigned
                // again. For example, reassigning the current ID on a tracked object leaves its
                // state entry untouched.
                if (_ID != value)
                {
                    this.ReportPropertyChanging("ID");
                    this._ID = global::System.Data.Objects.DataClasses.StructuralObject.SetValidValue(value);
                    this.ReportPropertyChanged("ID");
                }
            }
        }
        private global::System.Guid _ID;
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [global::System.Data.Objects.DataClasses.EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public global::System.Int32 DelAktID
        {
            get
            {
                // This returns the stored integer. It is 0 on an object that was never given a
                // value.
                return _DelAktID;
            }
            set
            {
                // Setting DelAktID reports a change to this column only. The DelAktivitetStruktur
                // reference is not updated from it.
                this.ReportPropertyChanging("DelAktID");
                this._DelAktID = global::System.Data.Objects.DataClasses.StructuralObject.SetValidValue(value);
                this.ReportPropertyChanged("DelAktID");
            }
        }
        private global::System.Int32 _DelAktID;
    
        /// <summary>
        /// No Metadata Documentation available.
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
                // For a DateTime, SetValidValue returns the value unchanged, so the time is stored
                // exactly as given.
                this.ReportPropertyChanging("CalculatedAt");
                this._CalculatedAt = global::System.Data.Objects.DataClasses.StructuralObject.SetValidValue(value);
                this.ReportPropertyChanged("CalculatedAt");
            }
        }
        private global::System.DateTime _CalculatedAt;
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [global::System.Data.Objects.DataClasses.EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public Nullable<global::System.Double> SpeciesIndex
        {
            get
            {
                // Null means no index value is stored.
                return _SpeciesIndex;
            }
            set
            {
                // The Double is passed through unchanged, with no rounding or range check here.
                this.ReportPropertyChanging("SpeciesIndex");
                this._SpeciesIndex = global::System.Data.Objects.DataClasses.StructuralObject.SetValidValue(value);
                this.ReportPropertyChanged("SpeciesIndex");
            }
        }
        private Nullable<global::System.Double> _SpeciesIndex;
    
        /// <summary>
        /// No Metadata Documentation available.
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
                // Each count setter stores its value independently. With TotalSpecies 12,
                // ProblemSpecies may be set to 3 or to 15, and both are accepted, because no count
                // is checked against another.
                this.ReportPropertyChanging("TotalSpecies");
                this._TotalSpecies = global::System.Data.Objects.DataClasses.StructuralObject.SetValidValue(value);
                this.ReportPropertyChanged("TotalSpecies");
            }
        }
        private Nullable<global::System.Int32> _TotalSpecies;
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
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
                // ProblemSpecies is stored as assigned. Null and negative numbers are not rejected
                // here.
                this.ReportPropertyChanging("ProblemSpecies");
                this._ProblemSpecies = global::System.Data.Objects.DataClasses.StructuralObject.SetValidValue(value);
                this.ReportPropertyChanged("ProblemSpecies");
            }
        }
        private Nullable<global::System.Int32> _ProblemSpecies;
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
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
                // SensitiveSpecies and HighlySensitiveSpecies are separate columns. Neither is
                // added into the other by this class.
                this.ReportPropertyChanging("SensitiveSpecies");
                this._SensitiveSpecies = global::System.Data.Objects.DataClasses.StructuralObject.SetValidValue(value);
                this.ReportPropertyChanged("SensitiveSpecies");
            }
        }
        private Nullable<global::System.Int32> _SensitiveSpecies;
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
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
                // This is stored unchanged, like the other counts, with both change reports raised
                // on every assignment.
                this.ReportPropertyChanging("HighlySensitiveSpecies");
                this._HighlySensitiveSpecies = global::System.Data.Objects.DataClasses.StructuralObject.SetValidValue(value);
                this.ReportPropertyChanged("HighlySensitiveSpecies");
            }
        }
        private Nullable<global::System.Int32> _HighlySensitiveSpecies;
    
        /// <summary>
        /// No Metadata Documentation available.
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
                // TotalIndicatorSpecies is not computed from the other counts here. It holds only
                // what a caller assigns.
                this.ReportPropertyChanging("TotalIndicatorSpecies");
                this._TotalIndicatorSpecies = global::System.Data.Objects.DataClasses.StructuralObject.SetValidValue(value);
                this.ReportPropertyChanged("TotalIndicatorSpecies");
            }
        }
        private Nullable<global::System.Int32> _TotalIndicatorSpecies;
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [global::System.Data.Objects.DataClasses.EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public global::System.Guid LocalDelActivityID
        {
            get
            {
                return _LocalDelActivityID;
            }
            set
            {
                // LocalDelActivityID is required by the factory and is stored as a Guid kept apart
                // from DelAktID.
                this.ReportPropertyChanging("LocalDelActivityID");
                this._LocalDelActivityID = global::System.Data.Objects.DataClasses.StructuralObject.SetValidValue(value);
                this.ReportPropertyChanged("LocalDelActivityID");
            }
        }
        /// <summary>
        /// Writing this field directly would skip the change reports, and an attached context would
        /// not save the new value.
        /// </summary>
        private global::System.Guid _LocalDelActivityID;

        #endregion

        #region Navigation Properties
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [global::System.Xml.Serialization.XmlIgnoreAttribute()]
        [global::System.Xml.Serialization.SoapIgnoreAttribute()]
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        [global::System.Data.Objects.DataClasses.EdmRelationshipNavigationPropertyAttribute("Peltezo.Naturdata.SqlDataAccess", "FK_DelAktBSACSStruktur_DelAktivitetStruktur_0", "DelAktivitetStruktur")]
        public DelAktivitetStruktur DelAktivitetStruktur
        {
            // XmlIgnore and SoapIgnore keep this parent out of XML and SOAP output. DataMember
            // includes it in DataContract output, with IsReference=true handling the
            // back-reference.
            get
            {
                // This returns the related parent, or null when none is related or loaded. A load
                // on access happens only if the context has lazy loading enabled.
                return ((global::System.Data.Objects.DataClasses.IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<DelAktivitetStruktur>("Peltezo.Naturdata.SqlDataAccess.FK_DelAktBSACSStruktur_DelAktivitetStruktur_0", "DelAktivitetStruktur").Value;
            }
            // Assigning relates this record to the given DelAktivitetStruktur through
            // FK_DelAktBSACSStruktur_DelAktivitetStruktur_0, and assigning null removes the
            // relationship.
            set
            {
                ((global::System.Data.Objects.DataClasses.IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<DelAktivitetStruktur>("Peltezo.Naturdata.SqlDataAccess.FK_DelAktBSACSStruktur_DelAktivitetStruktur_0", "DelAktivitetStruktur").Value = value;
            }
        }
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [global::System.ComponentModel.BrowsableAttribute(false)]
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public global::System.Data.Objects.DataClasses.EntityReference<DelAktivitetStruktur> DelAktivitetStrukturReference
        {
            get
            {
                // This returns the EntityReference itself, used to Load the parent or read its
                // EntityKey without the parent object.
                return ((global::System.Data.Objects.DataClasses.IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<DelAktivitetStruktur>("Peltezo.Naturdata.SqlDataAccess.FK_DelAktBSACSStruktur_DelAktivitetStruktur_0", "DelAktivitetStruktur");
            }
            set
            {
                // A null assignment is ignored. A non-null reference, such as one rebuilt during
                // deserialization, is attached to this object by InitializeRelatedReference.
                if ((value != null))
                {
                    ((global::System.Data.Objects.DataClasses.IEntityWithRelationships)this).RelationshipManager.InitializeRelatedReference<DelAktivitetStruktur>("Peltezo.Naturdata.SqlDataAccess.FK_DelAktBSACSStruktur_DelAktivitetStruktur_0", "DelAktivitetStruktur", value);
                }
            }
        }

        #endregion
    }
    
    #endregion

}
