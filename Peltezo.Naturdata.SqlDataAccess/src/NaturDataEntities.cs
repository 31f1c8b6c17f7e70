/*
 * The Entity Framework context over the local SQLite activity database, with the model attributes
 * the entity classes rely on: the schema marker and the 19 relationships their navigation
 * properties name. The conceptual, storage and mapping models are the embedded resources
 * NaturData.csdl, NaturData.ssdl and NaturData.msl.
 */
using System.Data.Metadata.Edm;
using System.Data.Objects;
using System.Data.Objects.DataClasses;
using Peltezo.Naturdata.SqlDataAccess;

[assembly: EdmSchemaAttribute()]
[assembly: EdmRelationshipAttribute("Peltezo.Naturdata.SqlDataAccess", "FK_AktivitetStruktur_0", "LokalitetStruktur", RelationshipMultiplicity.One, typeof(LokalitetStruktur), "AktivitetStruktur", RelationshipMultiplicity.Many, typeof(AktivitetStruktur), true)]
[assembly: EdmRelationshipAttribute("Peltezo.Naturdata.SqlDataAccess", "FK_DelAktivitetStruktur_0", "AktivitetStruktur", RelationshipMultiplicity.One, typeof(AktivitetStruktur), "DelAktivitetStruktur", RelationshipMultiplicity.Many, typeof(DelAktivitetStruktur), true)]
[assembly: EdmRelationshipAttribute("Peltezo.Naturdata.SqlDataAccess", "FK_DelAktivitetStruktur_1", "LokalitetStruktur", RelationshipMultiplicity.ZeroOrOne, typeof(LokalitetStruktur), "DelAktivitetStruktur", RelationshipMultiplicity.Many, typeof(DelAktivitetStruktur), true)]
[assembly: EdmRelationshipAttribute("Peltezo.Naturdata.SqlDataAccess", "FK_DokumentStruktur_1", "AktivitetStruktur", RelationshipMultiplicity.One, typeof(AktivitetStruktur), "DokumentStruktur", RelationshipMultiplicity.Many, typeof(DokumentStruktur), true)]
[assembly: EdmRelationshipAttribute("Peltezo.Naturdata.SqlDataAccess", "FK_DokumentStruktur_0", "LokalitetStruktur", RelationshipMultiplicity.ZeroOrOne, typeof(LokalitetStruktur), "DokumentStruktur", RelationshipMultiplicity.Many, typeof(DokumentStruktur), true)]
[assembly: EdmRelationshipAttribute("Peltezo.Naturdata.SqlDataAccess", "FK_ForaeldreAktivitetStruktur_0", "AktivitetStruktur", RelationshipMultiplicity.One, typeof(AktivitetStruktur), "ForaeldreAktivitetStruktur", RelationshipMultiplicity.Many, typeof(ForaeldreAktivitetStruktur), true)]
[assembly: EdmRelationshipAttribute("Peltezo.Naturdata.SqlDataAccess", "FK_ForaeldreAktivitetStruktur_1", "LokalitetStruktur", RelationshipMultiplicity.ZeroOrOne, typeof(LokalitetStruktur), "ForaeldreAktivitetStruktur", RelationshipMultiplicity.Many, typeof(ForaeldreAktivitetStruktur), true)]
[assembly: EdmRelationshipAttribute("Peltezo.Naturdata.SqlDataAccess", "FK_InventoerStruktur_0", "AktivitetStruktur", RelationshipMultiplicity.One, typeof(AktivitetStruktur), "InventoerStruktur", RelationshipMultiplicity.Many, typeof(InventoerStruktur), true)]
[assembly: EdmRelationshipAttribute("Peltezo.Naturdata.SqlDataAccess", "FK_UnderAktivitetStruktur_0", "AktivitetStruktur", RelationshipMultiplicity.One, typeof(AktivitetStruktur), "UnderAktivitetStruktur", RelationshipMultiplicity.Many, typeof(UnderAktivitetStruktur), true)]
[assembly: EdmRelationshipAttribute("Peltezo.Naturdata.SqlDataAccess", "FK_UnderAktivitetStruktur_1", "AktivitetStruktur", RelationshipMultiplicity.ZeroOrOne, typeof(AktivitetStruktur), "UnderAktivitetStruktur", RelationshipMultiplicity.Many, typeof(UnderAktivitetStruktur), true)]
[assembly: EdmRelationshipAttribute("Peltezo.Naturdata.SqlDataAccess", "FK_AktBSACSStruktur_AktivitetStruktur_0", "AktivitetStruktur", RelationshipMultiplicity.One, typeof(AktivitetStruktur), "AktBSACSStruktur", RelationshipMultiplicity.Many, typeof(AktBSACSStruktur), true)]
[assembly: EdmRelationshipAttribute("Peltezo.Naturdata.SqlDataAccess", "FK_LokalitetMainAreaStruktur_0", "LokalitetStruktur", RelationshipMultiplicity.One, typeof(LokalitetStruktur), "LokalitetMainAreaStruktur", RelationshipMultiplicity.Many, typeof(LokalitetMainAreaStruktur), true)]
[assembly: EdmRelationshipAttribute("Peltezo.Naturdata.SqlDataAccess", "FK_KodeRegStruktur_0", "DelAktivitetStruktur", RelationshipMultiplicity.One, typeof(DelAktivitetStruktur), "KodeRegStruktur", RelationshipMultiplicity.Many, typeof(KodeRegStruktur), true)]
[assembly: EdmRelationshipAttribute("Peltezo.Naturdata.SqlDataAccess", "FK_NumRegStruktur_0", "DelAktivitetStruktur", RelationshipMultiplicity.One, typeof(DelAktivitetStruktur), "NumRegStruktur", RelationshipMultiplicity.Many, typeof(NumRegStruktur), true)]
[assembly: EdmRelationshipAttribute("Peltezo.Naturdata.SqlDataAccess", "FK_TekstRegStruktur_0", "DelAktivitetStruktur", RelationshipMultiplicity.One, typeof(DelAktivitetStruktur), "TekstRegStruktur", RelationshipMultiplicity.Many, typeof(TekstRegStruktur), true)]
[assembly: EdmRelationshipAttribute("Peltezo.Naturdata.SqlDataAccess", "FK_NatTypRegStruktur_0", "DelAktivitetStruktur", RelationshipMultiplicity.One, typeof(DelAktivitetStruktur), "NatTypRegStruktur", RelationshipMultiplicity.Many, typeof(NatTypRegStruktur), true)]
[assembly: EdmRelationshipAttribute("Peltezo.Naturdata.SqlDataAccess", "FK_ArtRegStruktur_0", "DelAktivitetStruktur", RelationshipMultiplicity.One, typeof(DelAktivitetStruktur), "ArtRegStruktur", RelationshipMultiplicity.Many, typeof(ArtRegStruktur), true)]
[assembly: EdmRelationshipAttribute("Peltezo.Naturdata.SqlDataAccess", "FK_ArtReg16PointsStruktur_0", "DelAktivitetStruktur", RelationshipMultiplicity.One, typeof(DelAktivitetStruktur), "ArtReg16PointsStruktur", RelationshipMultiplicity.Many, typeof(ArtReg16PointsStruktur), true)]
[assembly: EdmRelationshipAttribute("Peltezo.Naturdata.SqlDataAccess", "FK_DelAktBSACSStruktur_DelAktivitetStruktur_0", "DelAktivitetStruktur", RelationshipMultiplicity.One, typeof(DelAktivitetStruktur), "DelAktBSACSStruktur", RelationshipMultiplicity.Many, typeof(DelAktBSACSStruktur), true)]

