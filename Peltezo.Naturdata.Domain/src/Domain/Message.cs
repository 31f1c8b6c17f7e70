/*
 * Mutable message record with subject, content, optional start and end dates, update time and a
 * read flag.
 */
using System;

namespace Peltezo.Naturdata.Domain.Domain
{
    public class Message
    {
        public int Id { get; set; }
        public string Subject { get; set; }
        public string Content { get; set; }
        public DateTime? StartDate { get; set; }
        public DateTime? EndDate { get; set; }
        public DateTime UpdatedDate { get; set; }
        public bool Read { get; set; }

        public string StartDateStr
        {
            // Formats as day-month-year with dashes, or returns an empty string when there is no
            // start date.
            get { return StartDate.HasValue ? StartDate.Value.ToString("dd-MM-yyyy") : string.Empty; }
        }
    }
}
