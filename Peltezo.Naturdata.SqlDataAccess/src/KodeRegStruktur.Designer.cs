namespace Peltezo.Naturdata.SqlDataAccess
{
    #region Entities

    /// <summary>
    /// No Metadata Documentation available.
    /// </summary>
    [global::System.Data.Objects.DataClasses.EdmEntityTypeAttribute(NamespaceName="Peltezo.Naturdata.SqlDataAccess", Name="KodeRegStruktur")]
    [global::System.Runtime.Serialization.DataContractAttribute(IsReference=true)]
    [global::System.Serializable()]
    public partial class KodeRegStruktur : global::System.Data.Objects.DataClasses.EntityObject
    {
        #region Factory Method
    
        /// <summary>
        /// Create a new KodeRegStruktur object.
        /// </summary>
        /// <param name="kodeID">Initial value of the KodeID property.</param>
        /// <param name="regDefID">Initial value of the RegDefID property.</param>
        /// <param name="regID">Initial value of the RegID property.</param>
        /// <param name="delAktivitetID">Initial value of the DelAktivitetID property.</param>
        /// <param name="localDelActivityID">Initial value of the LocalDelActivityID property.</param>
        /// <param name="id">Initial value of the ID property.</param>
        public static KodeRegStruktur CreateKodeRegStruktur(global::System.Int32 kodeID, global::System.Int32 regDefID, global::System.Int32 regID, global::System.Int32 delAktivitetID, global::System.Guid localDelActivityID, global::System.Guid id)
        {
            KodeRegStruktur kodeRegStruktur = new KodeRegStruktur();
            kodeRegStruktur.KodeID = kodeID;
            kodeRegStruktur.RegDefID = regDefID;
            kodeRegStruktur.RegID = regID;
            kodeRegStruktur.DelAktivitetID = delAktivitetID;
            kodeRegStruktur.LocalDelActivityID = localDelActivityID;
            kodeRegStruktur.ID = id;
            return kodeRegStruktur;
        }

        #endregion

        #region Primitive Properties
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [global::System.Data.Objects.DataClasses.EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public global::System.Int32 KodeID
        {
            get
            {
                return _KodeID;
            }
            set
            {
                OnKodeIDChanging(value);
                ReportPropertyChanging("KodeID");
                _KodeID = global::System.Data.Objects.DataClasses.StructuralObject.SetValidValue(value);
                ReportPropertyChanged("KodeID");
                OnKodeIDChanged();
            }
        }
        private global::System.Int32 _KodeID;
        partial void OnKodeIDChanging(global::System.Int32 value);
        partial void OnKodeIDChanged();
    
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
                OnRegDefIDChanging(value);
                ReportPropertyChanging("RegDefID");
                _RegDefID = global::System.Data.Objects.DataClasses.StructuralObject.SetValidValue(value);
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
                OnRegIDChanging(value);
                ReportPropertyChanging("RegID");
                _RegID = global::System.Data.Objects.DataClasses.StructuralObject.SetValidValue(value);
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
                OnDelAktivitetIDChanging(value);
                ReportPropertyChanging("DelAktivitetID");
                _DelAktivitetID = global::System.Data.Objects.DataClasses.StructuralObject.SetValidValue(value);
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
                OnLocalDelActivityIDChanging(value);
                ReportPropertyChanging("LocalDelActivityID");
                _LocalDelActivityID = global::System.Data.Objects.DataClasses.StructuralObject.SetValidValue(value);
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

        #endregion

    
        #region Navigation Properties
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [global::System.Xml.Serialization.XmlIgnoreAttribute()]
        [global::System.Xml.Serialization.SoapIgnoreAttribute()]
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        [global::System.Data.Objects.DataClasses.EdmRelationshipNavigationPropertyAttribute("Peltezo.Naturdata.SqlDataAccess", "FK_KodeRegStruktur_0", "DelAktivitetStruktur")]
        public DelAktivitetStruktur DelAktivitetStruktur
        {
            get
            {
                return ((global::System.Data.Objects.DataClasses.IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<DelAktivitetStruktur>("Peltezo.Naturdata.SqlDataAccess.FK_KodeRegStruktur_0", "DelAktivitetStruktur").Value;
            }
            set
            {
                ((global::System.Data.Objects.DataClasses.IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<DelAktivitetStruktur>("Peltezo.Naturdata.SqlDataAccess.FK_KodeRegStruktur_0", "DelAktivitetStruktur").Value = value;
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
                return ((global::System.Data.Objects.DataClasses.IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<DelAktivitetStruktur>("Peltezo.Naturdata.SqlDataAccess.FK_KodeRegStruktur_0", "DelAktivitetStruktur");
            }
            set
            {
                if ((value != null))
                {
                    ((global::System.Data.Objects.DataClasses.IEntityWithRelationships)this).RelationshipManager.InitializeRelatedReference<DelAktivitetStruktur>("Peltezo.Naturdata.SqlDataAccess.FK_KodeRegStruktur_0", "DelAktivitetStruktur", value);
                }
            }
        }

        #endregion

    }

    #endregion

}
