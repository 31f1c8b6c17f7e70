/*
 * Maps one activity row to a change-tracked Entity Framework object and lets it travel through
 * data-contract serialization. Every scalar setter reports the change to the change tracker before
 * and after it stores the value, so a context that holds the object can mark the property
 * modified. Only the key ID skips a value it already holds. Related rows are never kept in fields.
 * Each navigation property asks the relationship manager for the collection or reference stored
 * under a fixed relationship name, so every access reads the same shared link state. The static
 * factory fills every non-nullable column and leaves the nullable ones null.
 */
namespace Peltezo.Naturdata.SqlDataAccess
{
    using System;
    using System.ComponentModel;
    using System.Data.Objects.DataClasses;
    using System.Runtime.Serialization;
    using System.Xml.Serialization;
    
    /// <summary>
    /// No Metadata Documentation available.
    /// </summary>
    [System.Runtime.Serialization.DataContractAttribute(IsReference=true)]
    [Serializable()]
    [EdmEntityTypeAttribute(NamespaceName="Peltezo.Naturdata.SqlDataAccess", Name="AktivitetStruktur")]
    public class AktivitetStruktur : EntityObject
    {
        #region Factory Method
    
        /// <summary>
        /// Create a new AktivitetStruktur object.
        /// </summary>
        /// <param name="aktivitetsID">Initial value of the AktivitetsID property.</param>
        /// <param name="aktivitetDefinitionID">Initial value of the AktivitetDefinitionID property.</param>
        /// <param name="definitionVersionID">Initial value of the DefinitionVersionID property.</param>
        /// <param name="fortroligIndikator">Initial value of the FortroligIndikator property.</param>
        /// <param name="myndighedsKode">Initial value of the MyndighedsKode property.</param>
        /// <param name="programKodeID">Initial value of the ProgramKodeID property.</param>
        /// <param name="programNavn">Initial value of the ProgramNavn property.</param>
        /// <param name="startDatoTid">Initial value of the StartDatoTid property.</param>
        /// <param name="statusKode">Initial value of the StatusKode property.</param>
        /// <param name="completionIndicator">Initial value of the CompletionIndicator property.</param>
        /// <param name="localLokalitetID">Initial value of the LocalLokalitetID property.</param>
        /// <param name="id">Initial value of the ID property.</param>
        /// <param name="lokalitetID">Initial value of the LokalitetID property.</param>
        /// <param name="localGUID">Initial value of the LocalGUID property.</param>
        public static AktivitetStruktur CreateAktivitetStruktur(int aktivitetsID, int aktivitetDefinitionID, int definitionVersionID, bool fortroligIndikator, int myndighedsKode, int programKodeID, string programNavn, global::System.DateTime startDatoTid, int statusKode, int lokalitetID, bool completionIndicator, global::System.Guid id, global::System.Guid localLokalitetID, global::System.Guid localGUID)
        {
            // Only the non-nullable columns are set here. BemaerkningTekst, JournalID,
            // ForaeldreAktivitetID, SlutDatoTid and the other nullable properties stay null until
            // they are assigned. The new object is detached, so the reports its setters raise
            // reach no context.
            AktivitetStruktur aktivitetStruktur = new AktivitetStruktur();
            aktivitetStruktur.AktivitetsID = aktivitetsID;
            aktivitetStruktur.AktivitetDefinitionID = aktivitetDefinitionID;
            aktivitetStruktur.DefinitionVersionID = definitionVersionID;
            aktivitetStruktur.FortroligIndikator = fortroligIndikator;
            aktivitetStruktur.MyndighedsKode = myndighedsKode;
            aktivitetStruktur.ProgramKodeID = programKodeID;
            // ProgramNavn's setter refuses null, so passing a null programNavn throws here, before
            // the object is returned, instead of when it is saved.
            aktivitetStruktur.ProgramNavn = programNavn;
            aktivitetStruktur.StartDatoTid = startDatoTid;
            aktivitetStruktur.StatusKode = statusKode;
            // Arguments bind by their position in the signature. There, lokalitetID sits between
            // statusKode and completionIndicator, and id comes before localLokalitetID and
            // localGUID. Three Guid parameters in a row mean that a swapped pair still compiles
            // and is stored as given.
            aktivitetStruktur.LokalitetID = lokalitetID;
            aktivitetStruktur.CompletionIndicator = completionIndicator;
            // ID is set while the object is still detached, which is the one time a key can change
            // freely. See the guard in the ID setter.
            aktivitetStruktur.ID = id;
            aktivitetStruktur.LocalLokalitetID = localLokalitetID;
            aktivitetStruktur.LocalGUID = localGUID;
            // The entity becomes tracked only after the caller adds it to a context or links it to
            // an entity that is already tracked.
            return aktivitetStruktur;
        }

