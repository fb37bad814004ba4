/*
 * Supplies the Projection base with fixed scale factor, easting, northing, origin latitude and
 * origin longitude constants for the British national grid.
 */
namespace Dorsara.Gis.Projections
{
    public class BngProjection : Projection
    {
        private const double SCALE_FACTOR = 0.9996012717;
        private const double E = 400000;
        private const double TO_LAT = 49;
        private const double TO_LONG = -2;
        private const double N = -100000;

        public BngProjection()
            : base(SCALE_FACTOR, E, N, TO_LAT, TO_LONG)
        {
        }
    }
}
