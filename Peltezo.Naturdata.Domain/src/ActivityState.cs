/*
 * Activity states stored as plain integer codes and marked serializable; LocalActivity shares
 * All's value (0) and Message shares MessageList's value (5), so each pair cannot be told apart
 * once stored.
 */
using System;

namespace Peltezo.Naturdata.Domain
{
    [Serializable]
    public enum ActivityState
    {
        All = 0,
        Opened = 1,
        Closed = 2,
        Committed = 3,
        CommittedButChangedLocally = 4,
        [Obsolete("Vi håndterer altid beskeder lokalt - hvis en besked er ikke helt hentet ned, hentes den fuldt ud når den angives som læst, hvorefter den editeres og sendes op til server igen")]
        MessageList = 5,
        IsWorking = 6,
        LocalActivity = All,
        Message = MessageList
    }
}