        #endregion 

        #region Primitive Properties

        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public int AktivitetsID
        {
            get
            {
                return _AktivitetsID;
            }
            set
            {
                // Every scalar setter follows the same three steps. ReportPropertyChanging lets
                // the tracker record the value before the write, the field is stored, and
                // ReportPropertyChanged marks the property modified. If either report is dropped
                // or the steps are reordered, the tracker misses the change and a save does not
                // write it.
                this.ReportPropertyChanging("AktivitetsID");
                // For an int, SetValidValue returns the value unchanged and checks no range, so
                // zero, negative and any other int are stored.
                _AktivitetsID = StructuralObject.SetValidValue(value);
                this.ReportPropertyChanged("AktivitetsID");
            }
        }
        /// <summary>
        /// Backing field read directly by the getter. Writing it directly instead of through the
        /// property bypasses change tracking, and the new value is then not saved.
        /// </summary>
        private int _AktivitetsID;

        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public int AktivitetDefinitionID
        {
            get
            {
                return _AktivitetDefinitionID;
            }
            set
            {
                this.ReportPropertyChanging("AktivitetDefinitionID");
                // No comparison comes before the reports, so assigning the value the property
                // already holds is still reported as a change. This holds for every setter here
                // except ID.
                _AktivitetDefinitionID = StructuralObject.SetValidValue(value);
                this.ReportPropertyChanged("AktivitetDefinitionID");
            }
        }
        private int _AktivitetDefinitionID;

        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [DataMemberAttribute()]
        public string BemaerkningTekst
        {
            get
            {
                return _BemaerkningTekst;
            }
            set
            {
                this.ReportPropertyChanging("BemaerkningTekst");
                // The true argument lets null through, in line with IsNullable=true on the
                // attribute. No length or content is checked here.
                _BemaerkningTekst = StructuralObject.SetValidValue(value, true);
                this.ReportPropertyChanged("BemaerkningTekst");
            }
        }
        private string _BemaerkningTekst;

        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public int DefinitionVersionID
        {
            get
            {
                return _DefinitionVersionID;
            }
            set
            {
                this.ReportPropertyChanging("DefinitionVersionID");
                _DefinitionVersionID = StructuralObject.SetValidValue(value);
                this.ReportPropertyChanged("DefinitionVersionID");
            }
        }
        private int _DefinitionVersionID;

        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [DataMemberAttribute()]
        public Nullable<int> ForaeldreAktivitetID
        {
            get
            {
                return _ForaeldreAktivitetID;
            }
            set
            {
                this.ReportPropertyChanging("ForaeldreAktivitetID");
                // A Nullable<int> passes through as is, so assigning null clears the stored parent
                // id.
                _ForaeldreAktivitetID = StructuralObject.SetValidValue(value);
                this.ReportPropertyChanged("ForaeldreAktivitetID");
            }
        }
        private Nullable<int> _ForaeldreAktivitetID;

        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public bool FortroligIndikator
        {
            get
            {
                return _FortroligIndikator;
            }
            set
            {
                this.ReportPropertyChanging("FortroligIndikator");
                // A bool needs no validation. On an object built with new instead of the factory,
                // it stays false until it is assigned.
                _FortroligIndikator = StructuralObject.SetValidValue(value);
                this.ReportPropertyChanged("FortroligIndikator");
            }
        }
        private bool _FortroligIndikator;

        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [DataMemberAttribute()]
        public string JournalID
        {
            get
            {
                return _JournalID;
            }
            set
            {
                this.ReportPropertyChanging("JournalID");
                // Like the other nullable strings, null and empty are both accepted and stored as
                // given.
                _JournalID = StructuralObject.SetValidValue(value, true);
                this.ReportPropertyChanged("JournalID");
            }
        }
        private string _JournalID;

        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public int MyndighedsKode
        {
            get
            {
                return _MyndighedsKode;
            }
            set
            {
                this.ReportPropertyChanging("MyndighedsKode");
                // Any int is stored, and nothing here checks it against a list of known codes.
                _MyndighedsKode = StructuralObject.SetValidValue(value);
                this.ReportPropertyChanged("MyndighedsKode");
            }
        }
        private int _MyndighedsKode;

        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [DataMemberAttribute()]
        public string OprettetAfNavn
        {
            get
            {
                return _OprettetAfNavn;
            }
            set
            {
                this.ReportPropertyChanging("OprettetAfNavn");
                // Nothing sets this value automatically; it holds only what a caller assigns.
                _OprettetAfNavn = StructuralObject.SetValidValue(value, true);
                this.ReportPropertyChanged("OprettetAfNavn");
            }
        }
        private string _OprettetAfNavn;

        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [DataMemberAttribute()]
        public string ProgramAktivitetNavn
        {
            get
            {
                return _ProgramAktivitetNavn;
            }
            set
            {
                this.ReportPropertyChanging("ProgramAktivitetNavn");
                _ProgramAktivitetNavn = StructuralObject.SetValidValue(value, true);
                this.ReportPropertyChanged("ProgramAktivitetNavn");
            }
        }
        private string _ProgramAktivitetNavn;

        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public int ProgramKodeID
        {
            get
            {
                return _ProgramKodeID;
            }
            set
            {
                this.ReportPropertyChanging("ProgramKodeID");
                // Stored independently of ProgramNavn, and nothing in this class keeps the code
                // and the name consistent with each other.
                _ProgramKodeID = StructuralObject.SetValidValue(value);
                this.ReportPropertyChanged("ProgramKodeID");
            }
        }
        private int _ProgramKodeID;

        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public string ProgramNavn
        {
            get
            {
                return _ProgramNavn;
            }
            set
            {
                this.ReportPropertyChanging("ProgramNavn");
                // Unlike the other strings, false is passed here, so SetValidValue throws a
                // ConstraintException when the value is null. The factory also goes through this
                // setter, so a null name fails at creation. An empty string is accepted.
                _ProgramNavn = StructuralObject.SetValidValue(value, false);
                this.ReportPropertyChanged("ProgramNavn");
            }
        }
        /// <summary>
        /// Can be null only on an object built with new whose name was never assigned, because the
        /// setter itself never stores null.
        /// </summary>
        private string _ProgramNavn;

        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [DataMemberAttribute()]
        public Nullable<global::System.DateTime> SidstOpdateret
        {
            get
            {
                return _SidstOpdateret;
            }
            set
            {
                this.ReportPropertyChanging("SidstOpdateret");
                // The DateTime is stored with whatever Kind it carries. Nothing here converts time
                // zones or fills the value on save.
                _SidstOpdateret = StructuralObject.SetValidValue(value);
                this.ReportPropertyChanged("SidstOpdateret");
            }
        }
        private Nullable<global::System.DateTime> _SidstOpdateret;

        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [DataMemberAttribute()]
        public string SidstRettetAfNavn
        {
            get
            {
                return _SidstRettetAfNavn;
            }
            set
            {
                this.ReportPropertyChanging("SidstRettetAfNavn");
                // Assigned only by callers, and it is not updated together with SidstOpdateret or
                // UpdatedAt.
                _SidstRettetAfNavn = StructuralObject.SetValidValue(value, true);
                this.ReportPropertyChanged("SidstRettetAfNavn");
            }
        }
        private string _SidstRettetAfNavn;

        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [DataMemberAttribute()]
        public Nullable<global::System.DateTime> SlutDatoTid
        {
            get
            {
                return _SlutDatoTid;
            }
            set
            {
                this.ReportPropertyChanging("SlutDatoTid");
                // Nothing compares this value with StartDatoTid, so an end earlier than the start
                // is stored as given.
                _SlutDatoTid = StructuralObject.SetValidValue(value);
                this.ReportPropertyChanged("SlutDatoTid");
            }
        }
        private Nullable<global::System.DateTime> _SlutDatoTid;

        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public global::System.DateTime StartDatoTid
        {
            get
            {
                return _StartDatoTid;
            }
            set
            {
                this.ReportPropertyChanging("StartDatoTid");
                // Non-nullable. An object built with new and never assigned keeps
                // default(DateTime), which is DateTime.MinValue, and that value goes to the
                // database as is.
                _StartDatoTid = StructuralObject.SetValidValue(value);
                this.ReportPropertyChanged("StartDatoTid");
            }
        }
        private global::System.DateTime _StartDatoTid;

        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public int StatusKode
        {
            get
            {
                return _StatusKode;
            }
            set
            {
                this.ReportPropertyChanging("StatusKode");
                // Any int is stored, and no transition between status values is checked here.
                _StatusKode = StructuralObject.SetValidValue(value);
                this.ReportPropertyChanged("StatusKode");
            }
        }
        private int _StatusKode;

        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public int LokalitetID
        {
            get
            {
                return _LokalitetID;
            }
            set
            {
                this.ReportPropertyChanging("LokalitetID");
                // A plain int column. Neither this setter nor the LokalitetStruktur navigation
                // setter copies a value into the other, so a caller that changes one must decide
                // about the other.
                _LokalitetID = StructuralObject.SetValidValue(value);
                this.ReportPropertyChanged("LokalitetID");
            }
        }
        private int _LokalitetID;

        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public bool CompletionIndicator
        {
            get
            {
                return _CompletionIndicator;
            }
            set
            {
                this.ReportPropertyChanging("CompletionIndicator");
                // Unlike IsAlternative, this bool cannot be null, which is why the factory
                // requires a value for it.
                _CompletionIndicator = StructuralObject.SetValidValue(value);
                this.ReportPropertyChanged("CompletionIndicator");
            }
        }
        private bool _CompletionIndicator;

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
                // ID is the entity key (EntityKeyProperty=true), so only this setter compares
                // first, and assigning the same Guid raises no reports. If the entity is tracked
                // as unchanged or modified, a different Guid makes the change tracker refuse the
                // key change. Set ID before the entity is attached or added, as the factory does.
                if (_ID != value)
                {
                    this.ReportPropertyChanging("ID");
                    _ID = StructuralObject.SetValidValue(value);
                    this.ReportPropertyChanged("ID");
                }
            }
        }
        /// <summary>
        /// Together with the entity set, this value forms the EntityKey the context uses to find
        /// the row and match duplicates.
        /// </summary>
        private global::System.Guid _ID;

        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public global::System.Guid LocalLokalitetID
        {
            get
            {
                return _LocalLokalitetID;
            }
            set
            {
                // Not part of the key, so unlike ID it may change on a tracked entity. Each
                // assignment is reported without a comparison.
                this.ReportPropertyChanging("LocalLokalitetID");
                _LocalLokalitetID = StructuralObject.SetValidValue(value);
                this.ReportPropertyChanged("LocalLokalitetID");
            }
        }
        private global::System.Guid _LocalLokalitetID;

        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public global::System.Guid LocalGUID
        {
            get
            {
                return _LocalGUID;
            }
            set
            {
                this.ReportPropertyChanging("LocalGUID");
                // Stored as given, and this setter does not compare it with ID or
                // LocalLokalitetID.
                _LocalGUID = StructuralObject.SetValidValue(value);
                this.ReportPropertyChanged("LocalGUID");
            }
        }
        private global::System.Guid _LocalGUID;

        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [DataMemberAttribute()]
        public Nullable<global::System.DateTime> UpdatedAt
        {
            get
            {
                return _UpdatedAt;
            }
            set
            {
                this.ReportPropertyChanging("UpdatedAt");
                // UpdatedAt and SidstOpdateret are separate nullable columns. Setting one leaves
                // the other untouched, and neither is filled in here.
                _UpdatedAt = StructuralObject.SetValidValue(value);
                this.ReportPropertyChanged("UpdatedAt");
            }
        }
        private Nullable<global::System.DateTime> _UpdatedAt;

        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [DataMemberAttribute()]
        public Nullable<int> PurposeId
        {
            get
            {
                return _PurposeId;
            }
            set
            {
                this.ReportPropertyChanging("PurposeId");
                // Null is stored as null, and a number is not checked against any list here.
                _PurposeId = StructuralObject.SetValidValue(value);
                this.ReportPropertyChanged("PurposeId");
            }
        }
        private Nullable<int> _PurposeId;

        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [DataMemberAttribute()]
        public Nullable<int> SourceAktId
        {
            get
            {
                return _SourceAktId;
            }
            set
            {
                this.ReportPropertyChanging("SourceAktId");
                // A nullable int that is not tied to any navigation property in this class.
                _SourceAktId = StructuralObject.SetValidValue(value);
                this.ReportPropertyChanged("SourceAktId");
            }
        }
        private Nullable<int> _SourceAktId;

        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [DataMemberAttribute()]
        public Nullable<bool> IsAlternative
        {
            get
            {
                return _IsAlternative;
            }
            set
            {
                this.ReportPropertyChanging("IsAlternative");
                // A Nullable<bool> has three states. Null is kept apart from false, so code that
                // reads it must handle HasValue and not just the bool.
                _IsAlternative = StructuralObject.SetValidValue(value);
                this.ReportPropertyChanged("IsAlternative");
            }
        }
        private Nullable<bool> _IsAlternative;

        #endregion

        #region Navigation Properties
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [XmlIgnoreAttribute()]
        [SoapIgnoreAttribute()]
        [DataMemberAttribute()]
        [EdmRelationshipNavigationPropertyAttribute("Peltezo.Naturdata.SqlDataAccess", "FK_AktBSACSStruktur_AktivitetStruktur_0", "AktBSACSStruktur")]
        public EntityCollection<AktBSACSStruktur> AktBSACSStrukturs
        {
            // XmlIgnore and SoapIgnore make the XML and SOAP serializers skip this property.
            // DataMember keeps it in data-contract output, where IsReference=true on the class
            // sends back-links between entities as references so they do not loop.
            get
            {
                // Returns the collection that the relationship manager keeps for this end of the
                // relationship, creating an empty one on first use. The same instance comes back
                // on every call, so adding to it links the item. It holds only what has been
                // loaded or added so far. The full name here must equal the attribute's namespace
                // plus relationship name, or the lookup fails at run time.
                return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedCollection<AktBSACSStruktur>("Peltezo.Naturdata.SqlDataAccess.FK_AktBSACSStruktur_AktivitetStruktur_0", "AktBSACSStruktur");
            }
            set
            {
                // Data-contract deserialization uses this setter to assign the collection it has
                // read. InitializeRelatedCollection binds that collection to this entity's
                // relationship manager. A null value is ignored, so the current collection stays
                // in place.
                if ((value != null))
                {
                    ((IEntityWithRelationships)this).RelationshipManager.InitializeRelatedCollection<AktBSACSStruktur>("Peltezo.Naturdata.SqlDataAccess.FK_AktBSACSStruktur_AktivitetStruktur_0", "AktBSACSStruktur", value);
                }
            }
        }
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [XmlIgnoreAttribute()]
        [SoapIgnoreAttribute()]
        [DataMemberAttribute()]
        [EdmRelationshipNavigationPropertyAttribute("Peltezo.Naturdata.SqlDataAccess", "FK_AktivitetStruktur_0", "LokalitetStruktur")]
        public LokalitetStruktur LokalitetStruktur
        {
            get
            {
                // Null when no site is linked, and also when the link exists but has not been
                // loaded. Use LokalitetStrukturReference to load it or to read its key.
                return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<LokalitetStruktur>("Peltezo.Naturdata.SqlDataAccess.FK_AktivitetStruktur_0", "LokalitetStruktur").Value;
            }
            // Sets the single related entity on the same relationship end that
            // LokalitetStrukturReference exposes. Assigning null removes the link.
            set
            {
                ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<LokalitetStruktur>("Peltezo.Naturdata.SqlDataAccess.FK_AktivitetStruktur_0", "LokalitetStruktur").Value = value;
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
                // Returns the EntityReference behind LokalitetStruktur. It is needed to call Load,
                // to check IsLoaded, or to read the EntityKey of a site that is not loaded.
                // Browsable(false) only hides it from designer property grids.
                return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<LokalitetStruktur>("Peltezo.Naturdata.SqlDataAccess.FK_AktivitetStruktur_0", "LokalitetStruktur");
            }
            set
            {
                // Null is ignored. Otherwise the deserialized reference, together with the key it
                // carries, is bound to this entity's relationship manager for the same
                // relationship as LokalitetStruktur.
                if ((value != null))
                {
                    ((IEntityWithRelationships)this).RelationshipManager.InitializeRelatedReference<LokalitetStruktur>("Peltezo.Naturdata.SqlDataAccess.FK_AktivitetStruktur_0", "LokalitetStruktur", value);
                }
            }
        }
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [XmlIgnoreAttribute()]
        [SoapIgnoreAttribute()]
        [DataMemberAttribute()]
        [EdmRelationshipNavigationPropertyAttribute("Peltezo.Naturdata.SqlDataAccess", "FK_DelAktivitetStruktur_0", "DelAktivitetStruktur")]
        public EntityCollection<DelAktivitetStruktur> DelAktivitetStrukturs
        {
            get
            {
                // Same lookup as AktBSACSStrukturs but under FK_DelAktivitetStruktur_0. Adding or
                // removing an item changes only that relationship.
                return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedCollection<DelAktivitetStruktur>("Peltezo.Naturdata.SqlDataAccess.FK_DelAktivitetStruktur_0", "DelAktivitetStruktur");
            }
            set
            {
                if ((value != null))
                {
                    ((IEntityWithRelationships)this).RelationshipManager.InitializeRelatedCollection<DelAktivitetStruktur>("Peltezo.Naturdata.SqlDataAccess.FK_DelAktivitetStruktur_0", "DelAktivitetStruktur", value);
                }
            }
        }
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [XmlIgnoreAttribute()]
        [SoapIgnoreAttribute()]
        [DataMemberAttribute()]
        [EdmRelationshipNavigationPropertyAttribute("Peltezo.Naturdata.SqlDataAccess", "FK_DokumentStruktur_1", "DokumentStruktur")]
        public EntityCollection<DokumentStruktur> DokumentStrukturs
        {
            get
            {
                // The relationship name ends in _1, and it must match the model exactly, even
                // though no _0 variant appears in this class.
                return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedCollection<DokumentStruktur>("Peltezo.Naturdata.SqlDataAccess.FK_DokumentStruktur_1", "DokumentStruktur");
            }
            set
            {
                if ((value != null))
                {
                    ((IEntityWithRelationships)this).RelationshipManager.InitializeRelatedCollection<DokumentStruktur>("Peltezo.Naturdata.SqlDataAccess.FK_DokumentStruktur_1", "DokumentStruktur", value);
                }
            }
        }
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [XmlIgnoreAttribute()]
        [SoapIgnoreAttribute()]
        [DataMemberAttribute()]
        [EdmRelationshipNavigationPropertyAttribute("Peltezo.Naturdata.SqlDataAccess", "FK_ForaeldreAktivitetStruktur_0", "ForaeldreAktivitetStruktur")]
        public EntityCollection<ForaeldreAktivitetStruktur> ForaeldreAktivitetStrukturs
        {
            get
            {
                // This collection is separate from the scalar ForaeldreAktivitetID, and reading
                // one tells nothing about the other here.
                return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedCollection<ForaeldreAktivitetStruktur>("Peltezo.Naturdata.SqlDataAccess.FK_ForaeldreAktivitetStruktur_0", "ForaeldreAktivitetStruktur");
            }
            set
            {
                if ((value != null))
                {
                    ((IEntityWithRelationships)this).RelationshipManager.InitializeRelatedCollection<ForaeldreAktivitetStruktur>("Peltezo.Naturdata.SqlDataAccess.FK_ForaeldreAktivitetStruktur_0", "ForaeldreAktivitetStruktur", value);
                }
            }
        }
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [XmlIgnoreAttribute()]
        [SoapIgnoreAttribute()]
        [DataMemberAttribute()]
        [EdmRelationshipNavigationPropertyAttribute("Peltezo.Naturdata.SqlDataAccess", "FK_InventoerStruktur_0", "InventoerStruktur")]
        public EntityCollection<InventoerStruktur> InventoerStrukturs
        {
            get
            {
                // Like the other collections, it is created empty on first access and filled only
                // by loading or by adding items.
                return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedCollection<InventoerStruktur>("Peltezo.Naturdata.SqlDataAccess.FK_InventoerStruktur_0", "InventoerStruktur");
            }
            set
            {
                if ((value != null))
                {
                    ((IEntityWithRelationships)this).RelationshipManager.InitializeRelatedCollection<InventoerStruktur>("Peltezo.Naturdata.SqlDataAccess.FK_InventoerStruktur_0", "InventoerStruktur", value);
                }
            }
        }
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [XmlIgnoreAttribute()]
        [SoapIgnoreAttribute()]
        [DataMemberAttribute()]
        [EdmRelationshipNavigationPropertyAttribute("Peltezo.Naturdata.SqlDataAccess", "FK_UnderAktivitetStruktur_0", "UnderAktivitetStruktur")]
        public EntityCollection<UnderAktivitetStruktur> UnderAktivitetStrukturs
        {
            get
            {
                // FK_UnderAktivitetStruktur_0 and FK_UnderAktivitetStruktur_1 both link
                // UnderAktivitetStruktur rows to this activity. They are two separate collections,
                // so an item added to this one does not appear in UnderAktivitetStrukturs1.
                return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedCollection<UnderAktivitetStruktur>("Peltezo.Naturdata.SqlDataAccess.FK_UnderAktivitetStruktur_0", "UnderAktivitetStruktur");
            }
            set
            {
                if ((value != null))
                {
                    ((IEntityWithRelationships)this).RelationshipManager.InitializeRelatedCollection<UnderAktivitetStruktur>("Peltezo.Naturdata.SqlDataAccess.FK_UnderAktivitetStruktur_0", "UnderAktivitetStruktur", value);
                }
            }
        }
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [XmlIgnoreAttribute()]
        [SoapIgnoreAttribute()]
        [DataMemberAttribute()]
        [EdmRelationshipNavigationPropertyAttribute("Peltezo.Naturdata.SqlDataAccess", "FK_UnderAktivitetStruktur_1", "UnderAktivitetStruktur")]
        public EntityCollection<UnderAktivitetStruktur> UnderAktivitetStrukturs1
        {
            get
            {
                // Which of the two relationships an item is added through decides the association
                // it is saved under. Moving an item between them means removing it from one and
                // adding it to the other.
                return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedCollection<UnderAktivitetStruktur>("Peltezo.Naturdata.SqlDataAccess.FK_UnderAktivitetStruktur_1", "UnderAktivitetStruktur");
            }
            set
            {
                // As with the other collection setters, null is skipped, so a deserialized null
                // leaves the existing collection in place.
                if ((value != null))
                {
                    ((IEntityWithRelationships)this).RelationshipManager.InitializeRelatedCollection<UnderAktivitetStruktur>("Peltezo.Naturdata.SqlDataAccess.FK_UnderAktivitetStruktur_1", "UnderAktivitetStruktur", value);
                }
            }
        }

        #endregion
    }
}
