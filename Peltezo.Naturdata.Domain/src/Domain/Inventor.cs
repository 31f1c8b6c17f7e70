/*
 * Copies an inventor's structure into a read-only entity bound to one activity. The internal
 * constructor limits creation to this assembly and rejects a null structure or activity.
 */
using System;

namespace Peltezo.Naturdata.Domain.Domain
{
    public class Inventor : Entity<Guid>
    {
        internal Inventor(Guid id, InventorStructure inventorStructure, Activity activity) : base(id)
        {
            if (inventorStructure == null) throw new ArgumentNullException("inventorStructure");
            if (activity == null) throw new ArgumentNullException("activity");

            Identifier = inventorStructure.Identifier;
            DisplayName = inventorStructure.DisplayName;
            Email = inventorStructure.Email;
            FirstName = inventorStructure.FirstName;
            LastName = inventorStructure.LastName;
            Telephone = inventorStructure.Telephone;
            // Both the activity's Identifier and its Guid Id are copied once, so a later change on
            // the activity does not show up here.
            ActivityId = activity.Identifier;
            LocalActivityId = activity.Id;
        }

        public int Identifier { get; private set; }
        public string DisplayName { get; private set; }
        public string Email { get; private set; }
        public string FirstName { get; private set; }
        public string LastName { get; private set; }
        public string Telephone { get; private set; }
        public int ActivityId { get; private set; }
        public Guid LocalActivityId { get; private set; }
    }
}
