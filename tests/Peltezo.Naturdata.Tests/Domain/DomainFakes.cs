/*
 * In-memory fakes for the domain tests: a list-backed repository for aggregates, a definition
 * repository that serves one definition, and a list of visibility rules. ActivityWorld ties them
 * together. It holds a program-100 definition with one sub-activity definition and a reg of each
 * type, builds activity structures for it, and saves them through CreateActivityCommandHandlers
 * into its activity and location repositories.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Peltezo.Naturdata.Domain;
using Peltezo.Naturdata.Domain.CommandHandlers;
using Peltezo.Naturdata.Domain.Commands;
using Peltezo.Naturdata.Domain.Domain;
using Peltezo.Naturdata.Domain.Metadata;
using Peltezo.Naturdata.Domain.Repositories;
using Location = Peltezo.Naturdata.Domain.Domain.Location.Location;

namespace Peltezo.Naturdata.Tests.Domain
{
    internal class MemoryRepository<T> : IRepository<T> where T : AggregateRoot
    {
        /// <summary>
        /// Maps an aggregate to its server id for the int lookups; without a mapping every
        /// aggregate counts as 0.
        /// </summary>
        private readonly Func<T, int> _serverId;
        public readonly List<T> Items = new List<T>();

        public MemoryRepository(Func<T, int> serverId = null) { _serverId = serverId ?? (x => 0); }
        /// <summary>
        /// Removes any aggregate with the same Guid first, so saving again replaces the entry and
        /// moves it to the end.
        /// </summary>
        public void Save(T aggregate) { Delete(aggregate.Id); Items.Add(aggregate); }
        /// <summary>
        /// ToList copies the input first, so passing Items itself does not change the list while it
        /// is being enumerated.
        /// </summary>
        public void Save(IEnumerable<T> aggregates) { foreach (var a in aggregates.ToList()) Save(a); }
        public void Delete(Guid id) { Items.RemoveAll(x => x.Id == id); }
        public T GetById(Guid id) { return Items.FirstOrDefault(x => x.Id == id); }
        public T GetById(int id) { return Items.FirstOrDefault(x => _serverId(x) == id); }
        public IEnumerable<T> GetByIds(IEnumerable<int> ids) { return Items.Where(x => ids.Contains(_serverId(x))); }
        public IEnumerable<T> GetByIds(IEnumerable<Guid> ids) { return Items.Where(x => ids.Contains(x.Id)); }
    }

    internal class Definitions : IActivityDefinitionRepository
    {
        private readonly ActivityDefinitionStructure _definition;
        public Definitions(ActivityDefinitionStructure definition) { _definition = definition; }
        /// <summary>
        /// Only the one program identifier resolves; any other id gives null.
        /// </summary>
        public ActivityDefinitionStructure GetBy(int id) { return id == _definition.ProgramIdentifier ? _definition : null; }
        public List<ActivityDefinitionStructure> GetBy(List<int> ids) { throw new NotSupportedException(); }
        public List<ActivityDefinitionStructure> GetBy(List<string> names) { throw new NotSupportedException(); }
        public void FetchDataFromServer() { throw new NotSupportedException(); }
    }

    internal class VisibleByValues : List<VisibleByValueStructure>, IVisibleByValueRepository
    {
        public VisibleByValueStructure GetBy(int id) { return this.FirstOrDefault(v => v.VBVID == id); }
        public List<VisibleByValueStructure> GetBy(List<int> ids) { return this.Where(v => ids.Contains(v.VBVID)).ToList(); }
        /// <summary>
        /// Returns every rule whose RegDefinitionId matches, without further filtering.
        /// </summary>
        public List<VisibleByValueStructure> GetActiveListByRegDefId(int regDefId) { return this.Where(v => v.RegDefinitionId == regDefId).ToList(); }
        public void FetchDataFromServer() { throw new NotSupportedException(); }
    }

    /// <summary>
    /// An activity definition (program 100) and activities of it, saved the way the client saves them (CreateActivityCommand).
    /// </summary>
    internal class ActivityWorld
    {
        /// <summary>
        /// Program 100 has sub-activity definition 1, and regs 10–16 are the code, dependent code,
        /// number, text, nature type, species and pinpoint species regs.
        /// </summary>
        public const int Program = 100, SubDef = 1, CodeDef = 10, DependentCodeDef = 11, NumDef = 12, TextDef = 13, NatDef = 14, SpeciesDef = 15, PinDef = 16;

        /// <summary>
        /// Only code regs 10 and 11 are required; reg 11 also depends on rule 3, the number reg
        /// accepts 1 to 50, and the species and pinpoint regs allow more than one entry.
        /// </summary>
        public readonly ActivityDefinitionStructure Definition = new ActivityDefinitionStructure
        {
            ProgramIdentifier = Program,
            SubActivityDefinitionStructures =
            {
                new SubActivityDefinitionStructure
                {
                    Id = SubDef, MultiIndicator = true,
                    RegDefinitionStructures =
                    {
                        new RegDefinitionStructure { Identifier = CodeDef, RegTypeCode = RegType.KodeReg },
                        new RegDefinitionStructure { Identifier = DependentCodeDef, RegTypeCode = RegType.KodeReg, VBVID = 3 },
                        new RegDefinitionStructure { Identifier = NumDef, RegTypeCode = RegType.NumReg, OptionalIndicator = true, MinMeasure = 1, MaxMeasure = 50 },
                        new RegDefinitionStructure { Identifier = TextDef, RegTypeCode = RegType.TxtReg, OptionalIndicator = true },
                        new RegDefinitionStructure { Identifier = NatDef, RegTypeCode = RegType.NatTypReg, OptionalIndicator = true, HidePctShareIndicator = true },
                        new RegDefinitionStructure { Identifier = SpeciesDef, RegTypeCode = RegType.ArtReg, OptionalIndicator = true, MultiIndicator = true },
                        new RegDefinitionStructure { Identifier = PinDef, RegTypeCode = RegType.ArtReg, OptionalIndicator = true, MultiIndicator = true, IsPinpoint = true }
                    }
                }
            }
        };

        public readonly VisibleByValues Vbv = new VisibleByValues();
        /// <summary>
        /// Activities are found by Identifier and locations by their Identifier for the int
        /// lookups.
        /// </summary>
        public readonly MemoryRepository<Activity> Activities = new MemoryRepository<Activity>(a => a.Identifier);
        public readonly MemoryRepository<Location> Locations = new MemoryRepository<Location>(l => l.Identifier);

        /// <summary>
        /// NewActivity(7, 3) gives one sub-activity with code 7 in reg 10 and code 3 in reg 11;
        /// without a dependent code, reg 11 is left out.
        /// </summary>
        public static ActivityStructure NewActivity(int code, int? dependentCode = null)
        {
            var sub = new SubActivityStructure { SubActivityDefinitionIdentifier = SubDef, Name = "Delområde 1" };
            sub.CodeRegStructures.Add(new CodeRegStructure { RegDefinitionIdentifier = CodeDef, CodeIdentifier = code });
            if (dependentCode.HasValue)
                sub.CodeRegStructures.Add(new CodeRegStructure { RegDefinitionIdentifier = DependentCodeDef, CodeIdentifier = dependentCode.Value });
            var activity = new ActivityStructure
            {
                ProgramId = Program, PurposeId = 2, AuthorityId = 851, StartDateTime = new DateTime(2026, 5, 1),
                Location = new LocationStructure { ID = Guid.NewGuid(), Name = "Mose", ShapeWkt = "POINT (500000 6200000)", SRId = 25832 }
            };
            activity.SubActivityStructures.Add(sub);
            return activity;
        }

        public Activity Save(ActivityStructure structure, bool fromImport = false)
        {
            // A new handler is made for each save over the same repositories and definition.
            new CreateActivityCommandHandlers(Activities, Locations, new Definitions(Definition))
                .Handle(new CreateActivityCommand(Guid.NewGuid(), structure) { FromImport = fromImport });
            // MemoryRepository.Save appends, so the last aggregate the handler saved is at the end
            // of Items.
            return Activities.Items.Last();
        }
    }
}
