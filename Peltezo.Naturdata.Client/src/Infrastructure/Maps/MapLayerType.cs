/*
 * Six map layer kinds. Standardkort is zero and the rest follow in order.
 */
namespace Peltezo.Naturdata.Client.Infrastructure.Maps
{
    public enum MapLayerType
    {
        Standardkort = 0,
        DAIOnline,
        BaseOnline,
        BaseOffline,
        OrtoOnline,
        OrtoOffline,
    }
}
