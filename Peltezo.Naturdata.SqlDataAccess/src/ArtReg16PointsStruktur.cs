/*
 * Maps one row of the ArtReg16PointsStruktur entity set to an Entity Framework object that an
 * ObjectContext can track, save and send to WCF clients. Scalar values are kept in private fields.
 * Each public setter wraps its write in ReportPropertyChanging and ReportPropertyChanged, so an
 * attached context records both the old and the new value, and each getter simply returns the
 * field. The link to the owning DelAktivitetStruktur is not stored in a field; the
 * RelationshipManager holds it under a named association. New objects come from the factory, which
 * fills every non-nullable column, and must then be added to a context before anything reaches the
 * database.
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
    [global::System.Data.Objects.DataClasses.EdmEntityTypeAttribute(NamespaceName="Peltezo.Naturdata.SqlDataAccess", Name="ArtReg16PointsStruktur")]
    public class ArtReg16PointsStruktur : global::System.Data.Objects.DataClasses.EntityObject
    {
        #region Factory Method
    
        /// <summary>
        /// Create a new ArtReg16PointsStruktur object.
        /// </summary>
        /// <param name="artID">Initial value of the ArtID property.</param>
        /// <param name="regDefID">Initial value of the RegDefID property.</param>
        /// <param name="regID">Initial value of the RegID property.</param>
        /// <param name="delAktivitetID">Initial value of the DelAktivitetID property.</param>
        /// <param name="localDelActivityID">Initial value of the LocalDelActivityID property.</param>
        /// <param name="id">Initial value of the ID property.</param>
        /// <param name="temporaryIncompleted">Initial value of the TemporaryIncompleted property.</param>
        public static ArtReg16PointsStruktur CreateArtReg16PointsStruktur(global::System.Int32 artID, global::System.Int32 regDefID, global::System.Int32 regID, global::System.Int32 delAktivitetID, global::System.Guid localDelActivityID, global::System.Guid id, global::System.Boolean temporaryIncompleted)
        {
            // The object is created with new and is not attached to any context, so the change
            // reports raised by the setters below do not mark anything as modified yet.
            ArtReg16PointsStruktur artReg16PointsStruktur = new ArtReg16PointsStruktur();
            // Values go through the public setters rather than straight into the fields, so they
            // pass the same SetValidValue step as any later edit.
            artReg16PointsStruktur.ArtID = artID;
            artReg16PointsStruktur.RegDefID = regDefID;
            artReg16PointsStruktur.RegID = regID;
            // The factory only stores DelAktivitetID and LocalDelActivityID. It does not set the
            // DelAktivitetStruktur navigation property and does not compare the two values.
            artReg16PointsStruktur.DelAktivitetID = delAktivitetID;
            artReg16PointsStruktur.LocalDelActivityID = localDelActivityID;
            // ID is the entity key, so adding two objects with the same id to one context is
            // rejected by its ObjectStateManager.
            artReg16PointsStruktur.ID = id;
            // ArtRegTypeID, Points and SortOrder are nullable and are not parameters, so they stay
            // null on a new object until a caller sets them.
            artReg16PointsStruktur.TemporaryIncompleted = temporaryIncompleted;
            // The caller still has to add the returned object to an ObjectContext, for example
            // with AddObject, before SaveChanges will insert it.
            return artReg16PointsStruktur;
        }

        #endregion
        #region Primitive Properties

        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [global::System.Data.Objects.DataClasses.EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public global::System.Int32 ArtID
        {
            // A read returns the field as it stands. No validation or loading happens on get.
            get
            {
                return _ArtID;
            }
            set
            {
                // The changing report must come before the field is written so the tracker can
                // keep the original value. The string must match the model property name exactly,
                // because the tracker looks the member up by that name.
                this.ReportPropertyChanging("ArtID");
                // For a non-nullable Int32, SetValidValue returns the value unchanged, so zero and
                // negative numbers are stored as given. No range check is made here.
                this._ArtID = global::System.Data.Objects.DataClasses.StructuralObject.SetValidValue(value);
                // This closes the pair opened by ReportPropertyChanging. On an attached entity it
                // leaves ArtID recorded as changed for the next SaveChanges.
                this.ReportPropertyChanged("ArtID");
            }
        }
        /// <summary>
        /// Writing this field directly skips both reports, and the context would then not see the
        /// change when saving.
        /// </summary>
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
                // A null here means the column holds no value. HasValue tells callers which case
                // they have.
                return _ArtRegTypeID;
            }
            set
            {
                this.ReportPropertyChanging("ArtRegTypeID");
                // For a Nullable<int>, SetValidValue passes null through, so assigning null clears
                // the column on the next save of an attached entity.
                this._ArtRegTypeID = global::System.Data.Objects.DataClasses.StructuralObject.SetValidValue(value);
                this.ReportPropertyChanged("ArtRegTypeID");
            }
        }
        private Nullable<global::System.Int32> _ArtRegTypeID;
    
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
                // RegDefID is required by the factory. As a non-nullable int it never reads back
                // null, only 0 on an object that was never given a value.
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
                // This setter raises both reports on every assignment, even when the new value
                // equals the old one. Only the key property ID has an equality guard.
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
                // Only this field changes. Neither LocalDelActivityID nor the DelAktivitetStruktur
                // navigation property is updated by this setter.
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
                // LocalDelActivityID is a Guid kept apart from the integer DelAktivitetID, and
                // this class does not keep the two in step.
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
                // ID is the entity key, so this guard skips both reports when the value is
                // unchanged. For example, assigning the same Guid again to a tracked object leaves
                // its state entry untouched, while a different Guid goes through the full changing
                // and changed path.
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
        [global::System.Data.Objects.DataClasses.EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public global::System.String Points
        {
            get
            {
                return _Points;
            }
            set
            {
                this.ReportPropertyChanging("Points");
                // The second argument marks the string as nullable, matching IsNullable=true
                // above, so null is stored as a null column. Empty strings and strings of any
                // length pass through, since no length check is made here.
                this._Points = global::System.Data.Objects.DataClasses.StructuralObject.SetValidValue(value, true);
                this.ReportPropertyChanged("Points");
            }
        }
        /// <summary>
        /// The points are held as one string, and this class neither parses nor counts its content.
        /// </summary>
        private global::System.String _Points;
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [global::System.Data.Objects.DataClasses.EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public global::System.Boolean TemporaryIncompleted
        {
            get
            {
                return _TemporaryIncompleted;
            }
            set
            {
                this.ReportPropertyChanging("TemporaryIncompleted");
                // This is a plain bool column, so it reads false on any object not given a value
                // through the factory or this setter.
                this._TemporaryIncompleted = global::System.Data.Objects.DataClasses.StructuralObject.SetValidValue(value);
                this.ReportPropertyChanged("TemporaryIncompleted");
            }
        }
        private global::System.Boolean _TemporaryIncompleted;
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [global::System.Data.Objects.DataClasses.EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public Nullable<global::System.Int32> SortOrder
        {
            get
            {
                return _SortOrder;
            }
            set
            {
                this.ReportPropertyChanging("SortOrder");
                // SortOrder is nullable and not a factory parameter, so it reads null until set.
                // Nothing in this class uses it to order records.
                this._SortOrder = global::System.Data.Objects.DataClasses.StructuralObject.SetValidValue(value);
                this.ReportPropertyChanged("SortOrder");
            }
        }
        private Nullable<global::System.Int32> _SortOrder;

        #endregion

        #region Navigation Properties
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [global::System.Xml.Serialization.XmlIgnoreAttribute()]
        [global::System.Xml.Serialization.SoapIgnoreAttribute()]
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        [global::System.Data.Objects.DataClasses.EdmRelationshipNavigationPropertyAttribute("Peltezo.Naturdata.SqlDataAccess", "FK_ArtReg16PointsStruktur_0", "DelAktivitetStruktur")]
        public DelAktivitetStruktur DelAktivitetStruktur
        {
            // XmlIgnore and SoapIgnore keep this property out of XML and SOAP output. DataMember
            // keeps it in DataContract output, where IsReference=true on the class lets a
            // back-reference to the same parent be written once instead of looping.
            get
            {
                // Value is the related object held by the RelationshipManager. It is null when no
                // parent is related or loaded, and reading it may load the parent only if the
                // context has lazy loading enabled.
                return ((global::System.Data.Objects.DataClasses.IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<DelAktivitetStruktur>("Peltezo.Naturdata.SqlDataAccess.FK_ArtReg16PointsStruktur_0", "DelAktivitetStruktur").Value;
            }
            // Assigning a DelAktivitetStruktur relates this object to it through the association,
            // and assigning null removes that relationship.
            set
            {
                ((global::System.Data.Objects.DataClasses.IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<DelAktivitetStruktur>("Peltezo.Naturdata.SqlDataAccess.FK_ArtReg16PointsStruktur_0", "DelAktivitetStruktur").Value = value;
            }
        }
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [global::System.ComponentModel.BrowsableAttribute(false)]
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public global::System.Data.Objects.DataClasses.EntityReference<DelAktivitetStruktur> DelAktivitetStrukturReference
        {
            // The association and role strings used in these calls must match the model names
            // exactly. A mismatch still compiles but fails when the property is used.
            get
            {
                // This returns the EntityReference itself, which callers use to Load the parent,
                // check IsLoaded or read its EntityKey without the related object being present.
                return ((global::System.Data.Objects.DataClasses.IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<DelAktivitetStruktur>("Peltezo.Naturdata.SqlDataAccess.FK_ArtReg16PointsStruktur_0", "DelAktivitetStruktur");
            }
            set
            {
                // A null assignment is ignored, so it never clears the existing reference. A
                // non-null one, such as a reference produced during deserialization, is wired into
                // this object's RelationshipManager by InitializeRelatedReference.
                if ((value != null))
                {
                    ((global::System.Data.Objects.DataClasses.IEntityWithRelationships)this).RelationshipManager.InitializeRelatedReference<DelAktivitetStruktur>("Peltezo.Naturdata.SqlDataAccess.FK_ArtReg16PointsStruktur_0", "DelAktivitetStruktur", value);
                }
            }
        }

        #endregion
    }
    
    #endregion

}
