/*
 * Keeps a local table with one row per activity program, filled from the store's
 * ActivityDefinitions.json list and read back by program id or name. FetchDataFromServer converts
 * each downloaded definition with ToStructure into the stored shape, mapping each registration
 * definition's type code through ToRegType. On insert, the base class turns the resulting list of
 * sub-activity structures into JSON text, and turns it back into a list when the third column of
 * Select is read. The GetBy methods see only what the last FetchDataFromServer stored.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Peltezo.Naturdata.Domain;
using Peltezo.Naturdata.Domain.ApiContracts.Metadata;
using Peltezo.Naturdata.Domain.Metadata;

namespace Peltezo.Naturdata.MetadataRepository
{
    /// <summary>
    /// The registration form of each activity type (program): its sub-activity definitions with their registration
    /// definitions, kept as one row per program with the definition tree as JSON.
    /// </summary>
    public class ActivityDefinitionRepository : BaseDbRepository<ActivityDefinitionStructure>, IActivityDefinitionRepository
    {
        /// <summary>
        /// Each GetBy appends its own WHERE to this, so every lookup returns the same three
        /// columns, with SubActivityDefinitionStructures parsed from JSON into a list.
        /// </summary>
        private const string Select = "SELECT ProgramIdentifier, ProgramName, SubActivityDefinitionStructures FROM ActivityDefinition";

        /// <summary>
        /// Lookups ignore case, so "number" and "NUMBER" both give RegType.NumReg; names not listed
        /// here fall through to the enum's own names in ToRegType.
        /// </summary>
        private static readonly Dictionary<string, RegType> RegTypeCodes = new Dictionary<string, RegType>(StringComparer.OrdinalIgnoreCase)
        {
            { "Code", RegType.KodeReg }, { "Number", RegType.NumReg }, { "Text", RegType.TxtReg }, { "NatureType", RegType.NatTypReg }
        };

        public ActivityDefinitionRepository(ICurrentUser currentUser) : base(currentUser)
        {
        }

        public override void DropAndCreateTable()
        {
            Execute("DROP TABLE IF EXISTS ActivityDefinition");
            Execute(@"CREATE TABLE IF NOT EXISTS ActivityDefinition
                      (
                         ProgramIdentifier                 int PRIMARY KEY,
                         ProgramName                       nvarchar(255) NULL,
                         SubActivityDefinitionStructures   text NOT NULL
                      )");
        }

        public override void FetchDataFromServer()
        {
            // The table is dropped and recreated first, so the download replaces every program
            // rather than merging with the rows already stored.
            DropAndCreateTable();
            // A program without sub-activities is stored as "[]" rather than NULL, which the
            // column's NOT NULL requires.
            DownloadFile<ActivityDefinitionDto>("ActivityDefinitions.json", list => InsertBulk(
                "INSERT INTO ActivityDefinition(ProgramIdentifier, ProgramName, SubActivityDefinitionStructures) VALUES(@ProgramId, @ProgramName, @SubActivityDefinitionStructures)",
                list, p => new { p.ProgramId, p.ProgramName, SubActivityDefinitionStructures = (p.SubActivityDefinitions ?? new List<SubActivityDefinitionDto>()).Select(ToStructure).ToList() }));
        }

        public ActivityDefinitionStructure GetBy(int id)
        {
            return Query<ActivityDefinitionStructure>(Select + " WHERE ProgramIdentifier = @id", new { id }).FirstOrDefault();
        }

        public List<ActivityDefinitionStructure> GetBy(List<int> ids)
        {
            return Query<ActivityDefinitionStructure>(Select + " WHERE ProgramIdentifier IN @ids", new { ids = ids.ToArray() });
        }

        public List<ActivityDefinitionStructure> GetBy(List<string> names)
        {
            // ProgramName has no unique constraint, so a name shared by two programs returns both
            // rows, and a name that matches nothing adds no row.
            return Query<ActivityDefinitionStructure>(Select + " WHERE ProgramName IN @names", new { names = names.ToArray() });
        }

        private static SubActivityDefinitionStructure ToStructure(SubActivityDefinitionDto dto)
        {
            // The sub-activity flags are copied one to one; only the registration definitions
            // change shape, with Id becoming Identifier and the string type code becoming a
            // RegType, and a null RegDefinitions list becoming an empty one.
            return new SubActivityDefinitionStructure
            {
                Id = dto.Id,
                ParentId = dto.ParentId,
                Name = dto.Name,
                VBVID = dto.VBVID,
                MultiIndicator = dto.MultiIndicator,
                GeographicallyLocatedIndicator = dto.GeographicallyLocatedIndicator,
                IsLocationRequired = dto.IsLocationRequired,
                IsDefaultCollapsed = dto.IsDefaultCollapsed,
                IsShape = dto.IsShape,
                IsLine = dto.IsLine,
                IsPoint = dto.IsPoint,
                RegDefinitionStructures = (dto.RegDefinitions ?? new List<RegDefinitionDto>()).Select(r => new RegDefinitionStructure
                {
                    Identifier = r.Id,
                    Name = r.Name,
                    RegTypeCode = ToRegType(r.RegTypeCode),
                    VBVID = r.VBVID,
                    CodeList = r.CodeList,
                    SpeciesFrequencyListCode = r.SpeciesFrequencyListCode,
                    GroupIndicator = r.GroupIndicator,
                    SortOrder = r.SortOrder,
                    MultiIndicator = r.MultiIndicator,
                    OptionalIndicator = r.OptionalIndicator,
                    HidePctShareIndicator = r.HidePctShareIndicator,
                    IsNonEditable = r.IsNonEditable,
                    IsFrequency = r.IsFrequency,
                    IsPinpoint = r.IsPinpoint,
                    ShowAsCheckbox = r.ShowAsCheckbox,
                    IsMultiLine = r.IsMultiLine,
                    DefaultVal = r.DefaultVal,
                    Unit = r.Unit,
                    MinMeasure = r.MinMeasure,
                    MaxMeasure = r.MaxMeasure
                }).ToList()
            };
        }

        /// <summary>The server's type names (Code, Number, Text, NatureType, Species, Label, Group) or the enum's own names.</summary>
        private static RegType ToRegType(string code)
        {
            RegType regType;
            // The name table is tried first, then the enum's own names ignoring case, and
            // otherwise Label. For example, "Text" gives TxtReg from the table, "kodereg" gives
            // KodeReg through Enum.TryParse, and null or an unknown word such as "Photo" gives
            // Label. Null is looked up as an empty string because the dictionary rejects null
            // keys.
            return RegTypeCodes.TryGetValue(code ?? string.Empty, out regType) || Enum.TryParse(code, true, out regType) ? regType : RegType.Label;
        }
    }
}
