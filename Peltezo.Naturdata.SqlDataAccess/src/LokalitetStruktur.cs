/*
 * Maps one site-geometry row to an Entity Framework entity that WCF can also serialize as a data
 * contract. The static factory fills every non-nullable scalar. Each scalar setter runs the same
 * sequence: an optional partial hook, a change notice to the context's change tracker, validation
 * through StructuralObject.SetValidValue, a changed notice, then a second hook. The five
 * collection properties do not own any list. They ask the entity's RelationshipManager for the
 * related activity, sub-activity, document, parent-activity and main-area rows, so the tracker and
 * the object graph stay in step.
 */
#pragma warning disable 1591

using System;
using System.Data.Objects;
using System.Data.Objects.DataClasses;
using System.Runtime.Serialization;
using System.Xml.Serialization;

namespace Peltezo.Naturdata.SqlDataAccess
{
    #region Entities
    /// <summary>
    /// No Metadata Documentation available.
    /// </summary>
    [EdmEntityTypeAttribute(NamespaceName="Peltezo.Naturdata.SqlDataAccess", Name="LokalitetStruktur")]
    [Serializable()]
    [DataContractAttribute(IsReference=true)]
    public partial class LokalitetStruktur : EntityObject
    {
        /// <summary>
        /// Create a new LokalitetStruktur object.
        /// </summary>
        /// <param name="id">Initial value of the ID property.</param>
        /// <param name="lokalitetID">Initial value of the LokalitetID property.</param>
        /// <param name="objectId">Initial value of the ObjectId property.</param>
        /// <param name="geomType">Initial value of the GeomType property.</param>
        public static LokalitetStruktur CreateLokalitetStruktur(global::System.Guid id, global::System.Int32 lokalitetID, global::System.Guid objectId, global::System.Int32 geomType)
        {
            // Only the four properties declared non-nullable are set, so Name, ShapeWkt and SRId
            // stay null on the new object. The object is detached until it is added to or attached
            // to a context. For example, CreateLokalitetStruktur(g, 12, o, 3) gives ID g,
            // LokalitetID 12, ObjectId o, GeomType 3 and no geometry text.
            LokalitetStruktur lokalitetStruktur = new LokalitetStruktur();
            lokalitetStruktur.ID = id;
            lokalitetStruktur.LokalitetID = lokalitetID;
            lokalitetStruktur.ObjectId = objectId;
            lokalitetStruktur.GeomType = geomType;
            return lokalitetStruktur;
        }
        #region Primitive Properties
        /// <summary>
        /// No Metadata Documentation available.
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
                // ID is the entity key, so this setter, unlike the others, does nothing when the
                // new value equals the current one. For example, assigning the same Guid twice
                // raises no change events and never touches the change tracker on the second call.
                if (_ID != value)
                {
                    OnIDChanging(value);
                    // Because this runs before the field changes, the change tracker can refuse
                    // the edit. Changing the key of an entity the context tracks as unchanged or
                    // modified throws InvalidOperationException here, and _ID keeps its old value.
                    ReportPropertyChanging("ID");
                    // For a Guid, SetValidValue returns the value unchanged, so this line only
                    // stores it.
                    _ID = StructuralObject.SetValidValue(value);
                    ReportPropertyChanged("ID");
                    OnIDChanged();
                }
            }
        }
        /// <summary>
        /// Backing field for the key. It is Guid.Empty on a new object until the factory or a
        /// caller assigns it.
        /// </summary>
        private global::System.Guid _ID;
        /// <summary>
        /// OnIDChanging and OnIDChanged are partial hooks. If no other part of this partial class
        /// implements them, the calls do nothing. An implementation of the changing hook receives
        /// the new value while _ID still holds the old one.
        /// </summary>
        partial void OnIDChanging(global::System.Guid value);
        partial void OnIDChanged();
        #endregion

        #region Primitive Properties
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public global::System.Int32 LokalitetID
        {
            get
            {
                return _LokalitetID;
            }
            set
            {
                // Non-key setters have no equality check. Assigning the current value again still
                // raises both notices, and the property is still marked as modified on a tracked
                // entity.
                OnLokalitetIDChanging(value);
                ReportPropertyChanging("LokalitetID");
                _LokalitetID = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("LokalitetID");
                OnLokalitetIDChanged();
            }
        }
        private global::System.Int32 _LokalitetID;
        partial void OnLokalitetIDChanging(global::System.Int32 value);
        partial void OnLokalitetIDChanged();
        #endregion

        #region Primitive Properties
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [DataMemberAttribute()]
        public global::System.String Name
        {
            get
            {
                return _Name;
            }
            set
            {
                OnNameChanging(value);
                ReportPropertyChanging("Name");
                // Passing true lets SetValidValue accept null, which matches IsNullable=true on
                // Name. A null assignment therefore clears the name without an exception.
                _Name = StructuralObject.SetValidValue(value, true);
                ReportPropertyChanged("Name");
                OnNameChanged();
            }
        }
        private global::System.String _Name;
        partial void OnNameChanging(global::System.String value);
        partial void OnNameChanged();
        #endregion

        #region Primitive Properties
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public global::System.Guid ObjectId
        {
            get
            {
                return _ObjectId;
            }
            set
            {
                // ObjectId is a required Guid that sits apart from the key ID. The two can hold
                // different values, and neither setter checks the other.
                OnObjectIdChanging(value);
                ReportPropertyChanging("ObjectId");
                _ObjectId = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("ObjectId");
                OnObjectIdChanged();
            }
        }
        private global::System.Guid _ObjectId;
        partial void OnObjectIdChanging(global::System.Guid value);
        partial void OnObjectIdChanged();
        #endregion

        #region Primitive Properties
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [DataMemberAttribute()]
        public global::System.String ShapeWkt
        {
            get
            {
                return _ShapeWkt;
            }
            set
            {
                OnShapeWktChanging(value);
                ReportPropertyChanging("ShapeWkt");
                // ShapeWkt holds the geometry as nullable text. It is stored exactly as given,
                // because nothing in this class parses it or compares it with SRId or GeomType.
                _ShapeWkt = StructuralObject.SetValidValue(value, true);
                ReportPropertyChanged("ShapeWkt");
                OnShapeWktChanged();
            }
        }
        private global::System.String _ShapeWkt;
        partial void OnShapeWktChanging(global::System.String value);
        partial void OnShapeWktChanged();
        #endregion

        #region Primitive Properties
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [DataMemberAttribute()]
        public Nullable<global::System.Int32> SRId
        {
            get
            {
                return _SRId;
            }
            set
            {
                OnSRIdChanging(value);
                ReportPropertyChanging("SRId");
                // SRId is a nullable Int32. Either null or any integer passes through
                // SetValidValue unchanged, so a row can carry geometry text with no SRId.
                _SRId = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("SRId");
                OnSRIdChanged();
            }
        }
        private Nullable<global::System.Int32> _SRId;
        partial void OnSRIdChanging(Nullable<global::System.Int32> value);
        partial void OnSRIdChanged();
        #endregion

        #region Primitive Properties
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public global::System.Int32 GeomType
        {
            get
            {
                return _GeomType;
            }
            set
            {
                // GeomType is a required integer with no range check here. Any Int32 assigned is
                // stored and reported.
                OnGeomTypeChanging(value);
                ReportPropertyChanging("GeomType");
                _GeomType = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("GeomType");
                OnGeomTypeChanged();
            }
        }
        private global::System.Int32 _GeomType;
        partial void OnGeomTypeChanging(global::System.Int32 value);
        partial void OnGeomTypeChanged();
        #endregion

        #region Navigation Properties
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [XmlIgnoreAttribute()]
        [SoapIgnoreAttribute()]
        [DataMemberAttribute()]
        [EdmRelationshipNavigationPropertyAttribute("Peltezo.Naturdata.SqlDataAccess", "FK_AktivitetStruktur_0", "AktivitetStruktur")]
        public EntityCollection<AktivitetStruktur> AktivitetStrukturs
        {
            get
            {
                // The RelationshipManager creates and caches one EntityCollection per relationship
                // end, so repeated reads return the same collection. Adding to or removing from it
                // changes the relationship in the tracker rather than a private list. Unless the
                // collection has been loaded, it holds only the activities that were attached in
                // memory.
                return ((IEntityWithRelationships)(this)).RelationshipManager.GetRelatedCollection<AktivitetStruktur>("Peltezo.Naturdata.SqlDataAccess.FK_AktivitetStruktur_0", "AktivitetStruktur");
            }
            set
            {
                // A null assignment is ignored, so the collection can never be replaced with
                // nothing. A non-null collection, such as one built during deserialization, is
                // handed to InitializeRelatedCollection and becomes the managed end of the
                // relationship.
                if ((value != null))
                {
                    ((IEntityWithRelationships)(this)).RelationshipManager.InitializeRelatedCollection<AktivitetStruktur>("Peltezo.Naturdata.SqlDataAccess.FK_AktivitetStruktur_0", "AktivitetStruktur", value);
                }
            }
        }

        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [XmlIgnoreAttribute()]
        [SoapIgnoreAttribute()]
        [DataMemberAttribute()]
        [EdmRelationshipNavigationPropertyAttribute("Peltezo.Naturdata.SqlDataAccess", "FK_DelAktivitetStruktur_1", "DelAktivitetStruktur")]
        public EntityCollection<DelAktivitetStruktur> DelAktivitetStrukturs
        {
            get
            {
                // Sub-activity rows linked to this site through their own relationship name.
                // Reads, adds and the null-guarded setter behave as they do for
                // AktivitetStrukturs.
                return ((IEntityWithRelationships)(this)).RelationshipManager.GetRelatedCollection<DelAktivitetStruktur>("Peltezo.Naturdata.SqlDataAccess.FK_DelAktivitetStruktur_1", "DelAktivitetStruktur");
            }
            set
            {
                if ((value != null))
                {
                    ((IEntityWithRelationships)(this)).RelationshipManager.InitializeRelatedCollection<DelAktivitetStruktur>("Peltezo.Naturdata.SqlDataAccess.FK_DelAktivitetStruktur_1", "DelAktivitetStruktur", value);
                }
            }
        }

        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [XmlIgnoreAttribute()]
        [SoapIgnoreAttribute()]
        [DataMemberAttribute()]
        [EdmRelationshipNavigationPropertyAttribute("Peltezo.Naturdata.SqlDataAccess", "FK_DokumentStruktur_0", "DokumentStruktur")]
        public EntityCollection<DokumentStruktur> DokumentStrukturs
        {
            get
            {
                // Document rows linked to this site. The relationship name string must match the
                // model exactly, or the RelationshipManager cannot resolve the end.
                return ((IEntityWithRelationships)(this)).RelationshipManager.GetRelatedCollection<DokumentStruktur>("Peltezo.Naturdata.SqlDataAccess.FK_DokumentStruktur_0", "DokumentStruktur");
            }
            set
            {
                if ((value != null))
                {
                    ((IEntityWithRelationships)(this)).RelationshipManager.InitializeRelatedCollection<DokumentStruktur>("Peltezo.Naturdata.SqlDataAccess.FK_DokumentStruktur_0", "DokumentStruktur", value);
                }
            }
        }

        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [XmlIgnoreAttribute()]
        [SoapIgnoreAttribute()]
        [DataMemberAttribute()]
        [EdmRelationshipNavigationPropertyAttribute("Peltezo.Naturdata.SqlDataAccess", "FK_ForaeldreAktivitetStruktur_1", "ForaeldreAktivitetStruktur")]
        public EntityCollection<ForaeldreAktivitetStruktur> ForaeldreAktivitetStrukturs
        {
            get
            {
                // Parent-activity rows linked to this site. XmlIgnore and SoapIgnore leave this
                // collection out of XML and SOAP output, while DataMember keeps it in
                // data-contract serialization.
                return ((IEntityWithRelationships)(this)).RelationshipManager.GetRelatedCollection<ForaeldreAktivitetStruktur>("Peltezo.Naturdata.SqlDataAccess.FK_ForaeldreAktivitetStruktur_1", "ForaeldreAktivitetStruktur");
            }
            set
            {
                if ((value != null))
                {
                    ((IEntityWithRelationships)(this)).RelationshipManager.InitializeRelatedCollection<ForaeldreAktivitetStruktur>("Peltezo.Naturdata.SqlDataAccess.FK_ForaeldreAktivitetStruktur_1", "ForaeldreAktivitetStruktur", value);
                }
            }
        }

        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [XmlIgnoreAttribute()]
        [SoapIgnoreAttribute()]
        [DataMemberAttribute()]
        [EdmRelationshipNavigationPropertyAttribute("Peltezo.Naturdata.SqlDataAccess", "FK_LokalitetMainAreaStruktur_0", "LokalitetMainAreaStruktur")]
        public EntityCollection<LokalitetMainAreaStruktur> LokalitetMainAreaStrukturs
        {
            get
            {
                // Main-area rows linked to this site. Because the class is a reference data
                // contract, a row that points back to this site is serialized once, not repeated
                // in a loop.
                return ((IEntityWithRelationships)(this)).RelationshipManager.GetRelatedCollection<LokalitetMainAreaStruktur>("Peltezo.Naturdata.SqlDataAccess.FK_LokalitetMainAreaStruktur_0", "LokalitetMainAreaStruktur");
            }
            set
            {
                if ((value != null))
                {
                    ((IEntityWithRelationships)(this)).RelationshipManager.InitializeRelatedCollection<LokalitetMainAreaStruktur>("Peltezo.Naturdata.SqlDataAccess.FK_LokalitetMainAreaStruktur_0", "LokalitetMainAreaStruktur", value);
                }
            }
        }

        #endregion
    }

    #endregion

}
