/*
 * A popup dialog exposes only a Guid for its instance.
 */
using System;

namespace Peltezo.Naturdata.Client.Infrastructure
{
    public interface IPopupDialog
    {
        Guid InstanceId { get; }
    }
}