namespace Peltezo.Naturdata.SqlDataAccess
{
    public partial class NaturDataEntities : ObjectContext
    {
        /// <summary>
        /// Passes the connection string and the default container name "NaturDataEntities" to
        /// ObjectContext. The entity-set names used by the properties below are resolved in that
        /// container.
        /// </summary>
        public NaturDataEntities(string connectionString) : base(connectionString, "NaturDataEntities")
        {
        }

        /// <summary>
        /// Each getter calls CreateObjectSet with its entity-set name, which must match the
        /// container. Sets from separate calls share this context's change tracking. By
        /// FK_AktivitetStruktur_0, each activity belongs to exactly one LokalitetStruktur.
        /// </summary>
        public ObjectSet<AktivitetStruktur> AktivitetStrukturs { get { return CreateObjectSet<AktivitetStruktur>("AktivitetStrukturs"); } }
        /// <summary>
        /// Each row belongs to exactly one activity (FK_DelAktivitetStruktur_0) and to at most one
        /// location (FK_DelAktivitetStruktur_1). It is the parent of the registration sets below.
        /// </summary>
        public ObjectSet<DelAktivitetStruktur> DelAktivitetStrukturs { get { return CreateObjectSet<DelAktivitetStruktur>("DelAktivitetStrukturs"); } }
        /// <summary>
        /// Each row belongs to exactly one activity (FK_DokumentStruktur_1) and to at most one
        /// location (FK_DokumentStruktur_0).
        /// </summary>
        public ObjectSet<DokumentStruktur> DokumentStrukturs { get { return CreateObjectSet<DokumentStruktur>("DokumentStrukturs"); } }
        /// <summary>
        /// LocationRepository and LocationReadModelFacade query this set by local ID or by server
        /// LokalitetID.
        /// </summary>
        public ObjectSet<LokalitetStruktur> LokalitetStrukturs { get { return CreateObjectSet<LokalitetStruktur>("LokalitetStrukturs"); } }
        /// <summary>
        /// Each row belongs to exactly one location (FK_LokalitetMainAreaStruktur_0).
        /// LocationRepository rewrites these rows on every Save.
        /// </summary>
        public ObjectSet<LokalitetMainAreaStruktur> LokalitetMainAreaStrukturs { get { return CreateObjectSet<LokalitetMainAreaStruktur>("LokalitetMainAreaStrukturs"); } }
        /// <summary>
        /// Each row belongs to exactly one activity and to at most one location
        /// (FK_ForaeldreAktivitetStruktur_0 and _1).
        /// </summary>
        public ObjectSet<ForaeldreAktivitetStruktur> ForaeldreAktivitetStrukturs { get { return CreateObjectSet<ForaeldreAktivitetStruktur>("ForaeldreAktivitetStrukturs"); } }
        /// <summary>
        /// Two relationships tie this set to AktivitetStruktur: FK_UnderAktivitetStruktur_0 with
        /// multiplicity One, and FK_UnderAktivitetStruktur_1 with ZeroOrOne.
        /// </summary>
        public ObjectSet<UnderAktivitetStruktur> UnderAktivitetStrukturs { get { return CreateObjectSet<UnderAktivitetStruktur>("UnderAktivitetStrukturs"); } }
        /// <summary>
        /// Each row belongs to exactly one activity (FK_InventoerStruktur_0).
        /// </summary>
        public ObjectSet<InventoerStruktur> InventoerStrukturs { get { return CreateObjectSet<InventoerStruktur>("InventoerStrukturs"); } }
        /// <summary>
        /// This set and the five that follow each hang off exactly one DelAktivitetStruktur,
        /// through their own FK_..._0 relationship.
        /// </summary>
        public ObjectSet<KodeRegStruktur> KodeRegStrukturs { get { return CreateObjectSet<KodeRegStruktur>("KodeRegStrukturs"); } }
        public ObjectSet<NumRegStruktur> NumRegStrukturs { get { return CreateObjectSet<NumRegStruktur>("NumRegStrukturs"); } }
        public ObjectSet<TekstRegStruktur> TekstRegStrukturs { get { return CreateObjectSet<TekstRegStruktur>("TekstRegStrukturs"); } }
        public ObjectSet<NatTypRegStruktur> NatTypRegStrukturs { get { return CreateObjectSet<NatTypRegStruktur>("NatTypRegStrukturs"); } }
        public ObjectSet<ArtRegStruktur> ArtRegStrukturs { get { return CreateObjectSet<ArtRegStruktur>("ArtRegStrukturs"); } }
        public ObjectSet<ArtReg16PointsStruktur> ArtReg16PointsStrukturs { get { return CreateObjectSet<ArtReg16PointsStruktur>("ArtReg16PointsStrukturs"); } }
        /// <summary>
        /// Each row belongs to exactly one DelAktivitetStruktur
        /// (FK_DelAktBSACSStruktur_DelAktivitetStruktur_0).
        /// </summary>
        public ObjectSet<DelAktBSACSStruktur> DelAktBSACSStrukturs { get { return CreateObjectSet<DelAktBSACSStruktur>("DelAktBSACSStrukturs"); } }
        /// <summary>
        /// Each row belongs to exactly one activity (FK_AktBSACSStruktur_AktivitetStruktur_0).
        /// </summary>
        public ObjectSet<AktBSACSStruktur> AktBSACSStrukturs { get { return CreateObjectSet<AktBSACSStruktur>("AktBSACSStrukturs"); } }
        /// <summary>
        /// No relationship attribute names this type. ReceiptRepository links receipts to
        /// activities only through the id values LocalActivityID and AktivitetsID.
        /// </summary>
        public ObjectSet<AktivitetKvittering> AktivitetKvitterings { get { return CreateObjectSet<AktivitetKvittering>("AktivitetKvitterings"); } }
        /// <summary>
        /// No relationship attribute names this type. MessageRepository is the code that reads and
        /// writes it.
        /// </summary>
        public ObjectSet<Message> Messages { get { return CreateObjectSet<Message>("Messages"); } }
        /// <summary>
        /// No relationship attribute names this type.
        /// </summary>
        public ObjectSet<ActivityCommitHistory> ActivityCommitHistories { get { return CreateObjectSet<ActivityCommitHistory>("ActivityCommitHistories"); } }
    }
}
