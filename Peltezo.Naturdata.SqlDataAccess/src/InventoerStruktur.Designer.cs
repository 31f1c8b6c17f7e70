namespace Peltezo.Naturdata.SqlDataAccess
{
    #region Entities

    /// <summary>
    /// No Metadata Documentation available.
    /// </summary>
    [global::System.Data.Objects.DataClasses.EdmEntityTypeAttribute(NamespaceName="Peltezo.Naturdata.SqlDataAccess", Name="InventoerStruktur")]
    [global::System.Runtime.Serialization.DataContractAttribute(IsReference=true)]
    [global::System.Serializable()]
    public partial class InventoerStruktur : global::System.Data.Objects.DataClasses.EntityObject
    {
        #region Factory Method
    
        /// <summary>
        /// Create a new InventoerStruktur object.
        /// </summary>
        /// <param name="inventoerID">Initial value of the InventoerID property.</param>
        /// <param name="aktivitetsID">Initial value of the AktivitetsID property.</param>
        /// <param name="id">Initial value of the ID property.</param>
        /// <param name="localActivityID">Initial value of the LocalActivityID property.</param>
        public static InventoerStruktur CreateInventoerStruktur(global::System.Int32 inventoerID, global::System.Int32 aktivitetsID, global::System.Guid id, global::System.Guid localActivityID)
        {
            InventoerStruktur inventoerStruktur = new InventoerStruktur();
            inventoerStruktur.InventoerID = inventoerID;
            inventoerStruktur.AktivitetsID = aktivitetsID;
            inventoerStruktur.ID = id;
            inventoerStruktur.LocalActivityID = localActivityID;
            return inventoerStruktur;
        }

        #endregion

        #region Primitive Properties
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [global::System.Data.Objects.DataClasses.EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public global::System.Int32 InventoerID
        {
            get
            {
                return _InventoerID;
            }
            set
            {
                OnInventoerIDChanging(value);
                ReportPropertyChanging("InventoerID");
                _InventoerID = global::System.Data.Objects.DataClasses.StructuralObject.SetValidValue(value);
                ReportPropertyChanged("InventoerID");
                OnInventoerIDChanged();
            }
        }
        private global::System.Int32 _InventoerID;
        partial void OnInventoerIDChanging(global::System.Int32 value);
        partial void OnInventoerIDChanged();
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [global::System.Data.Objects.DataClasses.EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public string Efternavn
        {
            get
            {
                return _Efternavn;
            }
            set
            {
                OnEfternavnChanging(value);
                ReportPropertyChanging("Efternavn");
                _Efternavn = global::System.Data.Objects.DataClasses.StructuralObject.SetValidValue(value, true);
                ReportPropertyChanged("Efternavn");
                OnEfternavnChanged();
            }
        }
        private string _Efternavn;
        partial void OnEfternavnChanging(string value);
        partial void OnEfternavnChanged();
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [global::System.Data.Objects.DataClasses.EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public string Email
        {
            get
            {
                return _Email;
            }
            set
            {
                OnEmailChanging(value);
                ReportPropertyChanging("Email");
                _Email = global::System.Data.Objects.DataClasses.StructuralObject.SetValidValue(value, true);
                ReportPropertyChanged("Email");
                OnEmailChanged();
            }
        }
        private string _Email;
        partial void OnEmailChanging(string value);
        partial void OnEmailChanged();
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [global::System.Data.Objects.DataClasses.EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public string Fornavn
        {
            get
            {
                return _Fornavn;
            }
            set
            {
                OnFornavnChanging(value);
                ReportPropertyChanging("Fornavn");
                _Fornavn = global::System.Data.Objects.DataClasses.StructuralObject.SetValidValue(value, true);
                ReportPropertyChanged("Fornavn");
                OnFornavnChanged();
            }
        }
        private string _Fornavn;
        partial void OnFornavnChanging(string value);
        partial void OnFornavnChanged();
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [global::System.Data.Objects.DataClasses.EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public string Telefon
        {
            get
            {
                return _Telefon;
            }
            set
            {
                OnTelefonChanging(value);
                ReportPropertyChanging("Telefon");
                _Telefon = global::System.Data.Objects.DataClasses.StructuralObject.SetValidValue(value, true);
                ReportPropertyChanged("Telefon");
                OnTelefonChanged();
            }
        }
        private string _Telefon;
        partial void OnTelefonChanging(string value);
        partial void OnTelefonChanged();
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [global::System.Data.Objects.DataClasses.EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public string VistNavn
        {
            get
            {
                return _VistNavn;
            }
            set
            {
                OnVistNavnChanging(value);
                ReportPropertyChanging("VistNavn");
                _VistNavn = global::System.Data.Objects.DataClasses.StructuralObject.SetValidValue(value, true);
                ReportPropertyChanged("VistNavn");
                OnVistNavnChanged();
            }
        }
        private string _VistNavn;
        partial void OnVistNavnChanging(string value);
        partial void OnVistNavnChanged();
    
        /// <summary>
        /// No Metadata Documentation available.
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
                OnAktivitetsIDChanging(value);
                ReportPropertyChanging("AktivitetsID");
                _AktivitetsID = global::System.Data.Objects.DataClasses.StructuralObject.SetValidValue(value);
                ReportPropertyChanged("AktivitetsID");
                OnAktivitetsIDChanged();
            }
        }
        private global::System.Int32 _AktivitetsID;
        partial void OnAktivitetsIDChanging(global::System.Int32 value);
        partial void OnAktivitetsIDChanged();
    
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
                if (_ID != value)
                {
                    OnIDChanging(value);
                    ReportPropertyChanging("ID");
                    _ID = global::System.Data.Objects.DataClasses.StructuralObject.SetValidValue(value);
                    ReportPropertyChanged("ID");
                    OnIDChanged();
                }
            }
        }
        private global::System.Guid _ID;
        partial void OnIDChanging(global::System.Guid value);
        partial void OnIDChanged();
    
        /// <summary>
        /// No Metadata Documentation available.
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
                OnLocalActivityIDChanging(value);
                ReportPropertyChanging("LocalActivityID");
                _LocalActivityID = global::System.Data.Objects.DataClasses.StructuralObject.SetValidValue(value);
                ReportPropertyChanged("LocalActivityID");
                OnLocalActivityIDChanged();
            }
        }
        private global::System.Guid _LocalActivityID;
        partial void OnLocalActivityIDChanging(global::System.Guid value);
        partial void OnLocalActivityIDChanged();

        #endregion

    
        #region Navigation Properties
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [global::System.Xml.Serialization.XmlIgnoreAttribute()]
        [global::System.Xml.Serialization.SoapIgnoreAttribute()]
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        [global::System.Data.Objects.DataClasses.EdmRelationshipNavigationPropertyAttribute("Peltezo.Naturdata.SqlDataAccess", "FK_InventoerStruktur_0", "AktivitetStruktur")]
        public AktivitetStruktur AktivitetStruktur
        {
            get
            {
                return ((global::System.Data.Objects.DataClasses.IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<AktivitetStruktur>("Peltezo.Naturdata.SqlDataAccess.FK_InventoerStruktur_0", "AktivitetStruktur").Value;
            }
            set
            {
                ((global::System.Data.Objects.DataClasses.IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<AktivitetStruktur>("Peltezo.Naturdata.SqlDataAccess.FK_InventoerStruktur_0", "AktivitetStruktur").Value = value;
            }
        }
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [global::System.ComponentModel.BrowsableAttribute(false)]
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public global::System.Data.Objects.DataClasses.EntityReference<AktivitetStruktur> AktivitetStrukturReference
        {
            get
            {
                return ((global::System.Data.Objects.DataClasses.IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<AktivitetStruktur>("Peltezo.Naturdata.SqlDataAccess.FK_InventoerStruktur_0", "AktivitetStruktur");
            }
            set
            {
                if ((value != null))
                {
                    ((global::System.Data.Objects.DataClasses.IEntityWithRelationships)this).RelationshipManager.InitializeRelatedReference<AktivitetStruktur>("Peltezo.Naturdata.SqlDataAccess.FK_InventoerStruktur_0", "AktivitetStruktur", value);
                }
            }
        }

        #endregion

    }

    #endregion

}
