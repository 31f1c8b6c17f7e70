/*
 * Maps one text registration to an Entity Framework entity that WCF can serialize. Each
 * registration holds a required text value for a registration definition under a sub-activity. The
 * scalars are set through tracked setters that report before and after each store. The owning
 * sub-activity is reached through the RelationshipManager, either as an entity or as its
 * EntityReference. The entity matches the numeric registration except for the value field, which
 * here must be non-null text.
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
    [EdmEntityTypeAttribute(NamespaceName="Peltezo.Naturdata.SqlDataAccess", Name="TekstRegStruktur")]
    [Serializable()]
    [DataContractAttribute(IsReference=true)]
    public partial class TekstRegStruktur : EntityObject
    {
        /// <summary>
        /// Create a new TekstRegStruktur object.
        /// </summary>
        /// <param name="regDefID">Initial value of the RegDefID property.</param>
        /// <param name="regID">Initial value of the RegID property.</param>
        /// <param name="vaerdiTekst">Initial value of the VaerdiTekst property.</param>
        /// <param name="delAktivitetID">Initial value of the DelAktivitetID property.</param>
        /// <param name="localDelActivityID">Initial value of the LocalDelActivityID property.</param>
        /// <param name="id">Initial value of the ID property.</param>
        public static TekstRegStruktur CreateTekstRegStruktur(global::System.Int32 regDefID, global::System.Int32 regID, global::System.String vaerdiTekst, global::System.Int32 delAktivitetID, global::System.Guid localDelActivityID, global::System.Guid id)
        {
            // The factory sets all six scalars. Because VaerdiTekst is assigned third, a null text
            // throws at that point, and the DelAktivitetID, LocalDelActivityID and ID assignments
            // after it are never reached. For example, CreateTekstRegStruktur(2, 9, "moist", 17,
            // l, k) succeeds and gives text "moist" under sub-activity 17.
            TekstRegStruktur tekstRegStruktur = new TekstRegStruktur();
            tekstRegStruktur.RegDefID = regDefID;
            tekstRegStruktur.RegID = regID;
            tekstRegStruktur.VaerdiTekst = vaerdiTekst;
            tekstRegStruktur.DelAktivitetID = delAktivitetID;
            tekstRegStruktur.LocalDelActivityID = localDelActivityID;
            tekstRegStruktur.ID = id;
            return tekstRegStruktur;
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
                // RegDefID is a required integer, stored as given, with a change notice on every
                // assignment.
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
        public global::System.String VaerdiTekst
        {
            get
            {
                return _VaerdiTekst;
            }
            set
            {
                OnVaerdiTekstChanging(value);
                ReportPropertyChanging("VaerdiTekst");
                // Passing false makes SetValidValue throw a ConstraintException on null, and the
                // old text is kept. An empty string passes, so this rule guarantees only a
                // non-null value, not a non-empty one.
                _VaerdiTekst = StructuralObject.SetValidValue(value, false);
                ReportPropertyChanged("VaerdiTekst");
                OnVaerdiTekstChanged();
            }
        }
        private global::System.String _VaerdiTekst;
        partial void OnVaerdiTekstChanging(global::System.String value);
        partial void OnVaerdiTekstChanged();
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
                // This setter updates only the integer sub-activity ID. The DelAktivitetStruktur
                // reference is changed separately, through its own property.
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
                // LocalDelActivityID is a required Guid with no check against DelAktivitetID.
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
                // The key setter skips every step when the Guid is unchanged. Otherwise
                // ReportPropertyChanging runs, and it throws for a key change on an entity the
                // context tracks as unchanged or modified.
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
        [EdmRelationshipNavigationPropertyAttribute("Peltezo.Naturdata.SqlDataAccess", "FK_TekstRegStruktur_0", "DelAktivitetStruktur")]
        public DelAktivitetStruktur DelAktivitetStruktur
        {
            get
            {
                // Reads the related sub-activity from the tracked reference. The result is null
                // while nothing is attached or loaded.
                return ((IEntityWithRelationships)(this)).RelationshipManager.GetRelatedReference<DelAktivitetStruktur>("Peltezo.Naturdata.SqlDataAccess.FK_TekstRegStruktur_0", "DelAktivitetStruktur").Value;
            }
            // Assigning an entity or null sets or clears the link through the RelationshipManager.
            // Unlike the reference setter below, this setter has no null guard.
            set
            {
                ((IEntityWithRelationships)(this)).RelationshipManager.GetRelatedReference<DelAktivitetStruktur>("Peltezo.Naturdata.SqlDataAccess.FK_TekstRegStruktur_0", "DelAktivitetStruktur").Value = value;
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
                // Returns the EntityReference itself, which can be loaded or inspected without
                // reading Value.
                return ((IEntityWithRelationships)(this)).RelationshipManager.GetRelatedReference<DelAktivitetStruktur>("Peltezo.Naturdata.SqlDataAccess.FK_TekstRegStruktur_0", "DelAktivitetStruktur");
            }
            set
            {
                // A null reference object is ignored. A non-null one is installed as the managed
                // relationship end, and Browsable(false) hides this property from designer
                // property grids.
                if ((value != null))
                {
                    ((IEntityWithRelationships)(this)).RelationshipManager.InitializeRelatedReference<DelAktivitetStruktur>("Peltezo.Naturdata.SqlDataAccess.FK_TekstRegStruktur_0", "DelAktivitetStruktur", value);
                }
            }
        }
        #endregion
    }

    #endregion

}
