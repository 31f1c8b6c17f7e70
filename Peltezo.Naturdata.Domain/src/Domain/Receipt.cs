/*
 * Aggregate holding one result for an activity: the activity's local Guid and integer identifier
 * as passed in, plus a code, reason and detail copied from a ReceiptStructure. Only a null
 * structure is rejected, and the ids are not checked.
 */
using System;

namespace Peltezo.Naturdata.Domain.Domain
{
    public class Receipt : AggregateRoot
    {
        public Receipt(Guid id, Guid localActivityId, int activityIdentifier, ReceiptStructure receiptStructure) : base(id)
        {
            if (receiptStructure == null) throw new ArgumentNullException("receiptStructure");

            LocalActivityId = localActivityId;
            ActivityIdentifier = activityIdentifier;
            ResultCode = receiptStructure.ResultCode;
            ResultReason = receiptStructure.ResultReason;
            ResultDetail = receiptStructure.ResultDetail;
        }

        public Guid LocalActivityId { get; private set; }
        public int ActivityIdentifier { get; private set; }
        public int ResultCode { get; private set; }
        public string ResultReason { get; private set; }
        public string ResultDetail { get; private set; }
    }
}
