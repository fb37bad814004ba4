/*
 * Checks that each NMEA sentence class turns one checksummed line into typed properties: the
 * standard GGA, GLL and BOD sentences, a set of proprietary ones, and a BOD line whose checksum no
 * longer matches. Each sentence is parsed by its constructor alone, so properties are read
 * straight after construction with no other call in between. Floating-point values are compared
 * rounded to the given number of decimal places, not exactly.
 */
using System;
using Dorsara.Gps;
using Dorsara.Gps.Nmea;
using Xunit;

namespace Dorsara.Tests
{
    /// <summary>
    /// NMEA sentences parse a well-formed line into their fields, and a wrong
    /// checksum raises the library's checksum error. Checksums are the XOR of the characters
    /// between '$' and '*'.
    /// </summary>
    public class NmeaTests
    {
        [Fact]
        public void StandardSentencesParseIntoTheirFields()
        {
            // A negative geoid separation, as over much of the southern hemisphere.
            var gga = new SentenceGga("$GPGGA,123519,4807.038,N,01131.000,E,1,08,0.9,545.4,M,-34.2,M,,*64");
            // The hhmmss field 123519 becomes 12:35:19; only the time of day is compared, as the
            // sentence carries no date field.
            Assert.Equal(new TimeSpan(12, 35, 19), gga.Utc.TimeOfDay);
            // Latitude 4807.038 is degrees then minutes: 48 + 7.038/60 = 48.1173, and N keeps it
            // positive.
            Assert.Equal(48.1173, gga.Latitude, 9);
            Assert.Equal(11 + 31.0 / 60, gga.Longitude, 9);
            Assert.Equal(SentenceGga.GgaQuality.NonDgpsFix, gga.GpsQuality);
            Assert.Equal(8, gga.SatellitesInView);
            Assert.Equal(0.9, gga.HorizontalDilution, 9);
            Assert.Equal(545.4, gga.AntennaAltitude, 9);
            Assert.Equal(-34.2, gga.GeoidalHeight, 9);

            var gll = new SentenceGll("$GPGLL,4916.45,N,12311.12,W,225444,A*31");
            Assert.Equal(49 + 16.45 / 60, gll.Latitude, 9);
            // A W hemisphere makes the longitude negative, so 12311.12 becomes -(123 + 11.12/60).
            Assert.Equal(-(123 + 11.12 / 60), gll.Longitude, 9);
            Assert.Equal(new TimeSpan(22, 54, 44), gll.Utc.TimeOfDay);
            // The trailing A status is what sets DataValid.
            Assert.True(gll.DataValid);

            var bod = new SentenceBod("$GPBOD,099.3,T,105.6,M,POINTB,POINTA*45");
            Assert.Equal(99.3, bod.BearingDegreesTrue, 9);
            Assert.Equal(105.6, bod.BearingDegreesMagnetic, 9);
            Assert.Equal("POINTB", bod.ToWaypoint);
            Assert.Equal("POINTA", bod.FromWaypoint);
        }

        [Fact]
        public void ProprietarySentencesParseIntoTheirFields()
        {
            var rmc = new SentencePgRmc("$PGRMC,A,218.9,100,6378137.000,298.257223563,0.0,0.0,0.0,A,3,10,2,4,30*40");
            Assert.Equal(SentencePgRmc.PgRmcFixMode.Automatic, rmc.FixMode);
            Assert.Equal(218.9, rmc.Altitude, 9);
            Assert.Equal("WORLD GEODETIC SYSTEM 1984", rmc.EarthDatum);
            Assert.Equal(6378137.0, rmc.UedSemiMajorAxis, 6);
            Assert.Equal(298.257223563, rmc.UedInverseFlatteningFactor, 9);
            Assert.Equal(SentencePgRmc.PgRmcDifferentialMode.Automatic, rmc.DifferentialMode);
            Assert.Equal(3, rmc.BaudRate);
            Assert.Equal(SentencePgRmc.PgRmcFilterMode.TimeConstant, rmc.FilterMode);
            Assert.Equal(10, rmc.FilterTimeConstant);
            Assert.Equal(SentencePgRmc.PgRmcPulseMode.OneHertz, rmc.PpsMode);
            Assert.Equal(100, rmc.PulseLength);
            Assert.Equal(30, rmc.DeadReckoningValidTime);

            var rme = new SentencePgRme("$PGRME,15.0,M,45.0,M,25.0,M*1C");
            Assert.Equal(new[] { 15.0, 45.0, 25.0 }, new[] { rme.EstimatedHpe, rme.EstimatedVpe, rme.OverallSphericalEpe });

            Assert.Equal("WGS 84", new SentencePgRmm("$PGRMM,WGS 84*06").ActiveDatum);

            var rmz = new SentencePgRmz("$PGRMZ,246,f,3*1B");
            Assert.Equal(246, rmz.Altitude, 9);
            Assert.Equal(SentencePgRmz.PgRmzPositionFix.GpsAltitude, rmz.PositionFix);

            var alm = new SentencePmgnAlm("$PMGNALM,31,1,01,1015,00,3C5E,0E,05A8,0D4B,A10CF5,1E1A88,0EA91E,64D8E1,0051,0003*44");
            // The expected values show fields read in two bases: TotalMessages through WeekNumber
            // as decimal (1015 stays 1015), and the fields from Eccentricity on as hexadecimal
            // (3C5E becomes 0x3C5E, 0051 becomes 0x51).
            Assert.Equal(new[] { 31, 1, 1, 1015, 0, 0x3C5E, 0x0E, 0x05A8, 0x0D4B, 0xA10CF5, 0x1E1A88, 0x0EA91E, 0x64D8E1, 0x51, 3 },
                new[] { alm.TotalMessages, alm.MessageNumber, alm.SatelliteId, alm.WeekNumber, alm.Health, alm.Eccentricity,
                        alm.ReferenceTime, alm.InclinationAngle, alm.RightAscensionRate, alm.RootOfSemiMajorAxis, alm.Perigee,
                        alm.LongitudeOfAscensionNode, alm.MeanAnomaly, alm.ClockCorrectionF0, alm.ClockCorrectionF1 });
        }

        /// <summary>
        /// Every field is otherwise valid, so the throw can only come from checksum verification,
        /// which happens during construction before any property can be read.
        /// </summary>
        [Fact]
        public void WrongChecksumRaisesChecksumError()
        {
            // The BOD line above with its checksum changed from 45 to 46.
            Assert.Throws<ChecksumException>(() => new SentenceBod("$GPBOD,099.3,T,105.6,M,POINTB,POINTA*46"));
        }
    }
}
