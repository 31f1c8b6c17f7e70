/*
 * Read side of the local activities: whole activity structures by local or server id, the list
 * items the main window shows for a state and keyword, and the child activities of activities.
 * Names of statuses, authorities and inventors are filled in by the caller from the metadata.
 * IsWorking lists the activities not committed yet.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Peltezo.Naturdata.Domain;
using Peltezo.Naturdata.Domain.Models;
using Peltezo.Naturdata.Domain.ReadModelFacades;

namespace Peltezo.Naturdata.SqlDataAccess
{
    /// <summary>
    /// Each method opens its own object context and materializes its results before disposing it.
    /// </summary>
    public class ActivityReadModelFacade : ReadModelFacadeBase, IActivityReadModelFacade
    {
        public ActivityReadModelFacade(SqlObjectContextFactory factory) : base(factory)
        {
        }

        public ActivityStructure GetById(Guid id)
        {
            // Returns null when no row has that local id.
            return GetByIds(new[] { id }).FirstOrDefault();
        }

        public ActivityStructure GetById(int serverId)
        {
            // Matches on the server id AktivitetsID; if several rows share it, the first one the
            // database returns is used.
            return GetByIds(new[] { serverId }).FirstOrDefault();
        }

        public IEnumerable<ActivityStructure> GetByIds(IEnumerable<Guid> ids)
        {
            // The ids are listed once so that Contains can be sent as a set of values; the result
            // follows database order, not input order.
            var list = ids.ToList();
            using (var db = Factory.CreateObjectContext())
            {
                var store = new ActivityStore(db);
                // The first ToList loads the rows so store.Read runs in memory against the same
                // context; the last ToList runs it before the context is disposed.
                return db.AktivitetStrukturs.Where(a => list.Contains(a.ID)).ToList().Select(store.Read).ToList();
            }
        }

        public IEnumerable<ActivityStructure> GetByIds(IEnumerable<int> serverIds)
        {
            var list = serverIds.ToList();
            using (var db = Factory.CreateObjectContext())
            {
                var store = new ActivityStore(db);
                return db.AktivitetStrukturs.Where(a => list.Contains(a.AktivitetsID)).ToList().Select(store.Read).ToList();
            }
        }

        public IEnumerable<ActivityStructure> Search(SearchActivityOnViewCriterion criterion)
        {
            // Runs SearchCore, then reloads the full structures by local id in a second context;
            // keyword and state filtering come only from SearchCore.
            return GetByIds(SearchCore(criterion).Select(a => a.Id));
        }

        /// <summary>
        /// A null criterion throws; items come out in the order the activity rows were loaded.
        /// </summary>
        public IEnumerable<ActivityItemModel> SearchCore(SearchActivityOnViewCriterion criterion)
        {
            if (criterion == null) throw new ArgumentNullException("criterion");
            using (var db = Factory.CreateObjectContext())
            {
                // Every activity row is loaded, and the state is then filtered in memory on
                // LocalStatus.
                var rows = db.AktivitetStrukturs.ToList().Where(a => InState(a.LocalStatus(), criterion.ActivityState)).ToList();
                var ids = rows.Select(a => a.ID).ToList();
                var locationIds = rows.Select(a => a.LocalLokalitetID).Distinct().ToList();
                // Related rows are fetched once per table for all kept activities and grouped by
                // key, so building the items makes no further queries.
                var locations = db.LokalitetStrukturs.Where(l => locationIds.Contains(l.ID)).ToDictionary(l => l.ID);
                var mainAreas = db.LokalitetMainAreaStrukturs.Where(m => locationIds.Contains(m.LocalLokalitetID)).ToList().ToLookup(m => m.LocalLokalitetID);
                var inventors = db.InventoerStrukturs.Where(i => ids.Contains(i.LocalActivityID)).ToList().ToLookup(i => i.LocalActivityID);
                var documents = db.DokumentStrukturs.Where(d => ids.Contains(d.LocalActivityID)).Select(d => d.LocalActivityID).ToList().ToLookup(d => d);
                var parents = db.ForaeldreAktivitetStrukturs.Where(p => ids.Contains(p.LocalActivityId)).ToList().ToLookup(p => p.LocalActivityId);
                // The entry with the newest CommittedAt per activity wins; an activity with no
                // history has no entry.
                var lastCommits = db.ActivityCommitHistories.Where(h => ids.Contains(h.ActivityLocalId)).ToList()
                                    .GroupBy(h => h.ActivityLocalId).ToDictionary(g => g.Key, g => g.OrderByDescending(h => h.CommittedAt).First());
                var items = rows.Select(a =>
                {
                    LokalitetStruktur location;
                    // A missing location leaves location null, which gives a null LocationName.
                    locations.TryGetValue(a.LocalLokalitetID, out location);
                    ActivityCommitHistory lastCommit;
                    lastCommits.TryGetValue(a.ID, out lastCommit);
                    // A lookup returns an empty sequence for an absent key, so an activity with no
                    // parent row gets a null ParentProgramName.
                    var parent = parents[a.ID].FirstOrDefault();
                    // Two inventors named "A" and "B" give InventorNames "A, B". LastCommitError
                    // is true only when the newest attempt has error text, so an old failure
                    // followed by a success reads false.
                    var item = new ActivityItemModel
                    {
                        Id = a.ID,
                        ActivityId = a.AktivitetsID,
                        ParentProgramName = parent == null ? null : parent.ProgramName,
                        ProgramId = a.ProgramKodeID,
                        ProgramName = a.ProgramNavn,
                        AuthorityId = a.MyndighedsKode,
                        MainAreaIds = mainAreas[a.LocalLokalitetID].Select(m => m.MainAreaID).ToList(),
                        StartDate = a.StartDatoTid,
                        LocationName = location == null ? null : location.Name,
                        InventorIds = inventors[a.ID].Select(i => i.InventoerID).ToList(),
                        InventorNames = string.Join(", ", inventors[a.ID].Select(i => i.VistNavn)),
                        StatusId = a.StatusKode,
                        IsAlternative = a.IsAlternative,
                        IsCompleted = a.CompletionIndicator,
                        NumberOfDocuments = documents[a.ID].Count(),
                        LastCommitError = lastCommit != null && !string.IsNullOrEmpty(lastCommit.ErrorMessage),
                        LocalStatus = a.LocalStatus()
                    };
                    // The keyword test needs the built item, so rows that don't match become null
                    // and are dropped below.
                    return Matches(item, a, criterion.Keyword) ? item : null;
                });
                return items.Where(i => i != null).ToList();
            }
        }

        private static bool InState(LocalActivityStatus status, ActivityState state)
        {
            switch (state)
            {
                case ActivityState.All:
                    return true;
                case ActivityState.Opened:
                    return status == LocalActivityStatus.Opened;
                case ActivityState.Closed:
                    return status == LocalActivityStatus.Closed;
                case ActivityState.Committed:
                    return status == LocalActivityStatus.Committed;
                case ActivityState.CommittedButChangedLocally:
                    return status == LocalActivityStatus.CommittedButChangedLocally;
                case ActivityState.IsWorking:
                    // IsWorking covers both uncommitted statuses, Opened and Closed.
                    return status == LocalActivityStatus.Opened || status == LocalActivityStatus.Closed;
                default:
                    // A state not listed here matches no activity.
                    return false;
            }
        }

        private static bool Matches(ActivityItemModel item, AktivitetStruktur row, string keyword)
        {
            if (string.IsNullOrWhiteSpace(keyword))
                return true;
            // ActivityId is formatted without culture, so the keyword "123" matches activities 123
            // and 41234 as a substring.
            var texts = new[] { item.ProgramName, item.LocationName, item.InventorNames, item.ParentProgramName, row.JournalID, row.BemaerkningTekst, item.ActivityId.ToString(CultureInfo.InvariantCulture) };
            // The keyword is trimmed and compared ignoring case; a blank keyword has already
            // matched every item above.
            return texts.Any(t => t != null && t.IndexOf(keyword.Trim(), StringComparison.OrdinalIgnoreCase) >= 0);
        }

        public IEnumerable<ChildActivityItemModel> GetChildActivities(IEnumerable<Guid> parentIds)
        {
            var list = parentIds.ToList();
            using (var db = Factory.CreateObjectContext())
            {
                // Parents are keyed by local id so each child can get its parent's server id and
                // program name.
                var parents = db.AktivitetStrukturs.Where(a => list.Contains(a.ID)).ToList().ToDictionary(a => a.ID);
                return WithLocalCopies(db, db.UnderAktivitetStrukturs.Where(u => list.Contains(u.LocalActivityID)).ToList()).Select(u => new ChildActivityItemModel
                {
                    Id = u.ID,
                    ParentActivityId = parents[u.LocalActivityID].AktivitetsID,
                    ParentProgramName = parents[u.LocalActivityID].ProgramNavn,
                    ActivityId = u.UnderActivityId,
                    ProgramId = u.ProgramId,
                    StartDate = u.StartDateTime,
                    StatusId = u.StatusId,
                    LocationName = u.StedNavn,
                    LocalChildActivityId = u.LocalUnderActivityID,
                    LocalActivityId = u.LocalActivityID
                }).ToList();
            }
        }

        public bool Exists(int id)
        {
            using (var db = Factory.CreateObjectContext())
                return db.AktivitetStrukturs.Any(a => a.AktivitetsID == id);
        }

        public bool Exists(IEnumerable<int> ids)
        {
            var list = ids.ToList();
            // An empty list answers false without opening a context.
            if (list.Count == 0)
                return false;
            using (var db = Factory.CreateObjectContext())
                return db.AktivitetStrukturs.Any(a => list.Contains(a.AktivitetsID));
        }
    }
}
