/*
 * Gives the Ellipsoid base fixed semi-major and semi-minor axes, so each instance represents the
 * same reference ellipsoid.
 */
using Dorsara.Gis;

namespace Dorsara.Gis.Ellipsoids
{
    public class Wgs84Ellipsoid : Ellipsoid
    {
        private const double C_SEMI_MAJOR_AXIS = 6378137;
        private const double C_SEMI_MINOR_AXIS = 6356752.3141;    
       
        public Wgs84Ellipsoid()
            : base(C_SEMI_MAJOR_AXIS, C_SEMI_MINOR_AXIS)
        {
        }
    }
}
