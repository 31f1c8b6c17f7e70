/*
 * Carries the new core data of one activity, identified by the id passed to the base class, for
 * ActivityCommandHandlers to apply through ChangeCoreData.
 */
using System;
using System.Collections.Generic;


namespace Peltezo.Naturdata.Domain.Commands
{
    public class ChangeActivityCoreDataCommand:CommandBase
    {
        /// <summary>
        /// The command's own copy of the inventors, so later changes to the caller's sequence don't
        /// reach it.
        /// </summary>
        private readonly List<InventorStructure> _inventors;
        public DateTime StartDate { get; private set; }
        public DateTime? EndDate { get; private set; }
        public string JournalId { get; private set; }
        /// <summary>
        /// Unlike the other properties, this one has a public setter and can be changed after
        /// construction.
        /// </summary>
        public int? PurposeId { get; set; }
        public string NoteText { get; private set; }
        public IEnumerable<InventorStructure> Inventors { get { return _inventors; } }

        public ChangeActivityCoreDataCommand(Guid commandId,
                                             DateTime startDate,
                                             DateTime? endDate,
                                             string journalId,
                                             IEnumerable<InventorStructure> inventors,
                                             int? purposeId,
                                             string noteText):base(commandId)
        {
            StartDate = startDate;
            EndDate = endDate;
            JournalId = journalId;
            PurposeId = purposeId;
            NoteText = noteText;
            // A null inventors argument leaves the list empty rather than null, so Inventors never
            // returns null.
            _inventors = new List<InventorStructure>();
            if(inventors != null)
            {
                _inventors.AddRange(inventors);
            }
        }
    }
}
