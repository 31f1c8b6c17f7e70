using System;
using System.ComponentModel;
using System.Data.Objects.DataClasses;
using System.Runtime.Serialization;
using System.Xml.Serialization;

namespace Peltezo.Naturdata.SqlDataAccess
{
    #region Entities
    
    /// <summary>
    /// No Metadata Documentation available.
    /// </summary>
    [EdmEntityType(NamespaceName="Peltezo.Naturdata.SqlDataAccess", Name="DelAktivitetStruktur")]
    [Serializable()]
    [DataContractAttribute(IsReference=true)]
    public partial class DelAktivitetStruktur : EntityObject
    {
        #region Factory Method
        
        /// <summary>
        /// Create a new DelAktivitetStruktur object.
        /// </summary>
        /// <param name="delAktivitetID">Initial value of the DelAktivitetID property.</param>
        /// <param name="delAktivitetDefID">Initial value of the DelAktivitetDefID property.</param>
        /// <param name="aktivitetsID">Initial value of the AktivitetsID property.</param>
        /// <param name="completionIndicator">Initial value of the CompletionIndicator property.</param>
        /// <param name="id">Initial value of the ID property.</param>
        /// <param name="localActivityID">Initial value of the LocalActivityID property.</param>
        /// <param name="order">Initial value of the Order property.</param>
        /// <param name="isIgnoreLocationRequired">Initial value of the IsIgnoreLocationRequired property.</param>
        public static DelAktivitetStruktur CreateDelAktivitetStruktur(int delAktivitetID, int delAktivitetDefID, int aktivitetsID, bool completionIndicator, global::System.Guid id, global::System.Guid localActivityID, int order, bool isIgnoreLocationRequired)
        {
            DelAktivitetStruktur delAktivitetStruktur = new DelAktivitetStruktur();
            delAktivitetStruktur.DelAktivitetID = delAktivitetID;
            delAktivitetStruktur.DelAktivitetDefID = delAktivitetDefID;
            delAktivitetStruktur.AktivitetsID = aktivitetsID;
            delAktivitetStruktur.CompletionIndicator = completionIndicator;
            delAktivitetStruktur.ID = id;
            delAktivitetStruktur.LocalActivityID = localActivityID;
            delAktivitetStruktur.Order = order;
            delAktivitetStruktur.IsIgnoreLocationRequired = isIgnoreLocationRequired;
            return delAktivitetStruktur;
        }
        
