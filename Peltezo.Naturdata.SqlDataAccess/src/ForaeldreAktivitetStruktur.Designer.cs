using System;

namespace Peltezo.Naturdata.SqlDataAccess
{
    #region Entities

    /// <summary>
    /// No Metadata Documentation available.
    /// </summary>
    [global::System.Data.Objects.DataClasses.EdmEntityTypeAttribute(NamespaceName="Peltezo.Naturdata.SqlDataAccess", Name="ForaeldreAktivitetStruktur")]
    [global::System.Runtime.Serialization.DataContractAttribute(IsReference=true)]
    [global::System.Serializable()]
    public partial class ForaeldreAktivitetStruktur : global::System.Data.Objects.DataClasses.EntityObject
    {
        #region Factory Method
    
        /// <summary>
        /// Create a new ForaeldreAktivitetStruktur object.
        /// </summary>
        /// <param name="id">Initial value of the ID property.</param>
        /// <param name="localActivityId">Initial value of the LocalActivityId property.</param>
        public static ForaeldreAktivitetStruktur CreateForaeldreAktivitetStruktur(global::System.Guid id, global::System.Guid localActivityId)
        {
            ForaeldreAktivitetStruktur foraeldreAktivitetStruktur = new ForaeldreAktivitetStruktur();
            foraeldreAktivitetStruktur.ID = id;
            foraeldreAktivitetStruktur.LocalActivityId = localActivityId;
            return foraeldreAktivitetStruktur;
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
        [global::System.Data.Objects.DataClasses.EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public Nullable<global::System.Int32> ActivityId
        {
            get
            {
                return _ActivityId;
            }
            set
            {
                OnActivityIdChanging(value);
                ReportPropertyChanging("ActivityId");
                _ActivityId = global::System.Data.Objects.DataClasses.StructuralObject.SetValidValue(value);
                ReportPropertyChanged("ActivityId");
                OnActivityIdChanged();
            }
        }
        private Nullable<global::System.Int32> _ActivityId;
        partial void OnActivityIdChanging(Nullable<global::System.Int32> value);
        partial void OnActivityIdChanged();
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [global::System.Data.Objects.DataClasses.EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public Nullable<global::System.Int32> ProgramId
        {
            get
            {
                return _ProgramId;
            }
            set
            {
                OnProgramIdChanging(value);
                ReportPropertyChanging("ProgramId");
                _ProgramId = global::System.Data.Objects.DataClasses.StructuralObject.SetValidValue(value);
                ReportPropertyChanged("ProgramId");
                OnProgramIdChanged();
            }
        }
        private Nullable<global::System.Int32> _ProgramId;
        partial void OnProgramIdChanging(Nullable<global::System.Int32> value);
        partial void OnProgramIdChanged();
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [global::System.Data.Objects.DataClasses.EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public string ProgramName
        {
            get
            {
                return _ProgramName;
            }
            set
            {
                OnProgramNameChanging(value);
                ReportPropertyChanging("ProgramName");
                _ProgramName = global::System.Data.Objects.DataClasses.StructuralObject.SetValidValue(value, true);
                ReportPropertyChanged("ProgramName");
                OnProgramNameChanged();
            }
        }
        private string _ProgramName;
        partial void OnProgramNameChanging(string value);
        partial void OnProgramNameChanged();
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [global::System.Data.Objects.DataClasses.EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public Nullable<global::System.Guid> LocalLocationId
        {
            get
            {
                return _LocalLocationId;
            }
            set
            {
                OnLocalLocationIdChanging(value);
                ReportPropertyChanging("LocalLocationId");
                _LocalLocationId = global::System.Data.Objects.DataClasses.StructuralObject.SetValidValue(value);
                ReportPropertyChanged("LocalLocationId");
                OnLocalLocationIdChanged();
            }
        }
        private Nullable<global::System.Guid> _LocalLocationId;
        partial void OnLocalLocationIdChanging(Nullable<global::System.Guid> value);
        partial void OnLocalLocationIdChanged();
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [global::System.Data.Objects.DataClasses.EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public global::System.Guid LocalActivityId
        {
            get
            {
                return _LocalActivityId;
            }
            set
            {
                OnLocalActivityIdChanging(value);
                ReportPropertyChanging("LocalActivityId");
                _LocalActivityId = global::System.Data.Objects.DataClasses.StructuralObject.SetValidValue(value);
                ReportPropertyChanged("LocalActivityId");
                OnLocalActivityIdChanged();
            }
        }
        private global::System.Guid _LocalActivityId;
        partial void OnLocalActivityIdChanging(global::System.Guid value);
        partial void OnLocalActivityIdChanged();

        #endregion

    
        #region Navigation Properties
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [global::System.Xml.Serialization.XmlIgnoreAttribute()]
        [global::System.Xml.Serialization.SoapIgnoreAttribute()]
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        [global::System.Data.Objects.DataClasses.EdmRelationshipNavigationPropertyAttribute("Peltezo.Naturdata.SqlDataAccess", "FK_ForaeldreAktivitetStruktur_0", "AktivitetStruktur")]
        public AktivitetStruktur AktivitetStruktur
        {
            get
            {
                return ((global::System.Data.Objects.DataClasses.IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<AktivitetStruktur>("Peltezo.Naturdata.SqlDataAccess.FK_ForaeldreAktivitetStruktur_0", "AktivitetStruktur").Value;
            }
            set
            {
                ((global::System.Data.Objects.DataClasses.IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<AktivitetStruktur>("Peltezo.Naturdata.SqlDataAccess.FK_ForaeldreAktivitetStruktur_0", "AktivitetStruktur").Value = value;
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
                return ((global::System.Data.Objects.DataClasses.IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<AktivitetStruktur>("Peltezo.Naturdata.SqlDataAccess.FK_ForaeldreAktivitetStruktur_0", "AktivitetStruktur");
            }
            set
            {
                if ((value != null))
                {
                    ((global::System.Data.Objects.DataClasses.IEntityWithRelationships)this).RelationshipManager.InitializeRelatedReference<AktivitetStruktur>("Peltezo.Naturdata.SqlDataAccess.FK_ForaeldreAktivitetStruktur_0", "AktivitetStruktur", value);
                }
            }
        }
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [global::System.Xml.Serialization.XmlIgnoreAttribute()]
        [global::System.Xml.Serialization.SoapIgnoreAttribute()]
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        [global::System.Data.Objects.DataClasses.EdmRelationshipNavigationPropertyAttribute("Peltezo.Naturdata.SqlDataAccess", "FK_ForaeldreAktivitetStruktur_1", "LokalitetStruktur")]
        public LokalitetStruktur LokalitetStruktur
        {
            get
            {
                return ((global::System.Data.Objects.DataClasses.IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<LokalitetStruktur>("Peltezo.Naturdata.SqlDataAccess.FK_ForaeldreAktivitetStruktur_1", "LokalitetStruktur").Value;
            }
            set
            {
                ((global::System.Data.Objects.DataClasses.IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<LokalitetStruktur>("Peltezo.Naturdata.SqlDataAccess.FK_ForaeldreAktivitetStruktur_1", "LokalitetStruktur").Value = value;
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
                return ((global::System.Data.Objects.DataClasses.IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<LokalitetStruktur>("Peltezo.Naturdata.SqlDataAccess.FK_ForaeldreAktivitetStruktur_1", "LokalitetStruktur");
            }
            set
            {
                if ((value != null))
                {
                    ((global::System.Data.Objects.DataClasses.IEntityWithRelationships)this).RelationshipManager.InitializeRelatedReference<LokalitetStruktur>("Peltezo.Naturdata.SqlDataAccess.FK_ForaeldreAktivitetStruktur_1", "LokalitetStruktur", value);
                }
            }
        }

        #endregion

    }

    #endregion

}
