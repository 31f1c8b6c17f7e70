/*
 * Region kinds; Sogn equals Division (1) and MunicipalityKode equals Border (2).
 */
namespace Peltezo.Naturdata.Domain
{
    public enum RegionType
    {
        Division = 1,
        Border = 2,
        Area = 3,
        Sogn = Division,
        MunicipalityKode = Border
    }
}
