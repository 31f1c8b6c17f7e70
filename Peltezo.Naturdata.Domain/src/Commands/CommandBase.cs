/*
 * Base for commands. Each holds a Guid ID fixed at construction, and the constructor throws
 * ArgumentException for Guid.Empty, so no command has an empty ID.
 */
using System;

namespace Peltezo.Naturdata.Domain.Commands
{
    public abstract class CommandBase
    {
        private readonly Guid _commandId;

        protected CommandBase(Guid commandId)
        {
            if (commandId == Guid.Empty)
                throw new ArgumentException("The command ID cannot be an empty GUID.", "commandId");

            _commandId = commandId;
        }

        public Guid ID
        {
            get
            {
                return _commandId;
            }
        }
    }
}
