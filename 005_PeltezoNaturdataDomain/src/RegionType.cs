namespace Peltezo.Naturdata.Domain
{
    public enum RegionType
    {
        Division = 1,
        Border = 2
    }
}
