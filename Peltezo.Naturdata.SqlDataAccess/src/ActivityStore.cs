/*
 * Reads and writes whole activities (the activity row and every row that hangs off it) in one
 * context. Reading gives the structure the read models return and the domain is rebuilt from;
 * writing brings the rows in line with the domain aggregate. Documents and child activities have
 * their own repositories, so writing adds and updates them but leaves removal to those.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Peltezo.Naturdata.Domain;
using Peltezo.Naturdata.Domain.Domain;
using Peltezo.Naturdata.Domain.Metadata;
using DomainLocation = Peltezo.Naturdata.Domain.Domain.Location.Location;

namespace Peltezo.Naturdata.SqlDataAccess
{
    /// <summary>
    /// The store holds no state of its own apart from the context it is given. Several repositories
    /// and a read model each create one on their own context, so reads and writes through a store
    /// never leave that context.
    /// </summary>
    internal class ActivityStore
    {
        private readonly NaturDataEntities _db;

        public ActivityStore(NaturDataEntities db)
        {
            _db = db;
        }

        /// <summary>
        /// Returns null both for a missing id and for an id with no stored location row. Callers
        /// such as Read and the document mappings pass that null on as "no location".
        /// </summary>
        public LocationStructure ReadLocation(Guid? id)
        {
            if (!id.HasValue)
                return null;
            var row = _db.Query(_db.LokalitetStrukturs, l => l.ID == id.Value).FirstOrDefault();
            // The main areas are matched through LocalLokalitetID against the location row's own
            // Guid, not its server LokalitetID.
            return row == null ? null : row.ToStructure(_db.Query(_db.LokalitetMainAreaStrukturs, m => m.LocalLokalitetID == row.ID));
        }

        public ActivityStructure Read(AktivitetStruktur e)
        {
            var id = e.ID;
            // At most one parent row is used, the first one found for this activity. Its location
            // is looked up separately through its own LocalLocationId.
            var parent = _db.Query(_db.ForaeldreAktivitetStrukturs, p => p.LocalActivityId == id).FirstOrDefault();
            // Every child collection runs its own query on the same context, and every location
            // costs one more query through ReadLocation. Sub activities come back sorted by Order,
            // while the other collections keep the order the query returns.
            return new ActivityStructure
            {
                Id = e.ID,
                Identifier = e.AktivitetsID,
                LocalGUID = e.LocalGUID,
                AuthorityId = e.MyndighedsKode,
                ProgramId = e.ProgramKodeID,
                ProgramName = e.ProgramNavn,
                ParentId = e.ForaeldreAktivitetID,
                SourceId = e.SourceAktId,
                PurposeId = e.PurposeId,
                StatusCode = e.StatusKode,
                IsAlternative = e.IsAlternative,
                CompletionIndicator = e.CompletionIndicator,
                LocalStatus = e.LocalStatus(),
                StartDateTime = e.StartDatoTid,
                EndDateTime = e.SlutDatoTid,
                LastUpdated = e.SidstOpdateret,
                JournalNumber = e.JournalID,
                NoteText = e.BemaerkningTekst,
                CreatedByName = e.OprettetAfNavn,
                LastEditedByName = e.SidstRettetAfNavn,
                Location = ReadLocation(e.LocalLokalitetID),
                ParentActivity = parent == null ? null : parent.ToStructure(ReadLocation(parent.LocalLocationId)),
                SubActivityStructures = _db.Query(_db.DelAktivitetStrukturs, d => d.LocalActivityID == id).OrderBy(d => d.Order).Select(ReadSubActivity).ToList(),
                InventorStructures = _db.Query(_db.InventoerStrukturs, i => i.LocalActivityID == id).Select(i => i.ToStructure()).ToList(),
                DocumentStructures = _db.Query(_db.DokumentStrukturs, d => d.LocalActivityID == id).Select(d => d.ToStructure(ReadLocation(d.LocalLocationID))).ToList(),
                ChildActivityStructures = _db.Query(_db.UnderAktivitetStrukturs, u => u.LocalActivityID == id).Select(u => u.ToStructure()).ToList(),
                BSACSs = _db.Query(_db.AktBSACSStrukturs, b => b.LocalActivityID == id).Select(b => b.ToStructure()).ToList()
            };
        }

        /// <summary>
        /// Registration rows are found through LocalDelActivityID, the sub activity's Guid, which
        /// is the same key WriteSubActivityRows and DeleteSubActivity filter on. Only the
        /// sixteen-point registrations are sorted, by SortOrder.
        /// </summary>
        private SubActivityStructure ReadSubActivity(DelAktivitetStruktur d)
        {
            var id = d.ID;
            return new SubActivityStructure
            {
                Id = d.ID,
                Identifier = d.DelAktivitetID,
                Name = d.DelAktivitetNavn,
                NoteText = d.BemaerkningTekst,
                SubActivityDefinitionIdentifier = d.DelAktivitetDefID,
                Order = d.Order,
                IsIgnoreLocationRequired = d.IsIgnoreLocationRequired,
                CompletionIndicator = d.CompletionIndicator,
                Location = ReadLocation(d.LocalLokaltitetID),
                CodeRegStructures = _db.Query(_db.KodeRegStrukturs, r => r.LocalDelActivityID == id).Select(r => r.ToStructure()).ToList(),
                NumRegStructures = _db.Query(_db.NumRegStrukturs, r => r.LocalDelActivityID == id).Select(r => r.ToStructure()).ToList(),
                TextRegStructures = _db.Query(_db.TekstRegStrukturs, r => r.LocalDelActivityID == id).Select(r => r.ToStructure()).ToList(),
                NatTypeRegStructures = _db.Query(_db.NatTypRegStrukturs, r => r.LocalDelActivityID == id).Select(r => r.ToStructure()).ToList(),
                SpeciesRegStructures = _db.Query(_db.ArtRegStrukturs, r => r.LocalDelActivityID == id).Select(r => r.ToStructure()).ToList(),
                Species16PointsRegStructures = _db.Query(_db.ArtReg16PointsStrukturs, r => r.LocalDelActivityID == id).OrderBy(r => r.SortOrder).Select(r => r.ToStructure()).ToList(),
                BSACSs = _db.Query(_db.DelAktBSACSStrukturs, r => r.LocalDelActivityID == id).Select(r => r.ToStructure()).ToList()
            };
        }

        /// <summary>Rebuilds the domain aggregate from its structure and the definition of its program.</summary>
        public Activity ToDomain(ActivityStructure structure, IActivityDefinitionRepository definitions)
        {
            // The activity's own location is read without a null check here, so the structure is
            // expected to carry one.
            var location = new DomainLocation(structure.Location.ID, structure.Location);
            // Sub activities without a location are left out. The rest are grouped by location ID,
            // so a location shared by several sub activities becomes a single domain object built
            // from its first occurrence. For example, sub activities at L1, L1 and L2 give a
            // dictionary with two entries.
            var subLocations = structure.SubActivityStructures.Where(s => s.Location != null).Select(s => s.Location)
                .GroupBy(l => l.ID).ToDictionary(g => g.Key, g => new DomainLocation(g.Key, g.First()));
            // The program definition is looked up by ProgramId for every activity rebuilt. Loading
            // many activities of the same program therefore asks the definition repository many
            // times.
            return new Activity(structure.Id, structure, location, subLocations, definitions.GetBy(structure.ProgramId));
        }

        /// <summary>
        /// The order is activity row, then sub activities with their registrations, then inventors,
        /// BSACS and parent, then documents and child activities. Only rows whose ids appear in the
        /// aggregate are updated or added.
        /// </summary>
        public void Write(Activity a, bool completionIndicator)
        {
            var id = a.Id;
            // The lookup yields null when the id is not stored yet. OrAdd then receives the set
            // and a factory for a row keyed by the aggregate's own id.
            var row = _db.Query(_db.AktivitetStrukturs, x => x.ID == id).FirstOrDefault().OrAdd(_db.AktivitetStrukturs, () => new AktivitetStruktur { ID = id });
            row.CopyFrom(a);
            // This must come after CopyFrom, which leaves CompletionIndicator alone. LocalStatus
            // later derives the Closed and Committed states from this flag.
            row.CompletionIndicator = completionIndicator;

            var subs = _db.Query(_db.DelAktivitetStrukturs, d => d.LocalActivityID == id);
            // A stored sub activity whose ID no longer appears in the aggregate is removed
            // together with all its registration rows before the remaining ones are written.
            foreach (var stale in subs.Where(d => a.SubActivities.All(s => s.Id != d.ID)))
                DeleteSubActivity(stale);
            foreach (var s in a.SubActivities)
            {
                var sub = subs.FirstOrDefault(d => d.ID == s.Id).OrAdd(_db.DelAktivitetStrukturs, () => new DelAktivitetStruktur { ID = s.Id });
                sub.CopyFrom(s, a);
                // The registration rows are synced per sub activity, after the sub activity row
                // exists in the context, keyed by the sub activity's Guid.
                WriteSubActivityRows(s);
            }

            // The inventor and BSACS rows fully mirror the aggregate. Rows missing from its lists
            // are deleted, unlike the document and child-activity rows further down.
            Sync(_db.InventoerStrukturs, x => x.LocalActivityID == id, a.Inventors, i => i.Id, () => new InventoerStruktur(), (e, i) => { e.ID = i.Id; e.CopyFrom(i); });
            Sync(_db.AktBSACSStrukturs, x => x.LocalActivityID == id, a.BSACSs, b => b.Id, () => new AktBSACSStruktur(), (e, b) => { e.ID = b.Id; e.CopyFrom(b, a); });
            // The parent is turned into a list of zero or one items, so that Sync deletes the
            // stored parent row when the aggregate no longer has a parent.
            var parents = a.ParentActivity == null ? new ParentActivity[0] : new[] { a.ParentActivity };
            Sync(_db.ForaeldreAktivitetStrukturs, x => x.LocalActivityId == id, parents, p => p.Id, () => new ForaeldreAktivitetStruktur(), (e, p) => { e.ID = p.Id; e.CopyFrom(p, a); });

            // Document and child-activity rows are only added or updated here. A row missing from
            // the aggregate stays in the table.
            var documents = _db.Query(_db.DokumentStrukturs, x => x.LocalActivityID == id);
            foreach (var d in a.Documents)
                documents.FirstOrDefault(x => x.ID == d.Id).OrAdd(_db.DokumentStrukturs, () => new DokumentStruktur { ID = d.Id }).CopyFrom(d);
            var children = _db.Query(_db.UnderAktivitetStrukturs, x => x.LocalActivityID == id);
            foreach (var c in a.UnderActivities)
                children.FirstOrDefault(x => x.ID == c.Id).OrAdd(_db.UnderAktivitetStrukturs, () => new UnderAktivitetStruktur { ID = c.Id }).CopyFrom(c);
        }

        private void WriteSubActivityRows(SubActivity s)
        {
            var id = s.Id;
            Sync(_db.KodeRegStrukturs, x => x.LocalDelActivityID == id, s.CodeRegs, r => r.Id, () => new KodeRegStruktur(), (e, r) => { e.ID = r.Id; e.CopyFrom(r, s); });
            Sync(_db.NumRegStrukturs, x => x.LocalDelActivityID == id, s.NumRegs, r => r.Id, () => new NumRegStruktur(), (e, r) => { e.ID = r.Id; e.CopyFrom(r, s); });
            Sync(_db.TekstRegStrukturs, x => x.LocalDelActivityID == id, s.TextRegs, r => r.Id, () => new TekstRegStruktur(), (e, r) => { e.ID = r.Id; e.CopyFrom(r, s); });
            Sync(_db.NatTypRegStrukturs, x => x.LocalDelActivityID == id, s.NatTypRegs, r => r.Id, () => new NatTypRegStruktur(), (e, r) => { e.ID = r.Id; e.CopyFrom(r, s); });
            Sync(_db.ArtRegStrukturs, x => x.LocalDelActivityID == id, s.SpeciesRegs, r => r.Id, () => new ArtRegStruktur(), (e, r) => { e.ID = r.Id; e.CopyFrom(r, s); });
            Sync(_db.ArtReg16PointsStrukturs, x => x.LocalDelActivityID == id, s.Species16PointsRegs, r => r.Id, () => new ArtReg16PointsStruktur(), (e, r) => { e.ID = r.Id; e.CopyFrom(r, s); });
            Sync(_db.DelAktBSACSStrukturs, x => x.LocalDelActivityID == id, s.BSACSs, b => b.Id, () => new DelAktBSACSStruktur(), (e, b) => { e.ID = b.Id; e.CopyFrom(b, s); });
        }

        /// <summary>Makes the rows matching the filter mirror the items: stale rows go, the others are added or updated.</summary>
        private void Sync<TRow, TItem>(System.Data.Objects.ObjectSet<TRow> set, System.Linq.Expressions.Expression<Func<TRow, bool>> filter, IEnumerable<TItem> items,
                                       Func<TItem, Guid> key, Func<TRow> create, Action<TRow, TItem> copy) where TRow : System.Data.Objects.DataClasses.EntityObject
        {
            // Every row type passed in must have a property named ID that holds a Guid. Otherwise
            // the reflection lookup or the cast below fails at run time.
            var id = typeof(TRow).GetProperty("ID");
            // Two stored rows with the same ID make ToDictionary throw an ArgumentException.
            var rows = _db.Query(set, filter).ToDictionary(r => (Guid)id.GetValue(r, null));
            var list = items.ToList();
            // Stale rows are removed first. For example, stored rows {A, B} and items {B, C}
            // delete A, update B in place and add a new row for C.
            _db.DeleteAll(rows.Where(r => list.All(i => key(i) != r.Key)).Select(r => r.Value));
            foreach (var item in list)
            {
                TRow row;
                // An existing row is updated in place and keeps its context tracking. Only items
                // with no stored row get a new object.
                if (rows.TryGetValue(key(item), out row))
                {
                    copy(row, item);
                    continue;
                }
                // The copy step has to set the row's ID from the item, as every lambda passed in
                // does. Otherwise the new row would not be found under that key on the next Sync.
                row = create();
                copy(row, item);
                set.AddObject(row);
            }
        }

        /// <summary>
        /// The registration rows of all seven kinds are deleted before the sub activity row itself,
        /// which goes last.
        /// </summary>
        private void DeleteSubActivity(DelAktivitetStruktur sub)
        {
            var id = sub.ID;
            _db.DeleteAll(_db.Query(_db.KodeRegStrukturs, x => x.LocalDelActivityID == id));
            _db.DeleteAll(_db.Query(_db.NumRegStrukturs, x => x.LocalDelActivityID == id));
            _db.DeleteAll(_db.Query(_db.TekstRegStrukturs, x => x.LocalDelActivityID == id));
            _db.DeleteAll(_db.Query(_db.NatTypRegStrukturs, x => x.LocalDelActivityID == id));
            _db.DeleteAll(_db.Query(_db.ArtRegStrukturs, x => x.LocalDelActivityID == id));
            _db.DeleteAll(_db.Query(_db.ArtReg16PointsStrukturs, x => x.LocalDelActivityID == id));
            _db.DeleteAll(_db.Query(_db.DelAktBSACSStrukturs, x => x.LocalDelActivityID == id));
            _db.DeleteObject(sub);
        }

        /// <summary>
        /// Child rows are removed before the activity row, and sub activities take their
        /// registrations with them. Location rows are not deleted, since other rows may still point
        /// to them.
        /// </summary>
        public void Delete(Guid id)
        {
            foreach (var sub in _db.Query(_db.DelAktivitetStrukturs, x => x.LocalActivityID == id))
                DeleteSubActivity(sub);
            _db.DeleteAll(_db.Query(_db.InventoerStrukturs, x => x.LocalActivityID == id));
            _db.DeleteAll(_db.Query(_db.DokumentStrukturs, x => x.LocalActivityID == id));
            _db.DeleteAll(_db.Query(_db.UnderAktivitetStrukturs, x => x.LocalActivityID == id));
            _db.DeleteAll(_db.Query(_db.ForaeldreAktivitetStrukturs, x => x.LocalActivityId == id));
            _db.DeleteAll(_db.Query(_db.AktBSACSStrukturs, x => x.LocalActivityID == id));
            // When no activity row exists, this and the queries above match nothing and nothing is
            // removed.
            _db.DeleteAll(_db.Query(_db.AktivitetStrukturs, x => x.ID == id));
        }
    }
}
