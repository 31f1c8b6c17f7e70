/*
 * Maps one numeric registration to an Entity Framework entity that WCF can serialize. Each
 * registration holds a double value for a registration definition under a sub-activity. It shares
 * its shape with the text and habitat-type registrations: a Guid key, an integer DelAktivitetID
 * plus a Guid LocalDelActivityID, and a reference to the owning sub-activity through the
 * RelationshipManager. The factory sets all the scalars, and each setter brackets its assignment
 * with tracker notices and partial hooks.
 */
#pragma warning disable 1591

using System;
using System.ComponentModel;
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
    [EdmEntityTypeAttribute(NamespaceName="Peltezo.Naturdata.SqlDataAccess", Name="NumRegStruktur")]
    [Serializable()]
    [DataContractAttribute(IsReference=true)]
    public partial class NumRegStruktur : EntityObject
    {
        /// <summary>
        /// Create a new NumRegStruktur object.
        /// </summary>
        /// <param name="regDefID">Initial value of the RegDefID property.</param>
        /// <param name="regID">Initial value of the RegID property.</param>
        /// <param name="vaerdiMaal">Initial value of the VaerdiMaal property.</param>
        /// <param name="delAktivitetID">Initial value of the DelAktivitetID property.</param>
        /// <param name="localDelActivityID">Initial value of the LocalDelActivityID property.</param>
        /// <param name="id">Initial value of the ID property.</param>
        public static NumRegStruktur CreateNumRegStruktur(global::System.Int32 regDefID, global::System.Int32 regID, global::System.Double vaerdiMaal, global::System.Int32 delAktivitetID, global::System.Guid localDelActivityID, global::System.Guid id)
        {
            // The factory sets all six scalars and leaves the DelAktivitetStruktur reference
            // unset. For example, CreateNumRegStruktur(2, 9, 3.5, 17, l, k) gives a measured value
            // of 3.5 under sub-activity 17, with key k.
            NumRegStruktur numRegStruktur = new NumRegStruktur();
            numRegStruktur.RegDefID = regDefID;
            numRegStruktur.RegID = regID;
            numRegStruktur.VaerdiMaal = vaerdiMaal;
            numRegStruktur.DelAktivitetID = delAktivitetID;
            numRegStruktur.LocalDelActivityID = localDelActivityID;
            numRegStruktur.ID = id;
            return numRegStruktur;
        }
        #region Primitive Properties
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public global::System.Int32 RegDefID
        {
            get
            {
                return _RegDefID;
            }
            set
            {
                // RegDefID is stored as given. Like every non-key setter here, it raises change
                // notices even when the value is unchanged.
                OnRegDefIDChanging(value);
                ReportPropertyChanging("RegDefID");
                _RegDefID = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("RegDefID");
                OnRegDefIDChanged();
            }
        }
        private global::System.Int32 _RegDefID;
        partial void OnRegDefIDChanging(global::System.Int32 value);
        partial void OnRegDefIDChanged();
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public global::System.Int32 RegID
        {
            get
            {
                return _RegID;
            }
            set
            {
                OnRegIDChanging(value);
                ReportPropertyChanging("RegID");
                _RegID = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("RegID");
                OnRegIDChanged();
            }
        }
        private global::System.Int32 _RegID;
        partial void OnRegIDChanging(global::System.Int32 value);
        partial void OnRegIDChanged();
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public global::System.Double VaerdiMaal
        {
            get
            {
                return _VaerdiMaal;
            }
            set
            {
                // VaerdiMaal is a required double. SetValidValue returns it unchanged, so any
                // double, including NaN or infinity, is stored and reported with no rounding or
                // range check.
                OnVaerdiMaalChanging(value);
                ReportPropertyChanging("VaerdiMaal");
                _VaerdiMaal = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("VaerdiMaal");
                OnVaerdiMaalChanged();
            }
        }
        private global::System.Double _VaerdiMaal;
        partial void OnVaerdiMaalChanging(global::System.Double value);
        partial void OnVaerdiMaalChanged();
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public global::System.Int32 DelAktivitetID
        {
            get
            {
                return _DelAktivitetID;
            }
            set
            {
                // DelAktivitetID is the integer sub-activity ID kept as a scalar. This setter
                // changes only the scalar field, not the DelAktivitetStruktur reference.
                OnDelAktivitetIDChanging(value);
                ReportPropertyChanging("DelAktivitetID");
                _DelAktivitetID = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("DelAktivitetID");
                OnDelAktivitetIDChanged();
            }
        }
        private global::System.Int32 _DelAktivitetID;
        partial void OnDelAktivitetIDChanging(global::System.Int32 value);
        partial void OnDelAktivitetIDChanged();
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public global::System.Guid LocalDelActivityID
        {
            get
            {
                return _LocalDelActivityID;
            }
            set
            {
                // LocalDelActivityID is a required Guid that is set independently of
                // DelAktivitetID.
                OnLocalDelActivityIDChanging(value);
                ReportPropertyChanging("LocalDelActivityID");
                _LocalDelActivityID = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("LocalDelActivityID");
                OnLocalDelActivityIDChanged();
            }
        }
        private global::System.Guid _LocalDelActivityID;
        partial void OnLocalDelActivityIDChanging(global::System.Guid value);
        partial void OnLocalDelActivityIDChanged();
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
                // The equality check on the key means that reassigning the same Guid does not
                // reach the change tracker, so no key-change rule can fire.
                if (_ID != value)
                {
                    OnIDChanging(value);
                    ReportPropertyChanging("ID");
                    _ID = StructuralObject.SetValidValue(value);
                    ReportPropertyChanged("ID");
                    OnIDChanged();
                }
            }
        }
        private global::System.Guid _ID;
        partial void OnIDChanging(global::System.Guid value);
        partial void OnIDChanged();
        #endregion

        #region Navigation Properties
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [XmlIgnoreAttribute()]
        [SoapIgnoreAttribute()]
        [DataMemberAttribute()]
        [EdmRelationshipNavigationPropertyAttribute("Peltezo.Naturdata.SqlDataAccess", "FK_NumRegStruktur_0", "DelAktivitetStruktur")]
        public DelAktivitetStruktur DelAktivitetStruktur
        {
            get
            {
                // Value is null until the related sub-activity has been attached or loaded. After
                // that, each read returns the entity that the tracker holds for this relationship
                // end.
                return ((IEntityWithRelationships)(this)).RelationshipManager.GetRelatedReference<DelAktivitetStruktur>("Peltezo.Naturdata.SqlDataAccess.FK_NumRegStruktur_0", "DelAktivitetStruktur").Value;
            }
            // Assigning an entity links this registration to it through the tracker. Assigning
            // null removes the link.
            set
            {
                ((IEntityWithRelationships)(this)).RelationshipManager.GetRelatedReference<DelAktivitetStruktur>("Peltezo.Naturdata.SqlDataAccess.FK_NumRegStruktur_0", "DelAktivitetStruktur").Value = value;
            }
        }
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [BrowsableAttribute(false)]
        [DataMemberAttribute()]
        public EntityReference<DelAktivitetStruktur> DelAktivitetStrukturReference
        {
            get
            {
                // Returns the tracked EntityReference, which callers can load or inspect without
                // going through the entity value.
                return ((IEntityWithRelationships)(this)).RelationshipManager.GetRelatedReference<DelAktivitetStruktur>("Peltezo.Naturdata.SqlDataAccess.FK_NumRegStruktur_0", "DelAktivitetStruktur");
            }
            set
            {
                // Null is ignored. A non-null reference object is installed as the managed end,
                // which lets a deserialized graph rebuild its link.
                if ((value != null))
                {
                    ((IEntityWithRelationships)(this)).RelationshipManager.InitializeRelatedReference<DelAktivitetStruktur>("Peltezo.Naturdata.SqlDataAccess.FK_NumRegStruktur_0", "DelAktivitetStruktur", value);
                }
            }
        }
        #endregion
    }

    #endregion

}
