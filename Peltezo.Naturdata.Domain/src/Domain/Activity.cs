/*
 * Domain aggregate for an activity, built by copying an ActivityStructure into properties and into
 * owned sub-activities, inventors, documents, child activities, a parent link and BSACS entries.
 * The activity definition is kept so that completion can be computed on demand by
 * ActivityCompletionCalculator together with an IVisibleByValueRepository. LocalStatus combines
 * that result with the committed flag and UpdatedAt. The public Change methods find a sub-activity
 * by its Guid Id and forward the change to it. The internal Add methods reject the same instance
 * twice. Equality uses Identifier once it is nonzero and entity identity otherwise.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Peltezo.Naturdata.Domain.Domain.Location;
using Peltezo.Naturdata.Domain.Exceptions;
using Peltezo.Naturdata.Domain.Impl;
using Peltezo.Naturdata.Domain.Metadata;

namespace Peltezo.Naturdata.Domain.Domain
{
    public class Activity : AggregateRoot
    {
        /// <summary>
        /// Never null after construction, because the constructor throws on a null location and the
        /// setter is private; LocationIdentifier and LocalLocationIdentifier rely on this and read
        /// it without a null check.
        /// </summary>
        public Location.Location Location { get; private set; }
        public int LocationIdentifier { get { return Location.Identifier; } }
        public Guid LocalLocationIdentifier { get { return Location.Id; } }
        public int Identifier { get; private set; }
        public string NoteText { get; private set; }
        public int? ParentId { get; private set; }
        public string JournalIdentifier { get; private set; }
        public int AuthorityCode { get; private set; }
        public string CreatedByName { get; private set; }
        public int ProgramCodeIdentifier { get; private set; }
        public string ProgramName { get; private set; }
        public DateTime? LastUpdated { get; private set; }
        public string LastEditedByName { get; private set; }
        /// <summary>
        /// Null means open-ended; ChangeCoreData enforces start-before-end only when the stored end
        /// value is non-null.
        /// </summary>
        public DateTime? EndDateTime { get; private set; }
        public DateTime StartDateTime { get; private set; }
        public int StatusCode { get; private set; }
        public Guid LocalGUID { get; private set; }
        /// <summary>
        /// Set only by ChangeCoreData, to the local clock time; once it has a value, a committed
        /// and complete activity reports CommittedButChangedLocally instead of Committed.
        /// </summary>
        public DateTime? UpdatedAt { get; private set; }
        public int? PurposeId { get; set; }
        public int? SourceId { get; set; }
        public bool? IsAlternative { get; set; }

        /// <summary>
        /// Kept from construction for the activity-level completion check; each sub-activity is
        /// checked against its own SubActivityDefinitionStructure instead.
        /// </summary>
        private readonly ActivityDefinitionStructure _activityDefinitionStructure;
        public IEnumerable<SubActivity> SubActivities { get { return _subActivities; } }
        public ParentActivity ParentActivity { get { return _parentActivity; } }
        private ParentActivity _parentActivity;
        private readonly List<SubActivity> _subActivities;
        public IEnumerable<Inventor> Inventors { get { return _inventors; } }
        private readonly List<Inventor> _inventors;
        public IEnumerable<Document> Documents { get { return _documents; } }
        private readonly List<Document> _documents;
        public IEnumerable<ChildActivity> UnderActivities { get { return _underActivities; } }
        private readonly List<ChildActivity> _underActivities;
        public IEnumerable<ActivityBSACS> BSACSs { get { return _bsacss; } }
        public readonly List<ActivityBSACS> _bsacss;

        /// <summary>
        /// Throws ArgumentNullException for a null definition, location or subLocations map before
        /// any property is set. The sub-location map and the definition are passed only to
        /// ToSubActivities, and NoteText is cut to 1500 characters by TrimNoteText.
        /// </summary>
        internal Activity(Guid aggregateRootId, ActivityStructure activityStructure, Location.Location location, IDictionary<Guid, Location.Location> subLocations, ActivityDefinitionStructure activityDefinitionStructure)
            : base(aggregateRootId)
        {
            if (activityDefinitionStructure == null)
            {
                throw new ArgumentNullException("activityDefinitionStructure");
            }
            if (location == null)
            {
                throw new ArgumentNullException("location");
            }
            if (subLocations == null)
            {
                throw new ArgumentNullException("subLocations");
            }
            if (activityDefinitionStructure == null)
            {
                throw new ArgumentNullException("activityDefinitionStructure");
            }

            Identifier = activityStructure.Identifier;
            NoteText = TrimNoteText(activityStructure.NoteText);
            ParentId = activityStructure.ParentId.ZeroAsNull();
            JournalIdentifier = activityStructure.JournalNumber;
            AuthorityCode = activityStructure.AuthorityId;
            CreatedByName = activityStructure.CreatedByName;
            ProgramCodeIdentifier = activityStructure.ProgramId;
            ProgramName = activityStructure.ProgramName;
            LastUpdated = activityStructure.LastUpdated.MinAsNull();
            LastEditedByName = activityStructure.LastEditedByName;
            EndDateTime = activityStructure.EndDateTime.MinAsNull();
            StartDateTime = activityStructure.StartDateTime;
            StatusCode = activityStructure.StatusCode;
            LocalGUID = activityStructure.LocalGUID;
            Location = location;
            PurposeId = activityStructure.PurposeId;
            SourceId = activityStructure.SourceId;
            IsAlternative = activityStructure.IsAlternative;
            _activityDefinitionStructure = activityDefinitionStructure;
            // Documents and child activities are assigned from the return values of their
            // conversion calls. The sub-activity and inventor lists are instead created empty
            // here, and ToSubActivities and ToInventors receive this activity, with their return
            // values not kept.
            _subActivities = new List<SubActivity>();
            activityStructure.SubActivityStructures.ToSubActivities(this, subLocations, _activityDefinitionStructure);
            _parentActivity = activityStructure.ParentActivity.ToParentActivity();
            _inventors = new List<Inventor>();
            activityStructure.InventorStructures.ToInventors(this);
            _documents = activityStructure.DocumentStructures.ToDocuments(this);
            _underActivities = activityStructure.ChildActivityStructures.ToChildActivities(this);
            _bsacss = activityStructure.BSACSs.ToBSACSs();
        }

        /// <summary>
        /// Calculates the activity and subactivities completionindicators. Shouldnt be called on a new activity since most of the things needed for activity completion is
        /// in the definition.
        /// </summary>
        /// <returns>true if activity and all its subactivities are complete.</returns>
        public bool CompletionIndicator(IVisibleByValueRepository vbvRepository)
        {
            // Besides returning the result, this call writes CompletionIndicator on every
            // sub-activity, so it changes state; LocalStatus triggers it too.
            if (vbvRepository == null)
            {
                throw new ArgumentNullException("vbvRepository");
            }
            // One calculator is shared by the activity and every sub-activity. Each check gets a
            // fresh CompletionCalculationResult, which starts as true and becomes false only when
            // an error message is added.
            var calculator = new ActivityCompletionCalculator();
            var activityCompletionResult = new CompletionCalculationResult();
            calculator.CalculateActivityCompletion(this, _activityDefinitionStructure, vbvRepository, activityCompletionResult);
            var ret = activityCompletionResult.Result;

            // ForEach visits every element and &= does not short-circuit, so each sub-activity's
            // flag is recalculated and stored even after an earlier failure. Example: activity
            // true and subs true, false, true give false, with all three flags updated. With no
            // sub-activities, the activity-level result is returned alone.
            _subActivities.ForEach(sub =>
            {
                var completionResult = new CompletionCalculationResult();
                calculator.CalculateSubActivityCompletion(this, sub, sub.SubActivityDefinitionStructure, vbvRepository, completionResult);
                sub.CompletionIndicator = completionResult.Result;
                ret &= sub.CompletionIndicator;
            });

            return ret;
        }

        public bool CommittedIndicator
        {
            // An Identifier of 0 or less counts as not committed; 0 is also the value at which
            // Equals and GetHashCode fall back to entity identity.
            get { return Identifier > 0; }
        }

        /// <summary>
        /// Recomputes completion on each call, updating sub-activity flags as a side effect.
        /// Committed and complete gives Committed, or CommittedButChangedLocally when UpdatedAt is
        /// set. Complete with Identifier &lt;= 0 gives Closed. Any incomplete activity gives
        /// Opened, even if it is committed.
        /// </summary>
        public LocalActivityStatus LocalStatus(IVisibleByValueRepository vbvRepository)
        {
            if (vbvRepository == null)
            {
                throw new ArgumentNullException("vbvRepository");
            }
            var completed = CompletionIndicator(vbvRepository);
            if (CommittedIndicator && completed)
            {
                return UpdatedAt.HasValue ? LocalActivityStatus.CommittedButChangedLocally : LocalActivityStatus.Committed;
            }
            else if (completed)
            {
                return LocalActivityStatus.Closed;
            }
            else
            {
                return LocalActivityStatus.Opened;
            }
        }

        /// <summary>
        /// Add a sub activity to element of this activity. Throws exception if the input subactivity already exists in this activity.
        /// </summary>
        /// <param name="subActivity">The sub activity to add.</param>
        internal void AddSubActivity(SubActivity subActivity, SubActivityDefinitionStructure subActivityDefinitionStructure)
        {
            if (subActivity == null)
            {
                throw new ArgumentNullException("subActivity");
            }
            if (subActivityDefinitionStructure == null)
            {
                throw new ArgumentNullException("subActivityDefinitionStructure");
            }
            // Duplicates are detected by reference only, so a different SubActivity object with
            // the same Id is not rejected by this check.
            if (_subActivities.Exists(sub => ReferenceEquals(sub, subActivity)))
            {
                throw new InvalidOperationException("The input sub activity already exists in this activity");
            }
            // A definition that does not allow multiples accepts only one sub-activity. Example:
            // definition 7 with MultiIndicator false and one existing sub for 7 throws; with
            // MultiIndicator true, any number may be added.
            if (!subActivityDefinitionStructure.MultiIndicator && _subActivities.Exists(sub => sub.SubActivityDefinitionIdentifier == subActivityDefinitionStructure.Id))
            {
                throw new InvalidOperationException("Multiple sub activities are added for a definition which doesn't allow multi. DefId: " + subActivityDefinitionStructure.Id);
            }
            _subActivities.Add(subActivity);
        }


        /// <summary>
        /// Add a sub activity to element of this activity. Throws exception if the input subactivity already exists in this activity or if no location is found when required in the definition
        /// </summary>
        /// <param name="subActivityStructure">The sub activity to add.</param>
        internal void AddSubActivity(SubActivityStructure subActivityStructure, Location.Location location, SubActivityDefinitionStructure subActivityDefinitionStructure)
        {
            if (subActivityStructure == null)
            {
                throw new ArgumentNullException("subActivityStructure");
            }
            // An empty structure Id is replaced by a fresh Guid, so the new sub-activity gets a
            // generated entity id instead of Guid.Empty.
            var subActivity = new SubActivity(subActivityStructure.Id == Guid.Empty ? Guid.NewGuid() : subActivityStructure.Id, subActivityStructure, this, subActivityDefinitionStructure);
            if (_subActivities.Exists(sub => ReferenceEquals(sub, subActivity)))
            {
                throw new InvalidOperationException("The input sub activity already exists in this activity");
            }
            // A definition may be geographically located without requiring a location. In that
            // case a missing location is replaced by a new LocationStructure and Location that
            // share one new ID, and this writes into the caller's subActivityStructure. If that
            // location has neither a name nor a WKT shape, the ignore-location-required flag is
            // set on both the structure and the new sub-activity.
            if (location == null && subActivityDefinitionStructure.IsLocationRequired == false && subActivityDefinitionStructure.GeographicallyLocatedIndicator)
            {
                if (location == null)
                {
                    subActivityStructure.Location = new LocationStructure();
                    subActivityStructure.Location.ID = Guid.NewGuid();
                    location = new Location.Location(subActivityStructure.Location.ID, subActivityStructure.Location);
                }
                if (string.IsNullOrEmpty(location.Name) && string.IsNullOrEmpty(location.ShapeWkt))
                {
                    subActivityStructure.IsIgnoreLocationRequired = true;
                    subActivity.ChangeIgnoreLocationRequired(true);
                }
            }
            // Runs after the generated location is created, so that location passes because its Id
            // matches the structure's. Otherwise, a structure that names a location needs a passed
            // location with the same Id, else InvalidOperationException. With no structure
            // location, a null location is accepted and set as is.
            if (subActivityStructure.Location != null)
            {
                if (location == null || location.Id != subActivityStructure.Location.ID)
                {
                    throw new InvalidOperationException("This SubActivity requires a location but none is found nor valid.");
                }
            }
            subActivity.SetLocation(location);
            // The duplicate and multi-instance checks happen in the other overload, after the
            // location has already been set on the new sub-activity.
            AddSubActivity(subActivity, subActivityDefinitionStructure);
        }

        /// <summary>
        /// The public sub-activity operations look up by Guid Id with FirstOrDefault and throw
        /// InvalidOperationException when nothing matches, so an unknown Id is never silently
        /// ignored.
        /// </summary>
        public void ChangeSubActivityNoteText(Guid subActivityId, string noteText)
        {
            var subActivity = _subActivities.FirstOrDefault(sub => sub.Id == subActivityId);
            if (subActivity == null)
            {
                throw new InvalidOperationException("SubActivity not found. SubActivityId: " + subActivityId);
            }
            subActivity.ChangeNoteText(noteText);
        }

        public void ChangeIgnoreLocationRequired(Guid subActivityId, bool isIgnoreLocationRequired)
        {
            var subActivity = _subActivities.FirstOrDefault(sub => sub.Id == subActivityId);
            if (subActivity == null)
            {
                throw new InvalidOperationException("SubActivity not found. SubActivityId: " + subActivityId);
            }
            subActivity.ChangeIgnoreLocationRequired(isIgnoreLocationRequired);
        }

        /// <summary>
        /// Only the structure's Id is used to find the target; how its other contents are applied
        /// is left to SubActivity.ChangeRegs.
        /// </summary>
        public void ChangeSubActivityRegs(SubActivityStructure subActivityStructure)
        {
            if (subActivityStructure == null)
            {
                throw new ArgumentNullException("subActivityStructure");
            }
            var subActivity = _subActivities.FirstOrDefault(sub => sub.Id == subActivityStructure.Id);
            if (subActivity == null)
            {
                throw new InvalidOperationException("SubActivity not found. SubActivityId: " + subActivityStructure.Id);
            }
            subActivity.ChangeRegs(subActivityStructure);
        }


        /// <summary>
        /// Remove a sub activity, no exception thrown if sub activity doesnt exist
        /// </summary>
        /// <param name="subActivity">Sub activity to remove</param>
        internal void RemoveSubActivity(SubActivity subActivity)
        {
            if (subActivity == null)
            {
                throw new ArgumentNullException("subActivity");
            }
            // List.Remove returns quietly when the item is absent and removes only the first
            // matching element.
            _subActivities.Remove(subActivity);
        }

        public void AddLocationToSubActivity(Guid subActivityId, Location.Location location)
        {
            var subActivity = _subActivities.FirstOrDefault(s => s.Id == subActivityId);
            if (subActivity == null)
            {
                throw new InvalidOperationException("SubActivity not found. Id: " + subActivityId);
            }
            subActivity.SetLocation(location);
        }

        /// <summary>
        /// All validation runs before any field changes, so a rejected call leaves the activity
        /// untouched.
        /// </summary>
        public void ChangeCoreData(DateTime startDate, DateTime? endDate, string journalId, IEnumerable<InventorStructure> inventors, int? purposeId, string noteText)
        {
            if (inventors == null)
            {
                throw new ArgumentNullException("inventors");
            }
            // A lifted comparison with null is false, so a null stored end date always passes. A
            // start later than a non-null end throws DomainEntityStateValidationException, and
            // equal start and end are accepted.
            if (startDate > endDate.MinAsNull())
            {
                throw new DomainEntityStateValidationException("StartDate must be before EndDate.");
            }
            StartDateTime = startDate;
            EndDateTime = endDate.MinAsNull();
            JournalIdentifier = journalId;
            PurposeId = purposeId;
            NoteText = TrimNoteText(noteText);
            // Stamping UpdatedAt is what turns a committed, complete activity into
            // CommittedButChangedLocally in LocalStatus.
            UpdatedAt = DateTime.Now;
            // Inventors are replaced, not merged: the list is cleared and each entry goes through
            // AddInventor(InventorStructure), which generates a Guid for entries whose Id is
            // empty.
            _inventors.Clear();
            foreach (var inventor in inventors)
            {
                AddInventor(inventor);
            }
        }

        public void PutUnderAuthority(int authorityId)
        {
            // Authority can be fixed once. While AuthorityCode is 0 or negative, any value is
            // accepted; after that, only the same value. Example: 0 then 12 succeeds, 12 then 12
            // succeeds, 12 then 15 throws.
            if (this.AuthorityCode > 0 && this.AuthorityCode != authorityId)
            {
                throw new InvalidOperationException("Cannot change authority code");
            }
            this.AuthorityCode = authorityId;
        }

        internal void AddInventor(InventorStructure inventorStructure)
        {
            if (inventorStructure == null)
            {
                throw new ArgumentNullException("inventorStructure");
            }
            var newInventor = new Inventor(inventorStructure.Id == Guid.Empty ? Guid.NewGuid() : inventorStructure.Id, inventorStructure, this);
            AddInventor(newInventor);
        }

        internal void AddInventor(Inventor inventor)
        {
            if (inventor == null)
            {
                throw new ArgumentNullException("inventor");
            }
            // Only the same object is rejected; another Inventor with equal data is still added.
            if (_inventors.Exists(sub => ReferenceEquals(sub, inventor)))
            {
                throw new InvalidOperationException("The input inventor already exists in this activity");
            }
            _inventors.Add(inventor);
        }

        public override bool Equals(object obj)
        {
            // When the other activity has a nonzero Identifier, only Identifiers are compared. Two
            // separate objects for the same stored activity are therefore equal, and an instance
            // with Identifier 0 never equals a stored one. Every other case uses base entity
            // equality.
            var o = obj as Activity;
            if (o != null && o.Identifier != 0)
            {
                return this.Identifier == o.Identifier;
            }
            return base.Equals(obj);     // use entity equals if identifier = 0 (for local only)
        }

        public override int GetHashCode()
        {
            // Hashes on Identifier exactly when Equals compares Identifiers, so equal stored
            // activities hash alike in dictionaries and sets.
            if (this.Identifier != 0)
            {
                return this.Identifier.GetHashCode();
            }
            return base.GetHashCode();   // use entity equals if identifier = 0 (for local only)
        }

        public void ChangeStatusCode(int statusCode)
        {
            // The code is stored without any range or transition check.
            this.StatusCode = statusCode;
        }

        private static string TrimNoteText(string noteText)
        {
            // Text shorter than 1500 characters and null are returned unchanged, and longer text
            // keeps its first 1500 characters; example: 2000 characters become 1500, and exactly
            // 1500 stay the same.
            const int maxLength = 1500;
            return noteText == null || noteText.Length < maxLength ? noteText : noteText.Substring(0, maxLength);
        }

        public void ChangeParentActivity(ParentActivity parentActivity)
        {
            // Replaces the parent link as given; null is accepted.
            _parentActivity = parentActivity;
        }
    }
}
