/*
 * Carries new note text for one sub-activity of the activity named by activityId.
 */
using System;

namespace Peltezo.Naturdata.Domain.Commands
{
    public class ChangeSubActivityNoteTextCommand:CommandBase
    {
        public ChangeSubActivityNoteTextCommand(Guid activityId, Guid subActivityId, string noteText):base(activityId)
        {
            // Only the sub-activity id is checked; a null or empty noteText is stored as given.
            if (subActivityId == Guid.Empty)
            {
                throw new ArgumentException("Entity Id must be a non-empty Guid.");
            }
            SubActivityId = subActivityId;
            NoteText = noteText;
        }

        public Guid SubActivityId { get; private set; }
        public string NoteText { get; private set; }
    }
}
