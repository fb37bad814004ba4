/*
 * Hands the Ellipsoid base constant semi-major and semi-minor axis lengths, so all instances share
 * identical dimensions.
 */
using Dorsara.Gis;

namespace Dorsara.Gis.Ellipsoids
{
    public class Grs80Ellipsoid : Ellipsoid
    {

        private const double C_SEMI_MAJOR_AXIS = 6378137.0;
        private const double C_SEMI_MINOR_AXIS = 6356752.314;


        public Grs80Ellipsoid()
            : base(C_SEMI_MAJOR_AXIS, C_SEMI_MINOR_AXIS)
        {
        }
    }
}
