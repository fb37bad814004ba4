// Coordinate conversion (issue 2): Dorsara.Gis.Convert.ToEastingNorthing.
using Dorsara.Gis.Coordinates;
using Dorsara.Gis.Ellipsoids;
using Dorsara.Gis.Projections;
using Xunit;

namespace Dorsara.Tests
{
    public class GisTests
    {
        [Fact]
        public void OrdnanceSurveyWorkedExampleToTheMillimetre()
        {
            // 52°39'27.2531"N 1°43'4.5177"E on Airy 1830, British national grid.
            var latLong = new LatitudeLongitudeCoordinates(52 + 39 / 60.0 + 27.2531 / 3600, 1 + 43 / 60.0 + 4.5177 / 3600);

            EastingNorthingCoordinates en = Dorsara.Gis.Convert.ToEastingNorthing(new Airy1830Ellipsoid(), new BngProjection(), latLong);

            Assert.Equal(651409.903, en.Easting, 3);
            Assert.Equal(313177.270, en.Northing, 3);
        }

        [Theory]
        // Expected values from the Krüger n-series (to n^6) on the same WGS84 axes, an independent
        // formulation: Eiffel Tower (zone 31 N) and Sydney Opera House (zone 56 S).
        [InlineData(48.8583701, 2.2944813, 448250.599, 5411951.599)]
        [InlineData(-33.8567844, 151.2152967, 334900.234, 6252290.478)]
        public void Wgs84UtmNorthAndSouth(double latitude, double longitude, double easting, double northing)
        {
            EastingNorthingCoordinates en = Dorsara.Gis.Convert.ToEastingNorthing(new Wgs84Ellipsoid(), new UtmProjection(latitude, longitude), new LatitudeLongitudeCoordinates(latitude, longitude));

            Assert.InRange(en.Easting, easting - 0.002, easting + 0.002);
            Assert.InRange(en.Northing, northing - 0.002, northing + 0.002);
        }
    }
}
