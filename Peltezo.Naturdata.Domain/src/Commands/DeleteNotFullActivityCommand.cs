/*
 * Carries only an id, which the handler deletes from the child activity repository.
 */
using System;
using Peltezo.Naturdata.Domain.Commands;

namespace Peltezo.Naturdata.Domain.Commands
{
    public class DeleteNotFullActivityCommand:CommandBase
    {

        public DeleteNotFullActivityCommand(Guid commandId)
            : base(commandId)
        {
        }

    }
}
