using System;

namespace Peltezo.Naturdata.SqlDataAccess
{
    #region Entities

    /// <summary>
    /// No Metadata Documentation available.
    /// </summary>
    [global::System.Data.Objects.DataClasses.EdmEntityTypeAttribute(NamespaceName="Peltezo.Naturdata.SqlDataAccess", Name="LokalitetMainAreaStruktur")]
    [global::System.Runtime.Serialization.DataContractAttribute(IsReference=true)]
    [global::System.Serializable()]
    public partial class LokalitetMainAreaStruktur : global::System.Data.Objects.DataClasses.EntityObject
    {
        #region Factory Method
    
        /// <summary>
        /// Create a new LokalitetMainAreaStruktur object.
        /// </summary>
        /// <param name="id">Initial value of the ID property.</param>
        /// <param name="localLokalitetID">Initial value of the LocalLokalitetID property.</param>
        /// <param name="lokalitetID">Initial value of the LokalitetID property.</param>
        /// <param name="mainAreaID">Initial value of the MainAreaID property.</param>
        /// <param name="percentageOverlap">Initial value of the PercentageOverlap property.</param>
        /// <param name="type">Initial value of the Type property.</param>
        public static LokalitetMainAreaStruktur CreateLokalitetMainAreaStruktur(global::System.Guid id, global::System.Guid localLokalitetID, global::System.Int32 lokalitetID, global::System.Int32 mainAreaID, global::System.Double percentageOverlap, global::System.Int32 type)
        {
            LokalitetMainAreaStruktur lokalitetMainAreaStruktur = new LokalitetMainAreaStruktur();
            lokalitetMainAreaStruktur.ID = id;
            lokalitetMainAreaStruktur.LocalLokalitetID = localLokalitetID;
            lokalitetMainAreaStruktur.LokalitetID = lokalitetID;
            lokalitetMainAreaStruktur.MainAreaID = mainAreaID;
            lokalitetMainAreaStruktur.PercentageOverlap = percentageOverlap;
            lokalitetMainAreaStruktur.Type = type;
            return lokalitetMainAreaStruktur;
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
        public global::System.Guid LocalLokalitetID
        {
            get
            {
                return _LocalLokalitetID;
            }
            set
            {
                OnLocalLokalitetIDChanging(value);
                ReportPropertyChanging("LocalLokalitetID");
                _LocalLokalitetID = global::System.Data.Objects.DataClasses.StructuralObject.SetValidValue(value);
                ReportPropertyChanged("LocalLokalitetID");
                OnLocalLokalitetIDChanged();
            }
        }
        private global::System.Guid _LocalLokalitetID;
        partial void OnLocalLokalitetIDChanging(global::System.Guid value);
        partial void OnLocalLokalitetIDChanged();
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [global::System.Data.Objects.DataClasses.EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public global::System.Int32 LokalitetID
        {
            get
            {
                return _LokalitetID;
            }
            set
            {
                OnLokalitetIDChanging(value);
                ReportPropertyChanging("LokalitetID");
                _LokalitetID = global::System.Data.Objects.DataClasses.StructuralObject.SetValidValue(value);
                ReportPropertyChanged("LokalitetID");
                OnLokalitetIDChanged();
            }
        }
        private global::System.Int32 _LokalitetID;
        partial void OnLokalitetIDChanging(global::System.Int32 value);
        partial void OnLokalitetIDChanged();
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [global::System.Data.Objects.DataClasses.EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public global::System.Int32 MainAreaID
        {
            get
            {
                return _MainAreaID;
            }
            set
            {
                OnMainAreaIDChanging(value);
                ReportPropertyChanging("MainAreaID");
                _MainAreaID = global::System.Data.Objects.DataClasses.StructuralObject.SetValidValue(value);
                ReportPropertyChanged("MainAreaID");
                OnMainAreaIDChanged();
            }
        }
        private global::System.Int32 _MainAreaID;
        partial void OnMainAreaIDChanging(global::System.Int32 value);
        partial void OnMainAreaIDChanged();
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [global::System.Data.Objects.DataClasses.EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public string Name
        {
            get
            {
                return _Name;
            }
            set
            {
                OnNameChanging(value);
                ReportPropertyChanging("Name");
                _Name = global::System.Data.Objects.DataClasses.StructuralObject.SetValidValue(value, true);
                ReportPropertyChanged("Name");
                OnNameChanged();
            }
        }
        private string _Name;
        partial void OnNameChanging(string value);
        partial void OnNameChanged();
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [global::System.Data.Objects.DataClasses.EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public global::System.Double PercentageOverlap
        {
            get
            {
                return _PercentageOverlap;
            }
            set
            {
                OnPercentageOverlapChanging(value);
                ReportPropertyChanging("PercentageOverlap");
                _PercentageOverlap = global::System.Data.Objects.DataClasses.StructuralObject.SetValidValue(value);
                ReportPropertyChanged("PercentageOverlap");
                OnPercentageOverlapChanged();
            }
        }
        private global::System.Double _PercentageOverlap;
        partial void OnPercentageOverlapChanging(global::System.Double value);
        partial void OnPercentageOverlapChanged();
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [global::System.Data.Objects.DataClasses.EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public global::System.Int32 Type
        {
            get
            {
                return _Type;
            }
            set
            {
                OnTypeChanging(value);
                ReportPropertyChanging("Type");
                _Type = global::System.Data.Objects.DataClasses.StructuralObject.SetValidValue(value);
                ReportPropertyChanged("Type");
                OnTypeChanged();
            }
        }
        private global::System.Int32 _Type;
        partial void OnTypeChanging(global::System.Int32 value);
        partial void OnTypeChanged();
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [global::System.Data.Objects.DataClasses.EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public Nullable<global::System.Int32> UsageType
        {
            get
            {
                return _UsageType;
            }
            set
            {
                OnUsageTypeChanging(value);
                ReportPropertyChanging("UsageType");
                _UsageType = global::System.Data.Objects.DataClasses.StructuralObject.SetValidValue(value);
                ReportPropertyChanged("UsageType");
                OnUsageTypeChanged();
            }
        }
        private Nullable<global::System.Int32> _UsageType;
        partial void OnUsageTypeChanging(Nullable<global::System.Int32> value);
        partial void OnUsageTypeChanged();

        #endregion

    
        #region Navigation Properties
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [global::System.Xml.Serialization.XmlIgnoreAttribute()]
        [global::System.Xml.Serialization.SoapIgnoreAttribute()]
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        [global::System.Data.Objects.DataClasses.EdmRelationshipNavigationPropertyAttribute("Peltezo.Naturdata.SqlDataAccess", "FK_LokalitetMainAreaStruktur_0", "LokalitetStruktur")]
        public LokalitetStruktur LokalitetStruktur
        {
            get
            {
                return ((global::System.Data.Objects.DataClasses.IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<LokalitetStruktur>("Peltezo.Naturdata.SqlDataAccess.FK_LokalitetMainAreaStruktur_0", "LokalitetStruktur").Value;
            }
            set
            {
                ((global::System.Data.Objects.DataClasses.IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<LokalitetStruktur>("Peltezo.Naturdata.SqlDataAccess.FK_LokalitetMainAreaStruktur_0", "LokalitetStruktur").Value = value;
            }
        }
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [global::System.ComponentModel.BrowsableAttribute(false)]
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public global::System.Data.Objects.DataClasses.EntityReference<LokalitetStruktur> LokalitetStrukturReference
        {
            get
            {
                return ((global::System.Data.Objects.DataClasses.IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<LokalitetStruktur>("Peltezo.Naturdata.SqlDataAccess.FK_LokalitetMainAreaStruktur_0", "LokalitetStruktur");
            }
            set
            {
                if ((value != null))
                {
                    ((global::System.Data.Objects.DataClasses.IEntityWithRelationships)this).RelationshipManager.InitializeRelatedReference<LokalitetStruktur>("Peltezo.Naturdata.SqlDataAccess.FK_LokalitetMainAreaStruktur_0", "LokalitetStruktur", value);
                }
            }
        }

        #endregion

    }

    #endregion

}
