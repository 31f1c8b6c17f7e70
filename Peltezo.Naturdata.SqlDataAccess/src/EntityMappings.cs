/*
 * Copies between the entity rows of the local database and the domain: rows become the structures
 * the read models hand out and the domain is rebuilt from, and domain objects are written into new
 * or existing rows. Sixteen-point species registrations keep their points in one text column as
 * "point,artRegIdentifier,selected" items separated by ';'.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Peltezo.Naturdata.Domain;
using Peltezo.Naturdata.Domain.Domain;
using DomainLocation = Peltezo.Naturdata.Domain.Domain.Location.Location;

namespace Peltezo.Naturdata.SqlDataAccess
{
    /// <summary>
    /// The mappings in both directions work in pairs over the same columns. The Entity-to-structure
    /// side feeds ActivityStore.Read and the read models, and the Domain-to-entity side feeds
    /// ActivityStore.Write and the repositories. Row IDs are set by the callers, not by the
    /// CopyFrom methods, except where a row is created with its id already set.
    /// </summary>
    internal static class EntityMappings
    {
        #region Entity to structure

        /// <summary>
        /// A positive AktivitetsID together with a set completion flag gives a Committed state,
        /// which a stored UpdatedAt turns into CommittedButChangedLocally. Otherwise only the flag
        /// counts. For example, 42 with true and no UpdatedAt gives Committed, 0 with true gives
        /// Closed, and any id with false gives Opened.
        /// </summary>
        public static LocalActivityStatus LocalStatus(this AktivitetStruktur e)
        {
            if (e.AktivitetsID > 0 && e.CompletionIndicator)
                return e.UpdatedAt.HasValue ? LocalActivityStatus.CommittedButChangedLocally : LocalActivityStatus.Committed;
            return e.CompletionIndicator ? LocalActivityStatus.Closed : LocalActivityStatus.Opened;
        }

        public static LocationStructure ToStructure(this LokalitetStruktur e, IEnumerable<LokalitetMainAreaStruktur> mainAreas)
        {
            // Missing SRId and UsageType values read as 0, so the structure never carries nulls
            // for them.
            return new LocationStructure
            {
                ID = e.ID,
                Identifier = e.LokalitetID,
                ObjectId = e.ObjectId,
                Name = e.Name,
                ShapeWkt = e.ShapeWkt,
                SRId = e.SRId ?? 0,
                GeomType = e.GeomType,
                MainAreas = mainAreas.Select(m => new LocationMainAreaStructure { LocationId = m.LokalitetID, MainAreaId = m.MainAreaID, Name = m.Name, UsageType = m.UsageType ?? 0 }).ToList()
            };
        }

        /// <summary>
        /// The location is resolved by the caller and may be null. Both ActivityStore.Read and the
        /// document repository pass the result of ReadLocation.
        /// </summary>
        public static DocumentStructure ToStructure(this DokumentStruktur e, LocationStructure location)
        {
            return new DocumentStructure
            {
                Id = e.ID,
                Identifier = e.DokumentID,
                ActivityId = e.AktivitetsID,
                LocalActivityId = e.LocalActivityID,
                TitleName = e.TitleNavn,
                DescriptionText = e.BeskrivelseTekst,
                FileTypeName = e.FilTypeNavn,
                FileDateTime = e.FilDatoTid,
                LocalPathFile = e.LocalPathFile,
                UrlTest = e.URLTest,
                LocationStructure = location
            };
        }

        public static ChildActivityStructure ToStructure(this UnderAktivitetStruktur e)
        {
            // The structure's ActivityId is read from the UnderActivityId column and
            // ParentActivityId from AktivitetsID. Both lookups by int in the child-activity
            // classes use UnderActivityId.
            return new ChildActivityStructure
            {
                Id = e.ID,
                LocalChildActivityId = e.LocalUnderActivityID,
                ActivityId = e.UnderActivityId,
                ParentActivityId = e.AktivitetsID,
                ProgramId = e.ProgramId,
                StatusId = e.StatusId,
                StartDateTime = e.StartDateTime,
                StedNavn = e.StedNavn,
                StedObjectId = e.StedObjectId
            };
        }

        public static InventorStructure ToStructure(this InventoerStruktur e)
        {
            return new InventorStructure { Id = e.ID, Identifier = e.InventoerID, FirstName = e.Fornavn, LastName = e.Efternavn, DisplayName = e.VistNavn, Email = e.Email, Telephone = e.Telefon };
        }

        public static ParentActivityStructure ToStructure(this ForaeldreAktivitetStruktur e, LocationStructure location)
        {
            return new ParentActivityStructure { Id = e.ID, ActivityId = e.ActivityId, LocalActivityId = e.LocalActivityId, ProgramId = e.ProgramId, ProgramName = e.ProgramName, Location = location };
        }

        public static ActivityBSACSStructure ToStructure(this AktBSACSStruktur e)
        {
            return new ActivityBSACSStructure
            {
                Id = e.ID, Identifier = e.AktID, CalculatedAt = e.CalculatedAt, BiologicalStatusIndex = e.BiologicalStatusIndex, StructuralIndex = e.StructuralIndex,
                SpeciesIndex = e.SpeciesIndex, TotalSpecies = e.TotalSpecies, ProblemSpecies = e.ProblemSpecies, SensitiveSpecies = e.SensitiveSpecies,
                HighlySensitiveSpecies = e.HighlySensitiveSpecies, TotalIndicatorSpecies = e.TotalIndicatorSpecies
            };
        }

        /// <summary>
        /// This is the sub-activity counterpart of the activity BSACS mapping. It has no biological
        /// status or structural index columns.
        /// </summary>
        public static SubActivityBSACSStructure ToStructure(this DelAktBSACSStruktur e)
        {
            return new SubActivityBSACSStructure
            {
                Id = e.ID, Identifier = e.DelAktID, CalculatedAt = e.CalculatedAt, SpeciesIndex = e.SpeciesIndex, TotalSpecies = e.TotalSpecies, ProblemSpecies = e.ProblemSpecies,
                SensitiveSpecies = e.SensitiveSpecies, HighlySensitiveSpecies = e.HighlySensitiveSpecies, TotalIndicatorSpecies = e.TotalIndicatorSpecies
            };
        }

        public static CodeRegStructure ToStructure(this KodeRegStruktur e)
        {
            return new CodeRegStructure { Id = e.ID, RegIdentifier = e.RegID, RegDefinitionIdentifier = e.RegDefID, CodeIdentifier = e.KodeID };
        }

        public static NumRegStructure ToStructure(this NumRegStruktur e)
        {
            return new NumRegStructure { Id = e.ID, RegIdentifier = e.RegID, RegDefinitionIdentifier = e.RegDefID, Value = e.VaerdiMaal };
        }

        public static TextRegStructure ToStructure(this TekstRegStruktur e)
        {
            return new TextRegStructure { Id = e.ID, RegIdentifier = e.RegID, RegDefinitionIdentifier = e.RegDefID, ValueText = e.VaerdiTekst };
        }

        public static NatTypRegStructure ToStructure(this NatTypRegStruktur e)
        {
            return new NatTypRegStructure { Id = e.ID, RegIdentifier = e.RegID, RegDefinitionIdentifier = e.RegDefID, NaturTypeIdentifier = e.NaturTypeID, HabitatsPercentageOfCover = e.NaturTypeDaekningProcent };
        }

        public static SpeciesRegStructure ToStructure(this ArtRegStruktur e)
        {
            return new SpeciesRegStructure
            {
                Id = e.ID, RegIdentifier = e.RegID, RegDefinitionIdentifier = e.RegDefID, SpeciesIdentifier = e.ArtID, SpeciesRegTypeIdentifier = e.ArtRegTypeID,
                AreaCodeIdentifier = e.ArealKodeID, FrequencyCode = e.HyppighedKode, FrequencyOfMeasure = e.HyppighedMaal, TemporaryIncompleted = e.TemporaryIncompleted
            };
        }

        public static Species16PointsRegStructure ToStructure(this ArtReg16PointsStruktur e)
        {
            // The points column is expanded into a list here, and FormatPoints writes it back in
            // the same form when the row is saved.
            return new Species16PointsRegStructure
            {
                Id = e.ID, RegIdentifier = e.RegID, RegDefinitionIdentifier = e.RegDefID, SpeciesIdentifier = e.ArtID, SpeciesRegTypeIdentifier = e.ArtRegTypeID,
                SortOrder = e.SortOrder, TemporaryIncompleted = e.TemporaryIncompleted, AllPoints = ParsePoints(e.Points)
            };
        }

        private static List<RegPoint> ParsePoints(string points)
        {
            // Empty items are dropped, so a trailing ';' or a null column gives fewer points or an
            // empty list. Any value other than "1" in the third field reads as not selected. An
            // item with fewer than three fields throws IndexOutOfRangeException, and a non-integer
            // field throws FormatException. For example, "5,120,1;6,120,0" gives point 5 selected
            // and point 6 not selected, both for 120.
            return (points ?? string.Empty).Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries)
                .Select(p => p.Split(','))
                .Select(p => new RegPoint { Point = int.Parse(p[0], CultureInfo.InvariantCulture), ArtRegIdentifier = int.Parse(p[1], CultureInfo.InvariantCulture), IsSelected = p[2] == "1" })
                .ToList();
        }

        private static string FormatPoints(IEnumerable<RegPoint> points)
        {
            // A null list becomes a null column and an empty list an empty string, and both read
            // back as an empty list. Selection is written as 1 or 0 to match the "1" test in
            // ParsePoints, and the invariant culture keeps the numbers free of group separators.
            return points == null ? null : string.Join(";", points.Select(p => string.Format(CultureInfo.InvariantCulture, "{0},{1},{2}", p.Point, p.ArtRegIdentifier, p.IsSelected ? 1 : 0)));
        }

        #endregion

        #region Domain to entity

        public static void CopyFrom(this AktivitetStruktur e, Activity a)
        {
            e.AktivitetsID = a.Identifier;
            e.AktivitetDefinitionID = a.ProgramCodeIdentifier;
            e.BemaerkningTekst = a.NoteText;
            e.ForaeldreAktivitetID = a.ParentId;
            e.JournalID = a.JournalIdentifier;
            e.MyndighedsKode = a.AuthorityCode;
            e.OprettetAfNavn = a.CreatedByName;
            e.ProgramKodeID = a.ProgramCodeIdentifier;
            // A null program name is stored as an empty string, so reading the row back gives ""
            // rather than null.
            e.ProgramNavn = a.ProgramName ?? string.Empty;
            e.SidstOpdateret = a.LastUpdated;
            e.SidstRettetAfNavn = a.LastEditedByName;
            e.SlutDatoTid = a.EndDateTime;
            e.StartDatoTid = a.StartDateTime;
            e.StatusKode = a.StatusCode;
            e.LokalitetID = a.LocationIdentifier;
            e.LocalLokalitetID = a.LocalLocationIdentifier;
            e.LocalGUID = a.LocalGUID;
            // The domain learns UpdatedAt only from ChangeCoreData, so a reloaded activity keeps the stored one.
            e.UpdatedAt = a.UpdatedAt ?? e.UpdatedAt;
            e.PurposeId = a.PurposeId;
            e.SourceAktId = a.SourceId;
            e.IsAlternative = a.IsAlternative;
        }

        public static void CopyFrom(this DelAktivitetStruktur e, SubActivity s, Activity a)
        {
            e.DelAktivitetID = s.Identifier;
            e.BemaerkningTekst = s.NoteText;
            e.DelAktivitetDefID = s.SubActivityDefinitionIdentifier;
            e.DelAktivitetNavn = s.Name;
            // The sub activity row carries both the parent's server id and its Guid.
            // LocalActivityID is the key that ActivityStore uses to find and remove sub
            // activities.
            e.AktivitetsID = a.Identifier;
            e.LokalitetID = s.LocationIdentifier;
            // Unlike the activity row, the sub activity's completion flag is copied straight from
            // the domain object.
            e.CompletionIndicator = s.CompletionIndicator;
            e.LocalActivityID = a.Id;
            e.LocalLokaltitetID = s.LocalLocationIdentifier;
            // Order is what ActivityStore.Read sorts sub activities by, so it decides the order
            // they are rebuilt in.
            e.Order = s.Order;
            e.IsIgnoreLocationRequired = s.IsIgnoreLocationRequired;
        }

        public static void CopyFrom(this KodeRegStruktur e, CodeReg r, SubActivity s)
        {
            // Each registration row stores the sub activity's server id in DelAktivitetID and its
            // Guid in LocalDelActivityID. Only the Guid is used by the store to find, sync and
            // delete registrations.
            e.RegDefID = r.RegDefinitionIdentifier; e.RegID = r.RegIdentifier; e.DelAktivitetID = s.Identifier; e.LocalDelActivityID = s.Id;
            e.KodeID = r.CodeIdentifier;
        }

        public static void CopyFrom(this NumRegStruktur e, NumReg r, SubActivity s)
        {
            e.RegDefID = r.RegDefinitionIdentifier; e.RegID = r.RegIdentifier; e.DelAktivitetID = s.Identifier; e.LocalDelActivityID = s.Id;
            e.VaerdiMaal = r.ValueProposition;
        }

        public static void CopyFrom(this TekstRegStruktur e, TextReg r, SubActivity s)
        {
            e.RegDefID = r.RegDefinitionIdentifier; e.RegID = r.RegIdentifier; e.DelAktivitetID = s.Identifier; e.LocalDelActivityID = s.Id;
            // Null text is stored as an empty string, so a text registration never reads back as
            // null.
            e.VaerdiTekst = r.ValueText ?? string.Empty;
        }

        public static void CopyFrom(this NatTypRegStruktur e, NatTypReg r, SubActivity s)
        {
            e.RegDefID = r.RegDefinitionIdentifier; e.RegID = r.RegIdentifier; e.DelAktivitetID = s.Identifier; e.LocalDelActivityID = s.Id;
            e.NaturTypeID = r.NaturTypeIdentifier; e.NaturTypeDaekningProcent = r.HabitatsPercentageOfCover;
        }

        public static void CopyFrom(this ArtRegStruktur e, SpeciesReg r, SubActivity s)
        {
            e.RegDefID = r.RegDefinitionIdentifier; e.RegID = r.RegIdentifier; e.DelAktivitetID = s.Identifier; e.LocalDelActivityID = s.Id;
            e.ArtID = r.SpeciesIdentifier; e.ArtRegTypeID = r.SpeciesRegTypeIdentifier; e.ArealKodeID = r.AreaCodeIdentifier;
            e.HyppighedKode = r.FrequencyCode; e.HyppighedMaal = (int?)r.FrequencyOfMeasure; e.TemporaryIncompleted = r.TemporaryIncompleted;
        }

        public static void CopyFrom(this ArtReg16PointsStruktur e, Species16PointsReg r, SubActivity s)
        {
            e.RegDefID = r.RegDefinitionIdentifier; e.RegID = r.RegIdentifier; e.DelAktivitetID = s.Identifier; e.LocalDelActivityID = s.Id;
            // The points are packed into one text column by FormatPoints. SortOrder, set on the
            // next line, is the key Read orders these registrations by.
            e.ArtID = r.SpeciesIdentifier; e.ArtRegTypeID = r.SpeciesRegTypeIdentifier; e.Points = FormatPoints(r.Points);
            e.TemporaryIncompleted = r.TemporaryIncompleted; e.SortOrder = r.SortOrder;
        }

        public static void CopyFrom(this DelAktBSACSStruktur e, SubActivityBSACS b, SubActivity s)
        {
            e.DelAktID = b.Identifier; e.CalculatedAt = b.CalculatedAt; e.SpeciesIndex = b.SpeciesIndex; e.TotalSpecies = b.TotalSpecies; e.ProblemSpecies = b.ProblemSpecies;
            // LocalDelActivityID ties the row to its sub activity, and it is the column
            // WriteSubActivityRows filters on when syncing.
            e.SensitiveSpecies = b.SensitiveSpecies; e.HighlySensitiveSpecies = b.HighlySensitiveSpecies; e.TotalIndicatorSpecies = b.TotalIndicatorSpecies; e.LocalDelActivityID = s.Id;
        }

        public static void CopyFrom(this AktBSACSStruktur e, ActivityBSACS b, Activity a)
        {
            e.AktID = b.Identifier; e.CalculatedAt = b.CalculatedAt; e.BiologicalStatusIndex = b.BiologicalStatusIndex; e.StructuralIndex = b.StructuralIndex;
            e.SpeciesIndex = b.SpeciesIndex; e.TotalSpecies = b.TotalSpecies; e.ProblemSpecies = b.ProblemSpecies; e.SensitiveSpecies = b.SensitiveSpecies;
            // LocalActivityID is taken from the activity being written, which is the key the
            // activity-level BSACS sync filters on.
            e.HighlySensitiveSpecies = b.HighlySensitiveSpecies; e.TotalIndicatorSpecies = b.TotalIndicatorSpecies; e.LocalActivityID = a.Id;
        }

        public static void CopyFrom(this InventoerStruktur e, Inventor i)
        {
            e.InventoerID = i.Identifier; e.Fornavn = i.FirstName; e.Efternavn = i.LastName; e.VistNavn = i.DisplayName; e.Email = i.Email; e.Telefon = i.Telephone;
            // Both activity ids are taken from the inventor itself, not from the activity passed
            // to Sync.
            e.AktivitetsID = i.ActivityId; e.LocalActivityID = i.LocalActivityId;
        }

        public static void CopyFrom(this UnderAktivitetStruktur e, ChildActivity c)
        {
            e.AktivitetsID = c.ActivityId; e.LocalActivityID = c.LocalActivityId; e.UnderActivityId = c.ChildActivityId; e.ProgramId = c.ProgramId; e.StatusId = c.StatusId;
            e.StartDateTime = c.StartDateTime; e.StedObjectId = c.StedObjectId; e.LocalUnderActivityID = c.LocalChildActivityId; e.StedNavn = c.StedNavn;
        }

        public static void CopyFrom(this ForaeldreAktivitetStruktur e, ParentActivity p, Activity a)
        {
            e.ActivityId = p.ActivityId; e.ProgramId = p.ProgramId; e.ProgramName = p.ProgramName; e.LocalActivityId = a.Id;
            // A parent without a location stores a null LocalLocationId, which ReadLocation turns
            // back into a null location.
            e.LocalLocationId = p.Location == null ? (Guid?)null : p.Location.Id;
        }

        public static void CopyFrom(this DokumentStruktur e, Document d)
        {
            // The file type, title and URL default to empty strings when null. The description and
            // local path are stored as given.
            e.DokumentID = d.Identifier; e.BeskrivelseTekst = d.DescriptionText; e.FilDatoTid = d.FileDateTime; e.FilTypeNavn = d.FileTypeName ?? string.Empty;
            e.TitleNavn = d.TitleName ?? string.Empty; e.URLTest = d.UrlTest ?? string.Empty; e.AktivitetsID = d.ActivityId; e.LocalActivityID = d.LocalActivityId;
            // Both location columns become null together when the document has no location.
            // Otherwise they hold its server id and its Guid.
            e.LocalPathFile = d.LocalPathFile; e.LocationID = d.Location == null ? (int?)null : d.Location.Identifier;
            e.LocalLocationID = d.Location == null ? (Guid?)null : d.Location.Id;
        }

        public static void CopyFrom(this LokalitetStruktur e, DomainLocation l)
        {
            // Only the descriptive columns are copied. The row's Guid and its main areas are left
            // unchanged.
            e.LokalitetID = l.Identifier; e.Name = l.Name; e.ObjectId = l.ObjectId; e.ShapeWkt = l.ShapeWkt; e.SRId = l.SRId; e.GeomType = l.GeomType;
        }

        public static void CopyFrom(this AktivitetKvittering e, Receipt r)
        {
            // The result fields and both activity ids are copied as given, with no defaults for
            // null values.
            e.AktivitetsID = r.ActivityIdentifier; e.ResultKode = r.ResultCode; e.ResultReason = r.ResultReason; e.ResultDetail = r.ResultDetail; e.LocalActivityID = r.LocalActivityId;
        }

        #endregion
    }
}
