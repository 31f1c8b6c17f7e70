/*
 * Maps one habitat-type cover registration, a whole-number cover percentage for a habitat type, to
 * an Entity Framework entity that WCF can serialize. The row is keyed by a Guid. It carries an
 * integer sub-activity ID and a Guid local sub-activity ID, plus a navigation reference to the
 * owning sub-activity. The factory fills every scalar. Each scalar setter reports to the change
 * tracker around the assignment, and the reference properties go through the RelationshipManager,
 * so changes to the link are tracked like changes to the scalars.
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
    [EdmEntityTypeAttribute(NamespaceName="Peltezo.Naturdata.SqlDataAccess", Name="NatTypRegStruktur")]
    [Serializable()]
    [DataContractAttribute(IsReference=true)]
    public partial class NatTypRegStruktur : EntityObject
    {
        /// <summary>
        /// Create a new NatTypRegStruktur object.
        /// </summary>
        /// <param name="naturTypeDaekningProcent">Initial value of the NaturTypeDaekningProcent property.</param>
        /// <param name="naturTypeID">Initial value of the NaturTypeID property.</param>
        /// <param name="regDefID">Initial value of the RegDefID property.</param>
        /// <param name="regID">Initial value of the RegID property.</param>
        /// <param name="delAktivitetID">Initial value of the DelAktivitetID property.</param>
        /// <param name="localDelActivityID">Initial value of the LocalDelActivityID property.</param>
        /// <param name="id">Initial value of the ID property.</param>
        public static NatTypRegStruktur CreateNatTypRegStruktur(global::System.Int32 naturTypeDaekningProcent, global::System.Int32 naturTypeID, global::System.Int32 regDefID, global::System.Int32 regID, global::System.Int32 delAktivitetID, global::System.Guid localDelActivityID, global::System.Guid id)
        {
            // The factory sets all seven scalars. ID, the key, is assigned last, after the other
            // setters have already raised their notices on the detached object. The
            // DelAktivitetStruktur reference is not set here. For example,
            // CreateNatTypRegStruktur(40, 5, 2, 9, 17, l, k) gives a cover of 40 for habitat type
            // 5, under sub-activity 17, with key k.
            NatTypRegStruktur natTypRegStruktur = new NatTypRegStruktur();
            natTypRegStruktur.NaturTypeDaekningProcent = naturTypeDaekningProcent;
            natTypRegStruktur.NaturTypeID = naturTypeID;
            natTypRegStruktur.RegDefID = regDefID;
            natTypRegStruktur.RegID = regID;
            natTypRegStruktur.DelAktivitetID = delAktivitetID;
            natTypRegStruktur.LocalDelActivityID = localDelActivityID;
            natTypRegStruktur.ID = id;
            return natTypRegStruktur;
        }
        #region Primitive Properties
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public global::System.Int32 NaturTypeDaekningProcent
        {
            get
            {
                return _NaturTypeDaekningProcent;
            }
            set
            {
                // The cover percentage is a plain Int32. SetValidValue passes it through
                // unchanged, and nothing here limits it, so values such as 150 or -1 are stored
                // and reported like 40.
                OnNaturTypeDaekningProcentChanging(value);
                ReportPropertyChanging("NaturTypeDaekningProcent");
                _NaturTypeDaekningProcent = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("NaturTypeDaekningProcent");
                OnNaturTypeDaekningProcentChanged();
            }
        }
        private global::System.Int32 _NaturTypeDaekningProcent;
        partial void OnNaturTypeDaekningProcentChanging(global::System.Int32 value);
        partial void OnNaturTypeDaekningProcentChanged();
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public global::System.Int32 NaturTypeID
        {
            get
            {
                return _NaturTypeID;
            }
            set
            {
                // NaturTypeID is a required integer. It is stored as given and not checked against
                // any habitat-type table in this class.
                OnNaturTypeIDChanging(value);
                ReportPropertyChanging("NaturTypeID");
                _NaturTypeID = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("NaturTypeID");
                OnNaturTypeIDChanged();
            }
        }
        private global::System.Int32 _NaturTypeID;
        partial void OnNaturTypeIDChanging(global::System.Int32 value);
        partial void OnNaturTypeIDChanged();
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
                // RegDefID and RegID are both required integers with identical setters. Neither
                // setter checks the other value.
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
        public global::System.Int32 DelAktivitetID
        {
            get
            {
                return _DelAktivitetID;
            }
            set
            {
                // DelAktivitetID holds the sub-activity's integer ID as a scalar next to the
                // DelAktivitetStruktur reference below. This setter updates only the scalar field
                // itself.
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
                // LocalDelActivityID is a required Guid stored alongside the integer
                // DelAktivitetID. The two fields are set independently.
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
                // The key setter returns early when the Guid is unchanged, so reassigning the
                // current key causes no notices or hook calls.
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
        [EdmRelationshipNavigationPropertyAttribute("Peltezo.Naturdata.SqlDataAccess", "FK_NatTypRegStruktur_0", "DelAktivitetStruktur")]
        public DelAktivitetStruktur DelAktivitetStruktur
        {
            get
            {
                // The getter reads Value from the EntityReference the RelationshipManager keeps
                // for this end. Value is null until a related sub-activity has been attached or
                // loaded into the context.
                return ((IEntityWithRelationships)(this)).RelationshipManager.GetRelatedReference<DelAktivitetStruktur>("Peltezo.Naturdata.SqlDataAccess.FK_NatTypRegStruktur_0", "DelAktivitetStruktur").Value;
            }
            // Assigning Value changes the relationship through the tracker, and the sub-activity's
            // side of the relationship reflects the change. Assigning null removes the link,
            // because this setter has no null guard.
            set
            {
                ((IEntityWithRelationships)(this)).RelationshipManager.GetRelatedReference<DelAktivitetStruktur>("Peltezo.Naturdata.SqlDataAccess.FK_NatTypRegStruktur_0", "DelAktivitetStruktur").Value = value;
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
                // Returns the EntityReference object itself instead of the related entity. Callers
                // use it to load the sub-activity or to inspect the relationship without reading
                // Value.
                return ((IEntityWithRelationships)(this)).RelationshipManager.GetRelatedReference<DelAktivitetStruktur>("Peltezo.Naturdata.SqlDataAccess.FK_NatTypRegStruktur_0", "DelAktivitetStruktur");
            }
            set
            {
                // A null reference object is ignored. A non-null one, for example one rebuilt by
                // deserialization, is installed through InitializeRelatedReference.
                // Browsable(false) keeps this property out of designer property grids.
                if ((value != null))
                {
                    ((IEntityWithRelationships)(this)).RelationshipManager.InitializeRelatedReference<DelAktivitetStruktur>("Peltezo.Naturdata.SqlDataAccess.FK_NatTypRegStruktur_0", "DelAktivitetStruktur", value);
                }
            }
        }
        #endregion
    }

    #endregion

}
