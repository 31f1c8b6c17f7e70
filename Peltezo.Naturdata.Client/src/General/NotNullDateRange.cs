/*
 * Holds a date range whose two ends are never null, filling a missing end from the other one or
 * from the local clock. The update methods return new instances and pull the other end along so
 * that the updated end does not cross it.
 */
using System;

namespace Peltezo.Naturdata.Client.General
{
    public class NotNullDateRange
    {
        public DateTime Start { get; private set; }

        public DateTime End { get; private set; }

        /// <summary>
        /// When only one bound is given, the range collapses to that single moment. With both null,
        /// each end reads DateTime.Now separately, so they can differ slightly. With both given, no
        /// order check is made.
        /// </summary>
        public NotNullDateRange(DateTime? start, DateTime? end)
        {
            if (start == null && end == null)
            {
                this.Start = DateTime.Now;
                this.End = DateTime.Now;
            }
            else if (start != null && end == null)
            {
                this.Start = start.Value;
                this.End = this.Start;
            }
            else if (start == null)
            {
                this.End = end.Value;
                this.Start = this.End;
            }
            else
            {
                this.Start = start.Value;
                this.End = end.Value;
            }
        }

        /// <summary>
        /// Example with a range from day 1 to day 5: UpdateStart(day 9) gives day 9 to day 9, and
        /// UpdateStart(null) collapses the range to day 5 through the constructor's null-start
        /// branch.
        /// </summary>
        public NotNullDateRange UpdateStart(DateTime? start)
        {
            if (start != null && start.Value > this.End)
            {
                return new NotNullDateRange(start, start.Value);
            }
            else
            {
                return new NotNullDateRange(start, this.End);
            }
        }

        /// <summary>
        /// This mirrors UpdateStart: an end before Start collapses the range onto the new end, and
        /// a null end collapses it onto Start.
        /// </summary>
        public NotNullDateRange UpdateEnd(DateTime? end)
        {
            if (end != null && end.Value < this.Start)
            {
                return new NotNullDateRange(end.Value, end);
            }
            else
            {
                return new NotNullDateRange(this.Start, end);
            }
        }
    }
}
