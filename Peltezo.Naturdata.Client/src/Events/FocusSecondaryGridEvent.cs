/*
 * Prism event whose payload class is empty, so only the publish itself carries meaning.
 */
namespace Peltezo.Naturdata.Client.Events
{
    using Microsoft.Practices.Prism.Events;

    public class FocusSecondaryGridEventData{}
    public class FocusSecondaryGridEvent : CompositePresentationEvent<FocusSecondaryGridEventData>
    {
    }
}
