using System;
using System.Collections.Generic;

namespace Peltezo.Naturdata.Domain.Domain
{
    /// <summary>
    /// Encapsulates the result of CompletionCalculator
    /// </summary>
    public class CompletionCalculationResult
    {
        /// <summary>
        /// Returns true if the calculation indicates a complete activity/subactivity
        /// </summary>
        public bool Result { get; set; }
        /// <summary>
        /// Adds the a message to the this calculation result
        /// </summary>
        public List<string> Messages { get; private set; }

        /// <summary>
        /// Default constructor
        /// </summary>
        public CompletionCalculationResult()
        {
            Messages = new List<string>();
            Result = true;
        }

        /// <summary>
        /// Adds the the error message, and as a consequence sets the <see cref="Result"/> to false
        /// </summary>
        /// <param name="message"></param>
        public void AddErrorMessage(string message)
        {
            if (message == null)
            {
                throw new ArgumentNullException("message");
            }
            this.Result = false;
            this.Messages.Add(message);
        }
    }
}
