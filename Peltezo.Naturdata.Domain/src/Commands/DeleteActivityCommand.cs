/*
 * Carries only the command ID, which CommandBase requires to be non-empty.
 */
using System;

namespace Peltezo.Naturdata.Domain.Commands
{
    public class DeleteActivityCommand : CommandBase
    {
        public DeleteActivityCommand(Guid commandId)
            : base(commandId)
        {
        }
    }
}
