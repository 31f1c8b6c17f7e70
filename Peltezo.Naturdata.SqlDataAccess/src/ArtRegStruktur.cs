/*
 * Maps one row of the ArtRegStruktur entity set to an Entity Framework object. It has the same
 * required identifiers and flag as ArtReg16PointsStruktur, but no Points string or SortOrder;
 * instead it carries the nullable ArealKodeID, HyppighedKode and HyppighedMaal columns. Every
 * setter follows one sequence: report the coming change, store the value returned by
 * SetValidValue, then report completion. That way an attached ObjectContext always knows which
 * columns to write. The parent DelAktivitetStruktur is reached only through the
 * RelationshipManager under the FK_ArtRegStruktur_0 association. The factory fills the seven
 * non-nullable values, and the four nullable columns start null.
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
    [global::System.Data.Objects.DataClasses.EdmEntityTypeAttribute(NamespaceName="Peltezo.Naturdata.SqlDataAccess", Name="ArtRegStruktur")]
    public class ArtRegStruktur : global::System.Data.Objects.DataClasses.EntityObject
    {
        #region Factory Method
    
        /// <summary>
        /// Create a new ArtRegStruktur object.
        /// </summary>
        /// <param name="artID">Initial value of the ArtID property.</param>
        /// <param name="regDefID">Initial value of the RegDefID property.</param>
        /// <param name="regID">Initial value of the RegID property.</param>
        /// <param name="delAktivitetID">Initial value of the DelAktivitetID property.</param>
        /// <param name="localDelActivityID">Initial value of the LocalDelActivityID property.</param>
        /// <param name="id">Initial value of the ID property.</param>
        /// <param name="temporaryIncompleted">Initial value of the TemporaryIncompleted property.</param>
        public static ArtRegStruktur CreateArtRegStruktur(global::System.Int32 artID, global::System.Int32 regDefID, global::System.Int32 regID, global::System.Int32 delAktivitetID, global::System.Guid localDelActivityID, global::System.Guid id, global::System.Boolean temporaryIncompleted)
        {
            // The object is created with new and filled through its setters, so it is detached,
            // and none of the assignments below marks anything as modified in a context.
            ArtRegStruktur artRegStruktur = new ArtRegStruktur();
            // ArtID, RegDefID and RegID are stored exactly as passed. The factory does not check
            // them against any other table.
            artRegStruktur.ArtID = artID;
            artRegStruktur.RegDefID = regDefID;
            artRegStruktur.RegID = regID;
            // DelAktivitetID and LocalDelActivityID are both required here, but the factory only
            // stores them. It does not set the DelAktivitetStruktur navigation property or compare
            // the two.
            artRegStruktur.DelAktivitetID = delAktivitetID;
            artRegStruktur.LocalDelActivityID = localDelActivityID;
            // ID is the entity key, so two objects with the same id cannot both be added to one
            // context. The ObjectStateManager rejects the second.
            artRegStruktur.ID = id;
            // TemporaryIncompleted must be passed explicitly. Every other column not named in the
            // parameters starts null.
            artRegStruktur.TemporaryIncompleted = temporaryIncompleted;
            // Nothing is written until the caller adds the returned object to a context and calls
            // SaveChanges.
            return artRegStruktur;
        }

        #endregion
        #region Primitive Properties
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [global::System.Data.Objects.DataClasses.EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public Nullable<global::System.Int32> ArealKodeID
        {
            get
            {
                // The getter returns the stored field. Null means the column has no value.
                return _ArealKodeID;
            }
            set
            {
                // As in every setter here, the changing report runs first and the changed report
                // last. The tracker expects them as a matched pair with the same property name.
                this.ReportPropertyChanging("ArealKodeID");
                // For a Nullable<int>, SetValidValue passes the value through, so null clears the
                // column and any int, including 0, is stored as given.
                this._ArealKodeID = global::System.Data.Objects.DataClasses.StructuralObject.SetValidValue(value);
                this.ReportPropertyChanged("ArealKodeID");
            }
        }
        /// <summary>
        /// Assigning this field directly would bypass the reports, leaving the context unaware of
        /// the new value.
        /// </summary>
        private Nullable<global::System.Int32> _ArealKodeID;
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [global::System.Data.Objects.DataClasses.EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public global::System.Int32 ArtID
        {
            get
            {
                return _ArtID;
            }
            set
            {
                this.ReportPropertyChanging("ArtID");
                // Non-nullable, so a value of 0 is stored as an ordinary value rather than treated
                // as missing.
                this._ArtID = global::System.Data.Objects.DataClasses.StructuralObject.SetValidValue(value);
                this.ReportPropertyChanged("ArtID");
            }
        }
        private global::System.Int32 _ArtID;
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [global::System.Data.Objects.DataClasses.EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public Nullable<global::System.Int32> ArtRegTypeID
        {
            get
            {
                // ArtRegTypeID is nullable and not a factory parameter, so it reads null until a
                // caller assigns it.
                return _ArtRegTypeID;
            }
            set
            {
                this.ReportPropertyChanging("ArtRegTypeID");
                // Null and non-null values are both accepted unchanged. Nothing here limits which
                // type ids are valid.
                this._ArtRegTypeID = global::System.Data.Objects.DataClasses.StructuralObject.SetValidValue(value);
                this.ReportPropertyChanged("ArtRegTypeID");
            }
        }
        private Nullable<global::System.Int32> _ArtRegTypeID;
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [global::System.Data.Objects.DataClasses.EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public Nullable<global::System.Int32> HyppighedKode
        {
            get
            {
                // HyppighedKode and HyppighedMaal are independent nullable ints. This class
                // enforces no relation between them, so either can be set without the other.
                return _HyppighedKode;
            }
            set
            {
                this.ReportPropertyChanging("HyppighedKode");
                // Each assignment raises both reports even if the value did not change.
                this._HyppighedKode = global::System.Data.Objects.DataClasses.StructuralObject.SetValidValue(value);
                this.ReportPropertyChanged("HyppighedKode");
            }
        }
        private Nullable<global::System.Int32> _HyppighedKode;
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [global::System.Data.Objects.DataClasses.EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public Nullable<global::System.Int32> HyppighedMaal
        {
            get
            {
                return _HyppighedMaal;
            }
            set
            {
                this.ReportPropertyChanging("HyppighedMaal");
                // Stored as assigned, with no conversion or check against HyppighedKode.
                this._HyppighedMaal = global::System.Data.Objects.DataClasses.StructuralObject.SetValidValue(value);
                this.ReportPropertyChanged("HyppighedMaal");
            }
        }
        private Nullable<global::System.Int32> _HyppighedMaal;
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [global::System.Data.Objects.DataClasses.EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public global::System.Int32 RegDefID
        {
            get
            {
                return _RegDefID;
            }
            set
            {
                this.ReportPropertyChanging("RegDefID");
                // RegDefID is required by the factory and cannot be null. An object built without
                // the factory reads 0 here until set.
                this._RegDefID = global::System.Data.Objects.DataClasses.StructuralObject.SetValidValue(value);
                this.ReportPropertyChanged("RegDefID");
            }
        }
        private global::System.Int32 _RegDefID;
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [global::System.Data.Objects.DataClasses.EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public global::System.Int32 RegID
        {
            get
            {
                return _RegID;
            }
            set
            {
                this.ReportPropertyChanging("RegID");
                // RegID gets the same unguarded change reporting as the other non-key columns.
                this._RegID = global::System.Data.Objects.DataClasses.StructuralObject.SetValidValue(value);
                this.ReportPropertyChanged("RegID");
            }
        }
        private global::System.Int32 _RegID;
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [global::System.Data.Objects.DataClasses.EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public global::System.Int32 DelAktivitetID
        {
            get
            {
                return _DelAktivitetID;
            }
            set
            {
                this.ReportPropertyChanging("DelAktivitetID");
                // This changes only DelAktivitetID. The DelAktivitetStruktur reference held by the
                // RelationshipManager is left as it was.
                this._DelAktivitetID = global::System.Data.Objects.DataClasses.StructuralObject.SetValidValue(value);
                this.ReportPropertyChanged("DelAktivitetID");
            }
        }
        private global::System.Int32 _DelAktivitetID;
    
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
                this.ReportPropertyChanging("LocalDelActivityID");
                // Only the Guid is stored. It is not derived from, or checked against,
                // DelAktivitetID.
                this._LocalDelActivityID = global::System.Data.Objects.DataClasses.StructuralObject.SetValidValue(value);
                this.ReportPropertyChanged("LocalDelActivityID");
            }
        }
        private global::System.Guid _LocalDelActivityID;
    
        /// <summary>
        /// No Metadata Documentation available.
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
                // Only the key property compares before writing. An unchanged ID raises no reports
                // at all, while every other setter reports even unchanged assignments.
                if (_ID != value)
                {
                    this.ReportPropertyChanging("ID");
                    // This runs only for a new Guid, and it reports a change to the entity key
                    // rather than to an ordinary column.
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
        public global::System.Boolean TemporaryIncompleted
        {
            get
            {
                // The flag reads false on any object not given a value through the factory or this
                // setter.
                return _TemporaryIncompleted;
            }
            set
            {
                this.ReportPropertyChanging("TemporaryIncompleted");
                // The bool is stored unchanged. This class attaches no other behaviour to the
                // flag.
                this._TemporaryIncompleted = global::System.Data.Objects.DataClasses.StructuralObject.SetValidValue(value);
                this.ReportPropertyChanged("TemporaryIncompleted");
            }
        }
        private global::System.Boolean _TemporaryIncompleted;

        #endregion

        #region Navigation Properties
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [global::System.Xml.Serialization.XmlIgnoreAttribute()]
        [global::System.Xml.Serialization.SoapIgnoreAttribute()]
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        [global::System.Data.Objects.DataClasses.EdmRelationshipNavigationPropertyAttribute("Peltezo.Naturdata.SqlDataAccess", "FK_ArtRegStruktur_0", "DelAktivitetStruktur")]
        public DelAktivitetStruktur DelAktivitetStruktur
        {
            // XmlIgnore and SoapIgnore drop this property from XML and SOAP output. DataMember
            // keeps it for DataContract serialization, where IsReference=true lets a shared parent
            // be written once.
            get
            {
                // This returns the related parent from the RelationshipManager. It is null when no
                // parent is related or loaded, and it may be loaded on access only if the context
                // has lazy loading enabled.
                return ((global::System.Data.Objects.DataClasses.IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<DelAktivitetStruktur>("Peltezo.Naturdata.SqlDataAccess.FK_ArtRegStruktur_0", "DelAktivitetStruktur").Value;
            }
            // Assigning a parent relates the objects through FK_ArtRegStruktur_0, and assigning
            // null removes the relationship. DelAktivitetID is not touched by this setter.
            set
            {
                ((global::System.Data.Objects.DataClasses.IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<DelAktivitetStruktur>("Peltezo.Naturdata.SqlDataAccess.FK_ArtRegStruktur_0", "DelAktivitetStruktur").Value = value;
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
                // The EntityReference returned here gives access to Load, IsLoaded and the
                // parent's EntityKey even when the parent object itself is absent.
                return ((global::System.Data.Objects.DataClasses.IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<DelAktivitetStruktur>("Peltezo.Naturdata.SqlDataAccess.FK_ArtRegStruktur_0", "DelAktivitetStruktur");
            }
            set
            {
                // Null is ignored, so it never clears the existing reference. Otherwise
                // InitializeRelatedReference attaches the given reference, for example one rebuilt
                // by deserialization, to this object.
                if ((value != null))
                {
                    ((global::System.Data.Objects.DataClasses.IEntityWithRelationships)this).RelationshipManager.InitializeRelatedReference<DelAktivitetStruktur>("Peltezo.Naturdata.SqlDataAccess.FK_ArtRegStruktur_0", "DelAktivitetStruktur", value);
                }
            }
        }

        #endregion
    }
    
    #endregion

}