        #endregion
        #region Simple Properties
        
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarProperty(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public int DelAktivitetID
        {
            get
            {
                return _DelAktivitetID;
            }
            set
            {
                OnDelAktivitetIDChanging(value);
                ReportPropertyChanging("DelAktivitetID");
                _DelAktivitetID = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("DelAktivitetID");
                OnDelAktivitetIDChanged();
            }
        }
        private int _DelAktivitetID;
        partial void OnDelAktivitetIDChanging(int value);
        partial void OnDelAktivitetIDChanged();
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarProperty(EntityKeyProperty=false, IsNullable=true)]
        [DataMemberAttribute()]
        public string BemaerkningTekst
        {
            get
            {
                return _BemaerkningTekst;
            }
            set
            {
                OnBemaerkningTekstChanging(value);
                ReportPropertyChanging("BemaerkningTekst");
                _BemaerkningTekst = StructuralObject.SetValidValue(value, true);
                ReportPropertyChanged("BemaerkningTekst");
                OnBemaerkningTekstChanged();
            }
        }
        private string _BemaerkningTekst;
        partial void OnBemaerkningTekstChanging(string value);
        partial void OnBemaerkningTekstChanged();
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarProperty(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public int DelAktivitetDefID
        {
            get
            {
                return _DelAktivitetDefID;
            }
            set
            {
                OnDelAktivitetDefIDChanging(value);
                ReportPropertyChanging("DelAktivitetDefID");
                _DelAktivitetDefID = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("DelAktivitetDefID");
                OnDelAktivitetDefIDChanged();
            }
        }
        private int _DelAktivitetDefID;
        partial void OnDelAktivitetDefIDChanging(int value);
        partial void OnDelAktivitetDefIDChanged();
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarProperty(EntityKeyProperty=false, IsNullable=true)]
        [DataMemberAttribute()]
        public string DelAktivitetNavn
        {
            get
            {
                return _DelAktivitetNavn;
            }
            set
            {
                OnDelAktivitetNavnChanging(value);
                ReportPropertyChanging("DelAktivitetNavn");
                _DelAktivitetNavn = StructuralObject.SetValidValue(value, true);
                ReportPropertyChanged("DelAktivitetNavn");
                OnDelAktivitetNavnChanged();
            }
        }
        private string _DelAktivitetNavn;
        partial void OnDelAktivitetNavnChanging(string value);
        partial void OnDelAktivitetNavnChanged();
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarProperty(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public int AktivitetsID
        {
            get
            {
                return _AktivitetsID;
            }
            set
            {
                OnAktivitetsIDChanging(value);
                ReportPropertyChanging("AktivitetsID");
                _AktivitetsID = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("AktivitetsID");
                OnAktivitetsIDChanged();
            }
        }
        private int _AktivitetsID;
        partial void OnAktivitetsIDChanging(int value);
        partial void OnAktivitetsIDChanged();
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarProperty(EntityKeyProperty=false, IsNullable=true)]
        [DataMemberAttribute()]
        public Nullable<int> LokalitetID
        {
            get
            {
                return _LokalitetID;
            }
            set
            {
                OnLokalitetIDChanging(value);
                ReportPropertyChanging("LokalitetID");
                _LokalitetID = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("LokalitetID");
                OnLokalitetIDChanged();
            }
        }
        private Nullable<int> _LokalitetID;
        partial void OnLokalitetIDChanging(Nullable<int> value);
        partial void OnLokalitetIDChanged();
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarProperty(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public bool CompletionIndicator
        {
            get
            {
                return _CompletionIndicator;
            }
            set
            {
                OnCompletionIndicatorChanging(value);
                ReportPropertyChanging("CompletionIndicator");
                _CompletionIndicator = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("CompletionIndicator");
                OnCompletionIndicatorChanged();
            }
        }
        private bool _CompletionIndicator;
        partial void OnCompletionIndicatorChanging(bool value);
        partial void OnCompletionIndicatorChanged();
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarProperty(EntityKeyProperty=true, IsNullable=false)]
        [DataMemberAttribute()]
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
                    _ID = StructuralObject.SetValidValue(value);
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
        [EdmScalarProperty(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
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
                _LocalActivityID = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("LocalActivityID");
                OnLocalActivityIDChanged();
            }
        }
        private global::System.Guid _LocalActivityID;
        partial void OnLocalActivityIDChanging(global::System.Guid value);
        partial void OnLocalActivityIDChanged();
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarProperty(EntityKeyProperty=false, IsNullable=true)]
        [DataMemberAttribute()]
        public Nullable<global::System.Guid> LocalLokaltitetID
        {
            get
            {
                return _LocalLokaltitetID;
            }
            set
            {
                OnLocalLokaltitetIDChanging(value);
                ReportPropertyChanging("LocalLokaltitetID");
                _LocalLokaltitetID = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("LocalLokaltitetID");
                OnLocalLokaltitetIDChanged();
            }
        }
        private Nullable<global::System.Guid> _LocalLokaltitetID;
        partial void OnLocalLokaltitetIDChanging(Nullable<global::System.Guid> value);
        partial void OnLocalLokaltitetIDChanged();
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarProperty(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public int Order
        {
            get
            {
                return _Order;
            }
            set
            {
                OnOrderChanging(value);
                ReportPropertyChanging("Order");
                _Order = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("Order");
                OnOrderChanged();
            }
        }
        private int _Order;
        partial void OnOrderChanging(int value);
        partial void OnOrderChanged();
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarProperty(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public bool IsIgnoreLocationRequired
        {
            get
            {
                return _IsIgnoreLocationRequired;
            }
            set
            {
                OnIsIgnoreLocationRequiredChanging(value);
                ReportPropertyChanging("IsIgnoreLocationRequired");
                _IsIgnoreLocationRequired = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("IsIgnoreLocationRequired");
                OnIsIgnoreLocationRequiredChanged();
            }
        }
        private bool _IsIgnoreLocationRequired;
        partial void OnIsIgnoreLocationRequiredChanging(bool value);
        partial void OnIsIgnoreLocationRequiredChanged();

        #endregion
        #region Navigation Properties
        
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [XmlIgnoreAttribute()]
        [SoapIgnoreAttribute()]
        [DataMemberAttribute()]
        [EdmRelationshipNavigationPropertyAttribute("Peltezo.Naturdata.SqlDataAccess", "FK_DelAktivitetStruktur_0", "AktivitetStruktur")]
        public AktivitetStruktur AktivitetStruktur
        {
            get
            {
                return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<AktivitetStruktur>("Peltezo.Naturdata.SqlDataAccess.FK_DelAktivitetStruktur_0", "AktivitetStruktur").Value;
            }
            set
            {
                ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<AktivitetStruktur>("Peltezo.Naturdata.SqlDataAccess.FK_DelAktivitetStruktur_0", "AktivitetStruktur").Value = value;
            }
        }
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [BrowsableAttribute(false)]
        [DataMemberAttribute()]
        public EntityReference<AktivitetStruktur> AktivitetStrukturReference
        {
            get
            {
                return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<AktivitetStruktur>("Peltezo.Naturdata.SqlDataAccess.FK_DelAktivitetStruktur_0", "AktivitetStruktur");
            }
            set
            {
                if ((value != null))
                {
                    ((IEntityWithRelationships)this).RelationshipManager.InitializeRelatedReference<AktivitetStruktur>("Peltezo.Naturdata.SqlDataAccess.FK_DelAktivitetStruktur_0", "AktivitetStruktur", value);
                }
            }
        }
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [XmlIgnoreAttribute()]
        [SoapIgnoreAttribute()]
        [DataMemberAttribute()]
        [EdmRelationshipNavigationPropertyAttribute("Peltezo.Naturdata.SqlDataAccess", "FK_ArtReg16PointsStruktur_0", "ArtReg16PointsStruktur")]
        public EntityCollection<ArtReg16PointsStruktur> ArtReg16PointsStruktur
        {
            get
            {
                return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedCollection<ArtReg16PointsStruktur>("Peltezo.Naturdata.SqlDataAccess.FK_ArtReg16PointsStruktur_0", "ArtReg16PointsStruktur");
            }
            set
            {
                if ((value != null))
                {
                    ((IEntityWithRelationships)this).RelationshipManager.InitializeRelatedCollection<ArtReg16PointsStruktur>("Peltezo.Naturdata.SqlDataAccess.FK_ArtReg16PointsStruktur_0", "ArtReg16PointsStruktur", value);
                }
            }
        }

        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [XmlIgnoreAttribute()]
        [SoapIgnoreAttribute()]
        [DataMemberAttribute()]
        [EdmRelationshipNavigationPropertyAttribute("Peltezo.Naturdata.SqlDataAccess", "FK_ArtRegStruktur_0", "ArtRegStruktur")]
        public EntityCollection<ArtRegStruktur> ArtRegStrukturs
        {
            get
            {
                return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedCollection<ArtRegStruktur>("Peltezo.Naturdata.SqlDataAccess.FK_ArtRegStruktur_0", "ArtRegStruktur");
            }
            set
            {
                if ((value != null))
                {
                    ((IEntityWithRelationships)this).RelationshipManager.InitializeRelatedCollection<ArtRegStruktur>("Peltezo.Naturdata.SqlDataAccess.FK_ArtRegStruktur_0", "ArtRegStruktur", value);
                }
            }
        }

        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [XmlIgnoreAttribute()]
        [SoapIgnoreAttribute()]
        [DataMemberAttribute()]
        [EdmRelationshipNavigationPropertyAttribute("Peltezo.Naturdata.SqlDataAccess", "FK_DelAktBSACSStruktur_DelAktivitetStruktur_0", "DelAktBSACSStruktur")]
        public EntityCollection<DelAktBSACSStruktur> DelAktBSACSStrukturs
        {
            get
            {
                return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedCollection<DelAktBSACSStruktur>("Peltezo.Naturdata.SqlDataAccess.FK_DelAktBSACSStruktur_DelAktivitetStruktur_0", "DelAktBSACSStruktur");
            }
            set
            {
                if ((value != null))
                {
                    ((IEntityWithRelationships)this).RelationshipManager.InitializeRelatedCollection<DelAktBSACSStruktur>("Peltezo.Naturdata.SqlDataAccess.FK_DelAktBSACSStruktur_DelAktivitetStruktur_0", "DelAktBSACSStruktur", value);
                }
            }
        }

        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [XmlIgnoreAttribute()]
        [SoapIgnoreAttribute()]
        [DataMemberAttribute()]
        [EdmRelationshipNavigationPropertyAttribute("Peltezo.Naturdata.SqlDataAccess", "FK_DelAktivitetStruktur_1", "LokalitetStruktur")]
        public LokalitetStruktur LokalitetStruktur
        {
            get
            {
                return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<LokalitetStruktur>("Peltezo.Naturdata.SqlDataAccess.FK_DelAktivitetStruktur_1", "LokalitetStruktur").Value;
            }
            set
            {
                ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<LokalitetStruktur>("Peltezo.Naturdata.SqlDataAccess.FK_DelAktivitetStruktur_1", "LokalitetStruktur").Value = value;
            }
        }
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [BrowsableAttribute(false)]
        [DataMemberAttribute()]
        public EntityReference<LokalitetStruktur> LokalitetStrukturReference
        {
            get
            {
                return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<LokalitetStruktur>("Peltezo.Naturdata.SqlDataAccess.FK_DelAktivitetStruktur_1", "LokalitetStruktur");
            }
            set
            {
                if ((value != null))
                {
                    ((IEntityWithRelationships)this).RelationshipManager.InitializeRelatedReference<LokalitetStruktur>("Peltezo.Naturdata.SqlDataAccess.FK_DelAktivitetStruktur_1", "LokalitetStruktur", value);
                }
            }
        }

        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [XmlIgnoreAttribute()]
        [SoapIgnoreAttribute()]
        [DataMemberAttribute()]
        [EdmRelationshipNavigationPropertyAttribute("Peltezo.Naturdata.SqlDataAccess", "FK_KodeRegStruktur_0", "KodeRegStruktur")]
        public EntityCollection<KodeRegStruktur> KodeRegStrukturs
        {
            get
            {
                return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedCollection<KodeRegStruktur>("Peltezo.Naturdata.SqlDataAccess.FK_KodeRegStruktur_0", "KodeRegStruktur");
            }
            set
            {
                if ((value != null))
                {
                    ((IEntityWithRelationships)this).RelationshipManager.InitializeRelatedCollection<KodeRegStruktur>("Peltezo.Naturdata.SqlDataAccess.FK_KodeRegStruktur_0", "KodeRegStruktur", value);
                }
            }
        }

        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [XmlIgnoreAttribute()]
        [SoapIgnoreAttribute()]
        [DataMemberAttribute()]
        [EdmRelationshipNavigationPropertyAttribute("Peltezo.Naturdata.SqlDataAccess", "FK_NatTypRegStruktur_0", "NatTypRegStruktur")]
        public EntityCollection<NatTypRegStruktur> NatTypRegStrukturs
        {
            get
            {
                return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedCollection<NatTypRegStruktur>("Peltezo.Naturdata.SqlDataAccess.FK_NatTypRegStruktur_0", "NatTypRegStruktur");
            }
            set
            {
                if ((value != null))
                {
                    ((IEntityWithRelationships)this).RelationshipManager.InitializeRelatedCollection<NatTypRegStruktur>("Peltezo.Naturdata.SqlDataAccess.FK_NatTypRegStruktur_0", "NatTypRegStruktur", value);
                }
            }
        }

        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [XmlIgnoreAttribute()]
        [SoapIgnoreAttribute()]
        [DataMemberAttribute()]
        [EdmRelationshipNavigationPropertyAttribute("Peltezo.Naturdata.SqlDataAccess", "FK_NumRegStruktur_0", "NumRegStruktur")]
        public EntityCollection<NumRegStruktur> NumRegStrukturs
        {
            get
            {
                return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedCollection<NumRegStruktur>("Peltezo.Naturdata.SqlDataAccess.FK_NumRegStruktur_0", "NumRegStruktur");
            }
            set
            {
                if ((value != null))
                {
                    ((IEntityWithRelationships)this).RelationshipManager.InitializeRelatedCollection<NumRegStruktur>("Peltezo.Naturdata.SqlDataAccess.FK_NumRegStruktur_0", "NumRegStruktur", value);
                }
            }
        }

        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [XmlIgnoreAttribute()]
        [SoapIgnoreAttribute()]
        [DataMemberAttribute()]
        [EdmRelationshipNavigationPropertyAttribute("Peltezo.Naturdata.SqlDataAccess", "FK_TekstRegStruktur_0", "TekstRegStruktur")]
        public EntityCollection<TekstRegStruktur> TekstRegStrukturs
        {
            get
            {
                return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedCollection<TekstRegStruktur>("Peltezo.Naturdata.SqlDataAccess.FK_TekstRegStruktur_0", "TekstRegStruktur");
            }
            set
            {
                if ((value != null))
                {
                    ((IEntityWithRelationships)this).RelationshipManager.InitializeRelatedCollection<TekstRegStruktur>("Peltezo.Naturdata.SqlDataAccess.FK_TekstRegStruktur_0", "TekstRegStruktur", value);
                }
            }
        }

        #endregion
    }
    
    /// <summary>
    /// No Metadata Documentation available.
    /// </summary>
    [EdmEntityType(NamespaceName="Peltezo.Naturdata.SqlDataAccess", Name="DokumentStruktur")]
    [Serializable()]
    [DataContractAttribute(IsReference=true)]
    public partial class DokumentStruktur : EntityObject
    {
        #region Factory Method
        
        /// <summary>
        /// Create a new DokumentStruktur object.
        /// </summary>
        /// <param name="id">Initial value of the ID property.</param>
        /// <param name="dokumentID">Initial value of the DokumentID property.</param>
        /// <param name="filTypeNavn">Initial value of the FilTypeNavn property.</param>
        /// <param name="titleNavn">Initial value of the TitleNavn property.</param>
        /// <param name="uRLTest">Initial value of the URLTest property.</param>
        /// <param name="aktivitetsID">Initial value of the AktivitetsID property.</param>
        /// <param name="localActivityID">Initial value of the LocalActivityID property.</param>
        public static DokumentStruktur CreateDokumentStruktur(global::System.Guid id, int dokumentID, string filTypeNavn, string titleNavn, string uRLTest, int aktivitetsID, global::System.Guid localActivityID)
        {
            DokumentStruktur dokumentStruktur = new DokumentStruktur();
            dokumentStruktur.ID = id;
            dokumentStruktur.DokumentID = dokumentID;
            dokumentStruktur.FilTypeNavn = filTypeNavn;
            dokumentStruktur.TitleNavn = titleNavn;
            dokumentStruktur.URLTest = uRLTest;
            dokumentStruktur.AktivitetsID = aktivitetsID;
            dokumentStruktur.LocalActivityID = localActivityID;
            return dokumentStruktur;
        }
        
        #endregion
        #region Simple Properties
        
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarProperty(EntityKeyProperty=true, IsNullable=false)]
        [DataMemberAttribute()]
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
                    _ID = StructuralObject.SetValidValue(value);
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
        [EdmScalarProperty(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public int DokumentID
        {
            get
            {
                return _DokumentID;
            }
            set
            {
                OnDokumentIDChanging(value);
                ReportPropertyChanging("DokumentID");
                _DokumentID = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("DokumentID");
                OnDokumentIDChanged();
            }
        }
        private int _DokumentID;
        partial void OnDokumentIDChanging(int value);
        partial void OnDokumentIDChanged();
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarProperty(EntityKeyProperty=false, IsNullable=true)]
        [DataMemberAttribute()]
        public string BeskrivelseTekst
        {
            get
            {
                return _BeskrivelseTekst;
            }
            set
            {
                OnBeskrivelseTekstChanging(value);
                ReportPropertyChanging("BeskrivelseTekst");
                _BeskrivelseTekst = StructuralObject.SetValidValue(value, true);
                ReportPropertyChanged("BeskrivelseTekst");
                OnBeskrivelseTekstChanged();
            }
        }
        private string _BeskrivelseTekst;
        partial void OnBeskrivelseTekstChanging(string value);
        partial void OnBeskrivelseTekstChanged();
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarProperty(EntityKeyProperty=false, IsNullable=true)]
        [DataMemberAttribute()]
        public Nullable<global::System.DateTime> FilDatoTid
        {
            get
            {
                return _FilDatoTid;
            }
            set
            {
                OnFilDatoTidChanging(value);
                ReportPropertyChanging("FilDatoTid");
                _FilDatoTid = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("FilDatoTid");
                OnFilDatoTidChanged();
            }
        }
        private Nullable<global::System.DateTime> _FilDatoTid;
        partial void OnFilDatoTidChanging(Nullable<global::System.DateTime> value);
        partial void OnFilDatoTidChanged();
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarProperty(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public string FilTypeNavn
        {
            get
            {
                return _FilTypeNavn;
            }
            set
            {
                OnFilTypeNavnChanging(value);
                ReportPropertyChanging("FilTypeNavn");
                _FilTypeNavn = StructuralObject.SetValidValue(value, false);
                ReportPropertyChanged("FilTypeNavn");
                OnFilTypeNavnChanged();
            }
        }
        private string _FilTypeNavn;
        partial void OnFilTypeNavnChanging(string value);
        partial void OnFilTypeNavnChanged();
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarProperty(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public string TitleNavn
        {
            get
            {
                return _TitleNavn;
            }
            set
            {
                OnTitleNavnChanging(value);
                ReportPropertyChanging("TitleNavn");
                _TitleNavn = StructuralObject.SetValidValue(value, false);
                ReportPropertyChanged("TitleNavn");
                OnTitleNavnChanged();
            }
        }
        private string _TitleNavn;
        partial void OnTitleNavnChanging(string value);
        partial void OnTitleNavnChanged();
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarProperty(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public string URLTest
        {
            get
            {
                return _URLTest;
            }
            set
            {
                OnURLTestChanging(value);
                ReportPropertyChanging("URLTest");
                _URLTest = StructuralObject.SetValidValue(value, false);
                ReportPropertyChanged("URLTest");
                OnURLTestChanged();
            }
        }
        private string _URLTest;
        partial void OnURLTestChanging(string value);
        partial void OnURLTestChanged();
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarProperty(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public int AktivitetsID
        {
            get
            {
                return _AktivitetsID;
            }
            set
            {
                OnAktivitetsIDChanging(value);
                ReportPropertyChanging("AktivitetsID");
                _AktivitetsID = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("AktivitetsID");
                OnAktivitetsIDChanged();
            }
        }
        private int _AktivitetsID;
        partial void OnAktivitetsIDChanging(int value);
        partial void OnAktivitetsIDChanged();
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarProperty(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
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
                _LocalActivityID = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("LocalActivityID");
                OnLocalActivityIDChanged();
            }
        }
        private global::System.Guid _LocalActivityID;
        partial void OnLocalActivityIDChanging(global::System.Guid value);
        partial void OnLocalActivityIDChanged();
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarProperty(EntityKeyProperty=false, IsNullable=true)]
        [DataMemberAttribute()]
        public string LocalPathFile
        {
            get
            {
                return _LocalPathFile;
            }
            set
            {
                OnLocalPathFileChanging(value);
                ReportPropertyChanging("LocalPathFile");
                _LocalPathFile = StructuralObject.SetValidValue(value, true);
                ReportPropertyChanged("LocalPathFile");
                OnLocalPathFileChanged();
            }
        }
        private string _LocalPathFile;
        partial void OnLocalPathFileChanging(string value);
        partial void OnLocalPathFileChanged();
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarProperty(EntityKeyProperty=false, IsNullable=true)]
        [DataMemberAttribute()]
        public Nullable<int> LocationID
        {
            get
            {
                return _LocationID;
            }
            set
            {
                OnLocationIDChanging(value);
                ReportPropertyChanging("LocationID");
                _LocationID = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("LocationID");
                OnLocationIDChanged();
            }
        }
        private Nullable<int> _LocationID;
        partial void OnLocationIDChanging(Nullable<int> value);
        partial void OnLocationIDChanged();
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarProperty(EntityKeyProperty=false, IsNullable=true)]
        [DataMemberAttribute()]
        public Nullable<global::System.Guid> LocalLocationID
        {
            get
            {
                return _LocalLocationID;
            }
            set
            {
                OnLocalLocationIDChanging(value);
                ReportPropertyChanging("LocalLocationID");
                _LocalLocationID = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("LocalLocationID");
                OnLocalLocationIDChanged();
            }
        }
        private Nullable<global::System.Guid> _LocalLocationID;
        partial void OnLocalLocationIDChanging(Nullable<global::System.Guid> value);
        partial void OnLocalLocationIDChanged();

        #endregion
        #region Navigation Properties
        
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [XmlIgnoreAttribute()]
        [SoapIgnoreAttribute()]
        [DataMemberAttribute()]
        [EdmRelationshipNavigationPropertyAttribute("Peltezo.Naturdata.SqlDataAccess", "FK_DokumentStruktur_1", "AktivitetStruktur")]
        public AktivitetStruktur AktivitetStruktur
        {
            get
            {
                return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<AktivitetStruktur>("Peltezo.Naturdata.SqlDataAccess.FK_DokumentStruktur_1", "AktivitetStruktur").Value;
            }
            set
            {
                ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<AktivitetStruktur>("Peltezo.Naturdata.SqlDataAccess.FK_DokumentStruktur_1", "AktivitetStruktur").Value = value;
            }
        }
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [BrowsableAttribute(false)]
        [DataMemberAttribute()]
        public EntityReference<AktivitetStruktur> AktivitetStrukturReference
        {
            get
            {
                return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<AktivitetStruktur>("Peltezo.Naturdata.SqlDataAccess.FK_DokumentStruktur_1", "AktivitetStruktur");
            }
            set
            {
                if ((value != null))
                {
                    ((IEntityWithRelationships)this).RelationshipManager.InitializeRelatedReference<AktivitetStruktur>("Peltezo.Naturdata.SqlDataAccess.FK_DokumentStruktur_1", "AktivitetStruktur", value);
                }
            }
        }
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [XmlIgnoreAttribute()]
        [SoapIgnoreAttribute()]
        [DataMemberAttribute()]
        [EdmRelationshipNavigationPropertyAttribute("Peltezo.Naturdata.SqlDataAccess", "FK_DokumentStruktur_0", "LokalitetStruktur")]
        public LokalitetStruktur LokalitetStruktur
        {
            get
            {
                return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<LokalitetStruktur>("Peltezo.Naturdata.SqlDataAccess.FK_DokumentStruktur_0", "LokalitetStruktur").Value;
            }
            set
            {
                ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<LokalitetStruktur>("Peltezo.Naturdata.SqlDataAccess.FK_DokumentStruktur_0", "LokalitetStruktur").Value = value;
            }
        }
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [BrowsableAttribute(false)]
        [DataMemberAttribute()]
        public EntityReference<LokalitetStruktur> LokalitetStrukturReference
        {
            get
            {
                return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<LokalitetStruktur>("Peltezo.Naturdata.SqlDataAccess.FK_DokumentStruktur_0", "LokalitetStruktur");
            }
            set
            {
                if ((value != null))
                {
                    ((IEntityWithRelationships)this).RelationshipManager.InitializeRelatedReference<LokalitetStruktur>("Peltezo.Naturdata.SqlDataAccess.FK_DokumentStruktur_0", "LokalitetStruktur", value);
                }
            }
        }

        #endregion
    }

    #endregion
    
}
