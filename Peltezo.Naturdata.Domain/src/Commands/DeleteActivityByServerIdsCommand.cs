/*
 * Carries server ids of activities to delete; commandId is only the command's own id and is not
 * used to find activities.
 */
using System;
using Peltezo.Naturdata.Domain.Commands;
using System.Collections.Generic;

namespace Peltezo.Naturdata.Domain.Commands
{
    public class DeleteActivityByServerIdsCommand: CommandBase
    {
        public IEnumerable<int> ServerIds { get; private set; }

        public DeleteActivityByServerIdsCommand(Guid commandId, IEnumerable<int> serverIds)
            : base(commandId)
        {
           ServerIds = serverIds;
        }
    }
}
