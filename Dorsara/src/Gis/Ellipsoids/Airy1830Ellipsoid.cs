/*
 * Passes fixed semi-major and semi-minor axis lengths to the Ellipsoid base, so every instance
 * describes the same ellipsoid.
 */
using Dorsara.Gis;

namespace Dorsara.Gis.Ellipsoids
{
    public  class Airy1830Ellipsoid : Ellipsoid 
    {
        private const double C_SEMI_MAJOR_AXIS = 6377563.3960;
        private const double C_SEMI_MINOR_AXIS = 6356256.910;


        public Airy1830Ellipsoid()
            : base(C_SEMI_MAJOR_AXIS, C_SEMI_MINOR_AXIS)
        {
        }
    }
}
