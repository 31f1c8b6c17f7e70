/*
 * Carries only the id of the document to delete.
 */
using System;

namespace Peltezo.Naturdata.Domain.Commands
{
    public class DocumentDeleteCommand : CommandBase
    {
        public DocumentDeleteCommand(Guid commandId)
            : base(commandId)
        {
            
        }
    }
}
