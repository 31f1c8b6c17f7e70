namespace Peltezo.Naturdata.Domain
{
    public enum OfflineMapType
    {
        Base = 1,
        Orto = 2
    }
}
