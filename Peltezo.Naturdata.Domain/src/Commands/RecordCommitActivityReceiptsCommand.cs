/*
 * Carries a committed activity and the receipt structures to record for it; the handler copies the
 * activity's Id and Identifier into every receipt.
 */
using System;
using System.Collections.Generic;

namespace Peltezo.Naturdata.Domain.Commands
{
    public class RecordCommitActivityReceiptsCommand:CommandBase
    {
        public ActivityStructure ActivityStructure { get; private set; }

        public IEnumerable<ReceiptStructure> ReceiptStructures { get; private set; }

        /// <summary>
        /// dummyId only fills the base id; both other arguments are required and a null one gives
        /// ArgumentNullException, while an empty receipt list is allowed.
        /// </summary>
        public RecordCommitActivityReceiptsCommand(Guid dummyId, ActivityStructure activityStructure,
                                                   IEnumerable<ReceiptStructure> receiptStructures)
            : base(dummyId)
        {
            if(activityStructure == null)
            {
                throw new ArgumentNullException("activityStructure");
            }
            if(receiptStructures == null)
            {
                throw new ArgumentNullException("receiptStructures");
            }
            ActivityStructure = activityStructure;
            ReceiptStructures = receiptStructures;
        }
    }
}
