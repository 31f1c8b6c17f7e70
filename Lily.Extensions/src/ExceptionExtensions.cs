/*
 * Reduces an exception's message to its first line.
 */
using System;
using System.Linq;

namespace Lily.Extensions
{
    public static class ExceptionExtensions
    {
        public static string ShortMessage(this Exception exception)
        {
            if (string.IsNullOrWhiteSpace(exception.Message))
                return string.Empty;

            // Empty lines are skipped, so a message starting with a newline still yields its first
            // text line.
            return exception.Message.Split(new string[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries).FirstOrDefault();
        }
    }
}
