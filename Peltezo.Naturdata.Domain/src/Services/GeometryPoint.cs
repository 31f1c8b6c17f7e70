/*
 * Mutable pair of double coordinates X and Y, with no behaviour.
 */
namespace Peltezo.Naturdata.Domain.Services
{
    public class GeometryPoint
    {
        public double X { get; set; }
        public double Y { get; set; }
    }
}
