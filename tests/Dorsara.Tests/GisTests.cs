// Coordinate conversion: Dorsara.Gis.Convert.ToEastingNorthing.
using System;
using System.Globalization;
using System.IO;
using System.Threading;
using Dorsara.Gis;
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

        /// <summary>
        /// Faults: the correction file's numbers were read in the machine's culture, and the file
        /// was left open.
        /// </summary>
        [Fact]
        public void GridCorrectionReadsTheFileUnderADecimalCommaCultureAndClosesIt()
        {
            // The four corners of cell 412, 256 (records 179869, 179870, 180571, 180570).
            string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".csv");
            File.WriteAllText(file, "179868,411000,256000,1,1,1,1\n179869,412000,256000,100.5,-80.25,50.5,1\n179870,413000,256000,101.5,-80.25,50.5,1\n" +
                "180570,412000,257000,100.5,-79.25,50.5,1\n180571,413000,257000,101.5,-79.25,50.5,1\n");
            CultureInfo culture = Thread.CurrentThread.CurrentCulture;
            Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
            try
            {
                OSTN02Record record = new OSTN02Record(new EastingNorthingCoordinates(412250, 256500), 100, file);

                Assert.Equal(new[] { 412250 + 100.75, 256500 - 79.75, 100 - 50.5 }, new[] { record.Easting, record.Northing, record.Height });
                                // Mono refuses a file to an exclusive opener while another handle holds it.
                File.Open(file, FileMode.Open, FileAccess.ReadWrite, FileShare.None).Dispose();
            }
            finally
            {
                Thread.CurrentThread.CurrentCulture = culture;
                File.Delete(file);
            }
        }
    }
}
