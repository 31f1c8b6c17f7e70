/*
 * A plain settings bag for the activity list sort, the chosen programs, the last file-dialog
 * folder, the chosen inventors and an optional purpose.
 */
using System.Collections.Generic;
using System.ComponentModel;

namespace Peltezo.Naturdata.Client.Models
{
    public class UserPreference
    {
        public string ActivityListSortColumn { get; set; }
        public ListSortDirection ActivityListSortDirection { get; set; }
        public int ParentProgramIdentifier { get; set; }
        public int ChildProgramIdentifier { get; set; }
        public string LastFileDialogFolderPath { get; set; }
        /// <summary>
        /// No list is created here, so this stays null until it is assigned.
        /// </summary>
        public List<int> InventorIds { get; set; }
        public int? PurposeId { get; set; }
    }
}
