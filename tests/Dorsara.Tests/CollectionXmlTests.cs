/*
 * Tests of the Dorsara.Gps collections' XML and DataSet exports. They rest on factory methods that
 * each return a new sample collection with fixed values. Round-trip tests write a collection or
 * object with ToXml, load the text into a new empty one with XmlLoad, and compare the two with
 * Equals, so Equals and the loaders must agree on every compared field. Further tests apply an
 * XSLT file on export, read tables and columns from ToDataSet, and check numeric precision, a
 * leading XML declaration, missing elements, a foreign culture, Equals(null) and hash codes after
 * changes. Because each factory call builds fresh objects, a loaded value can be compared with a
 * second, untouched copy.
 */
using System;
using System.IO;
using System.Data;
using System.Globalization;
using System.Threading;
using Dorsara.Gps;
using Xunit;

namespace Dorsara.Tests
{
    /// <summary>
    /// The data collections' XML export and import, XSLT on export, and DataSet
    /// export; then the faults found in the rules these rest on.
    /// </summary>
    public class CollectionXmlTests
    {
        /// <summary>
        /// Every field is set to a value other than its default, so a field lost in writing or
        /// loading changes the loaded waypoint. The comment is built from the identifier, e.g.
        /// "Comment HOME".
        /// </summary>
        static Waypoint NewWaypoint(string identifier, double latitude, double longitude)
        {
            return new Waypoint
            {
                Identifier = identifier, Comment = "Comment " + identifier, Latitude = latitude, Longitude = longitude,
                Altitude = 101.5f, Symbol = 18, Colour = 3, Display = 1, ProximityDistance = 50f, Class = 2,
                Subclass = "FF FF", Attributes = 0x60, PacketType = 1, Category = 4, TimeENRoute = 600,
                Temperature = 12.5f, Timestamp = 123456, City = "Leeds", RouteLinkIdentifier = "LINK"
            };
        }

        /// <summary>
        /// Route 7 has three waypoints. The latitudes 53.5, 53.625 and 53.75 and the longitudes
        /// -1.25, -1.375 and -1.5 are multiples of 1/8, which a double holds exactly, so they read
        /// back equal at any precision.
        /// </summary>
        static RouteCollection NewRoutes()
        {
            Route route = new Route { Number = 7, Identifier = "TO TOWN", Comment = "Morning walk" };
            route.Waypoints.Add(NewWaypoint("HOME", 53.5, -1.25));
            route.Waypoints.Add(NewWaypoint("BRIDGE", 53.625, -1.375));
            route.Waypoints.Add(NewWaypoint("TOWN", 53.75, -1.5));
            RouteCollection routes = new RouteCollection();
            routes.Add(route);
            return routes;
        }

        static TracklogCollection NewTracklogs()
        {
            Tracklog tracklog = new Tracklog { Identifier = "ACTIVE LOG", Colour = 5, Index = 2 };
            // i / 8.0 gives latitudes 53.5, 53.625 and 53.75 for i = 0, 1 and 2, again exact in a
            // double. Altitude and time step by one from 100 and 1000, and only the first point
            // starts a new track.
            for (int i = 0; i < 3; i++)
                tracklog.Trackpoints.Add(new Trackpoint { Latitude = 53.5 + i / 8.0, Longitude = -1.25, Altitude = 100 + i, Time = 1000 + i, NewTrack = i == 0 });
            TracklogCollection tracklogs = new TracklogCollection();
            tracklogs.Add(tracklog);
            return tracklogs;
        }

        /// <summary>
        /// One almanac whose float fields range from very small values such as 3.6e-12 to larger
        /// ones such as 5153.6, so both kinds pass through the text form.
        /// </summary>
        static AlmanacCollection NewAlmanacs()
        {
            AlmanacCollection almanacs = new AlmanacCollection();
            almanacs.Add(new Almanac
            {
                SatelliteId = 1, WeekNumber = 1015, Health = 0, ReferenceTime = 61440f, ClockCorrectionAF0 = 1.5e-5f,
                ClockCorrectionAF1 = 3.6e-12f, Eccentricity = 0.0047f, SqrRootSemiMajorAxis = 5153.6f, MeanAnomaly = -2.1f,
                Perigee = 0.83f, RightAscension = 1.2f, RightAscensionRate = -7.9e-9f, Inclination = 0.96f
            });
            return almanacs;
        }

        /// <summary>
        /// One flight book with every kind of field filled: times, positions, counts, floats, a
        /// boolean and names.
        /// </summary>
        static FlightBookCollection NewFlightBooks()
        {
            FlightBookCollection flightBooks = new FlightBookCollection();
            flightBooks.Add(new FlightBook
            {
                TakeoffTime = 1000, LandingTime = 4600, TakeoffLatitude = 53.875, TakeoffLongitude = -1.625,
                LandingLatitude = 51.5, LandingLongitude = -0.25, NightTime = 60, NumberOfLandings = 2,
                MaximumSpeed = 120.5f, MaximumAltitude = 2500f, Distance = 290.25f, CrossCountry = true,
                DepartureName = "Leeds", DepartureIdentity = "EGNM", ArrivalName = "London", ArrivalIdentity = "EGLC",
                AircraftId = "G-ABCD"
            });
            return flightBooks;
        }

        [Fact]
        public void CollectionsComeBackEqualAfterToXmlThenXmlLoad()
        {
            RouteCollection routes = NewRoutes();
            RouteCollection routesBack = new RouteCollection();
            // The collection loaded into is new and empty, so anything it holds afterwards came
            // from the XML.
            routesBack.XmlLoad(routes.ToXml());
            Assert.True(routes.Equals(routesBack));
            // Route equality compares waypoint positions only; every waypoint field comes back too.
            Assert.Equal(3, routesBack[0].Waypoints.Count);
            for (int i = 0; i < 3; i++)
                Assert.True(routes[0].Waypoints[i].Equals(routesBack[0].Waypoints[i]));

            TracklogCollection tracklogs = NewTracklogs();
            TracklogCollection tracklogsBack = new TracklogCollection();
            tracklogsBack.XmlLoad(tracklogs.ToXml());
            Assert.True(tracklogs.Equals(tracklogsBack));

            AlmanacCollection almanacs = NewAlmanacs();
            AlmanacCollection almanacsBack = new AlmanacCollection();
            almanacsBack.XmlLoad(almanacs.ToXml());
            Assert.True(almanacs.Equals(almanacsBack));

            FlightBookCollection flightBooks = NewFlightBooks();
            FlightBookCollection flightBooksBack = new FlightBookCollection();
            flightBooksBack.XmlLoad(flightBooks.ToXml());
            Assert.True(flightBooks.Equals(flightBooksBack));
        }

        [Fact]
        public void ToXmlWithStylesheetFileAppliesIt()
        {
            // A fresh file name under the temp folder; the finally block deletes it whether the
            // assertion passes or not.
            string xslt = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".xslt");
            File.WriteAllText(xslt,
                "<xsl:stylesheet version='1.0' xmlns:xsl='http://www.w3.org/1999/XSL/Transform'>" +
                "<xsl:output method='xml' omit-xml-declaration='yes'/>" +
                "<xsl:template match='/'><names><xsl:for-each select='//gpswaypoint'>" +
                "<n><xsl:value-of select='identifier'/></n></xsl:for-each></names></xsl:template>" +
                "</xsl:stylesheet>");
            try
            {
                // The stylesheet picks the identifier child of every gpswaypoint element. The
                // expected text therefore fixes those element names in ToXml's output and the
                // order HOME, BRIDGE, TOWN. With the declaration omitted, the result compares as a
                // plain string.
                Assert.Equal("<names><n>HOME</n><n>BRIDGE</n><n>TOWN</n></names>", NewRoutes().ToXml(xslt));
            }
            finally
            {
                File.Delete(xslt);
            }
        }

        [Fact]
        public void ToDataSetGivesOneRowPerItemWithTheValues()
        {
            DataSet routes = NewRoutes().ToDataSet();
            // The route row and its waypoint rows live in separate tables, Routes and Waypoints.
            Assert.Equal("TO TOWN", routes.Tables["Routes"].Rows[0]["Identifier"]);
            DataTable waypoints = routes.Tables["Waypoints"];
            Assert.Equal(new object[] { "HOME", "BRIDGE", "TOWN" }, new[] { waypoints.Rows[0]["Identifier"], waypoints.Rows[1]["Identifier"], waypoints.Rows[2]["Identifier"] });
            Assert.Equal(53.625, waypoints.Rows[1]["Latitude"]);
            // The boxed cell must be a short: Assert.Equal on object compares type too, so a
            // column of another integer type holding 18 would fail here and on the next line.
            Assert.Equal((short)18, waypoints.Rows[1]["Symbol"]);
            Assert.Equal((short)0x60, waypoints.Rows[1]["Attributes"]);
            Assert.Equal("Leeds", waypoints.Rows[1]["City"]);
            // GetChildRows("Waypoints") follows the data relation of that name, so the route row
            // must be linked to all three waypoint rows.
            Assert.Equal(3, routes.Tables["Routes"].Rows[0].GetChildRows("Waypoints").Length);

            DataSet tracklogs = NewTracklogs().ToDataSet();
            Assert.Equal(1, tracklogs.Tables["Tracklogs"].Rows.Count);
            Assert.Equal("ACTIVE LOG", tracklogs.Tables["Tracklogs"].Rows[0]["Identifier"]);
            Assert.Equal(3, tracklogs.Tables["Trackpoints"].Rows.Count);
            // Row 2 is the third point: 53.5 + 2 / 8.0 = 53.75.
            Assert.Equal(53.75, tracklogs.Tables["Trackpoints"].Rows[2]["Latitude"]);

            DataTable almanacs = NewAlmanacs().ToDataSet().Tables["Almanacs"];
            Assert.Equal(1, almanacs.Rows.Count);
            // Almanac and flight book columns are named with spaces, as in "Week Number" and
            // "SqrRoot SMAxis", and so is the table "Flight Books".
            Assert.Equal((short)1015, almanacs.Rows[0]["Week Number"]);
            // Compared with a float literal, so the column must hold a float and not a double.
            Assert.Equal(5153.6f, almanacs.Rows[0]["SqrRoot SMAxis"]);

            DataTable flightBooks = NewFlightBooks().ToDataSet().Tables["Flight Books"];
            Assert.Equal(1, flightBooks.Rows.Count);
            Assert.Equal("EGLC", flightBooks.Rows[0]["Arrival Identity"]);
            Assert.Equal(290.25f, flightBooks.Rows[0]["Distance"]);
        }

        /// <summary>
        /// Fault: doubles and floats were written with the default format, which keeps 15 (double)
        /// or 7 (float) digits, so a position converted from the receiver's semicircles or a float
        /// read from its records did not read back equal.
        /// </summary>
        [Fact]
        public void FullPrecisionNumbersSurviveTheXmlRoundTrip()
        {
            // 180 / 2147483648 is degrees per semicircle. The product has no short decimal form;
            // it is used for latitude and, divided by 40, for longitude.
            double latitude = 623456789 * (180.0 / 2147483648.0);   // semicircles to degrees
            Tracklog tracklog = new Tracklog();
            // A float with as many digits as a float holds, and a fix time with seconds, join the
            // two long doubles.
            tracklog.Trackpoints.Add(new Trackpoint { Latitude = latitude, Longitude = -latitude / 40, Altitude = 2777.67334f, FixDateTime = new DateTime(2026, 6, 1, 12, 30, 15) });
            TracklogCollection tracklogs = new TracklogCollection();
            tracklogs.Add(tracklog);
            TracklogCollection tracklogsBack = new TracklogCollection();
            tracklogsBack.XmlLoad(tracklogs.ToXml());
            Assert.True(tracklogs.Equals(tracklogsBack));
            // The point is compared on its own as well as through the collection's Equals.
            Assert.True(tracklog.Trackpoints[0].Equals(tracklogsBack[0].Trackpoints[0]));

            FlightBookCollection flightBooks = new FlightBookCollection();
            // A flight book's double and float fields get the same long values.
            flightBooks.Add(new FlightBook { TakeoffLatitude = latitude, MaximumSpeed = 2777.67334f });
            FlightBookCollection flightBooksBack = new FlightBookCollection();
            flightBooksBack.XmlLoad(flightBooks.ToXml());
            Assert.True(flightBooks.Equals(flightBooksBack));
        }

        /// <summary>
        /// Fault: XmlLoad took the document's first node for its root, so XML that began with a
        /// declaration loaded nothing, without an error.
        /// </summary>
        [Fact]
        public void XmlThatBeginsWithADeclarationLoads()
        {
            // A standard XML declaration is put before each ToXml result. Every collection and
            // single object below must load past it and come back equal to a freshly built copy.
            const string declaration = "<?xml version=\"1.0\" encoding=\"utf-8\"?>";
            RouteCollection routes = new RouteCollection();
            routes.XmlLoad(declaration + NewRoutes().ToXml());
            Assert.True(NewRoutes().Equals(routes));
            TracklogCollection tracklogs = new TracklogCollection();
            tracklogs.XmlLoad(declaration + NewTracklogs().ToXml());
            Assert.True(NewTracklogs().Equals(tracklogs));
            TrackpointCollection trackpoints = new TrackpointCollection();
            // A trackpoint collection is loaded from the points of a tracklog, written without
            // their tracklog.
            trackpoints.XmlLoad(declaration + NewTracklogs()[0].Trackpoints.ToXml());
            Assert.True(NewTracklogs()[0].Trackpoints.Equals(trackpoints));
            AlmanacCollection almanacs = new AlmanacCollection();
            almanacs.XmlLoad(declaration + NewAlmanacs().ToXml());
            Assert.True(NewAlmanacs().Equals(almanacs));
            FlightBookCollection flightBooks = new FlightBookCollection();
            flightBooks.XmlLoad(declaration + NewFlightBooks().ToXml());
            Assert.True(NewFlightBooks().Equals(flightBooks));

            Route route = new Route();
            route.XmlLoad(declaration + NewRoutes()[0].ToXml());
            Assert.True(NewRoutes()[0].Equals(route));
            Tracklog tracklog = new Tracklog();
            tracklog.XmlLoad(declaration + NewTracklogs()[0].ToXml());
            Assert.True(NewTracklogs()[0].Equals(tracklog));
            Trackpoint trackpoint = new Trackpoint();
            trackpoint.XmlLoad(declaration + NewTracklogs()[0].Trackpoints[1].ToXml());
            Assert.True(NewTracklogs()[0].Trackpoints[1].Equals(trackpoint));
            FlightBook flightBook = new FlightBook();
            flightBook.XmlLoad(declaration + NewFlightBooks()[0].ToXml());
            Assert.True(NewFlightBooks()[0].Equals(flightBook));
        }

        /// <summary>
        /// Fault: a missing element was read as an empty string, which the number and boolean
        /// readers could not convert, instead of as the default.
        /// </summary>
        [Fact]
        public void MissingElementsLoadAsTheDefault()
        {
            Route route = new Route();
            // Only identifiers are present. The route number and every waypoint field but the
            // identifier are missing.
            route.XmlLoad("<gpsroute><identifier>R</identifier><gpswaypoints><gpswaypoint><identifier>A</identifier></gpswaypoint></gpswaypoints></gpsroute>");
            Assert.Equal(0, route.Number);
            // The expected waypoint has its string fields as empty strings, not null, and every
            // other field at its default. Missing text therefore loads as "" and missing numbers
            // as zero.
            Assert.True(new Waypoint { Identifier = "A", Comment = "", Icon = "", Subclass = "", RouteLinkSubclass = "" }.Equals(route.Waypoints[0]));

            Tracklog tracklog = new Tracklog();
            tracklog.XmlLoad("<gpstracklog><identifier>T</identifier></gpstracklog>");
            // Colour and Index are boxed shorts, so the comparison checks their type as well as
            // zero; Display must be false.
            Assert.Equal(new object[] { "T", (short)0, false, (short)0 }, new object[] { tracklog.Identifier, tracklog.Colour, tracklog.Display, tracklog.Index });
        }

        /// <summary>
        /// Fault: the fix time was written and read in the machine's culture, so XML written under
        /// one culture did not load under another.
        /// </summary>
        [Fact]
        public void FixTimeWrittenUnderOneCultureLoadsUnderAnother()
        {
            // A fix time with seconds, so a part dropped or misread under another format changes
            // the value.
            Trackpoint point = new Trackpoint { Latitude = 53.5, FixDateTime = new DateTime(2026, 6, 1, 12, 30, 15) };
            CultureInfo culture = Thread.CurrentThread.CurrentCulture;
            string xml;
            // Only ToXml runs under German formats. The original culture comes back in finally,
            // before XmlLoad runs, so loading happens in the machine's culture and later tests are
            // unaffected.
            Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
            try
            {
                xml = point.ToXml();
            }
            finally
            {
                Thread.CurrentThread.CurrentCulture = culture;
            }
            Trackpoint back = new Trackpoint();
            back.XmlLoad(xml);
            Assert.True(point.Equals(back));
        }

        [Fact]
        public void EqualsWithNullIsFalse()
        {
            // One object of each listed kind, empty or built. Each must answer false for null, and
            // the Assert.All fails if any of them throws instead.
            object[] values = { new Position(), new Route(), new FlightBook(), new FlightBookCollection(), new ProductInfo(),
                new TrackpointCollection(), new TracklogCollection(), NewRoutes() };
            Assert.All(values, value => Assert.False(value.Equals(null)));
        }

        /// <summary>
        /// Fault: the hash was cached on first use and kept when the values it rests on changed,
        /// so objects that became equal hashed differently; a route's hash used its comment, which
        /// Equals ignores, and a product's threw before its name and description were set.
        /// </summary>
        [Fact]
        public void EqualObjectsHashAlikeAfterChanges()
        {
            // Each line gives a maker and one change to a value that Equals compares.
            // AssertHashFollows then checks that the changed, already hashed object still hashes
            // like a fresh one.
            AssertHashFollows(() => new Position { Latitude = 1.5, Longitude = 2.5 }, p => p.Latitude = 53.5);
            AssertHashFollows(() => new Trackpoint { Latitude = 1.5, Longitude = 2.5 }, p => p.Longitude = -1.25);
            AssertHashFollows(() => new Tracklog { Identifier = "B" }, t => t.Identifier = "ACTIVE LOG");
            AssertHashFollows(() => new Route { Identifier = "R", Number = 2, Comment = "B" }, r => r.Identifier = "ROUTE");
            AssertHashFollows(() => new FlightBook { TakeoffTime = 1000 }, f => f.LandingTime = 4600);
            AssertHashFollows(() => new ProductInfo { ProductName = "B", ProductDescription = "T" }, p => p.ProductName = "C");
            AssertHashFollows(() => new TrackpointCollection(), c => c.Add(new Trackpoint { Latitude = 53.5 }));
            AssertHashFollows(() => { TracklogCollection c = new TracklogCollection(); c.Add(new Tracklog { Identifier = "A" }); return c; }, c => c.Add(new Tracklog { Identifier = "T" }));
            // For an empty route collection, the change is loading the sample routes from their
            // XML.
            AssertHashFollows(() => new RouteCollection(), c => c.XmlLoad(NewRoutes().ToXml()));
            AssertHashFollows(() => new AlmanacCollection(), c => c.Add(new Almanac { SatelliteId = 3 }));
            AssertHashFollows(() => { FlightBookCollection c = new FlightBookCollection(); c.Add(new FlightBook { TakeoffTime = 2 }); return c; }, c => c.Add(new FlightBook { TakeoffTime = 5 }));

            // Two routes that differ only in Comment must hash alike.
            Assert.Equal(new Route { Identifier = "R", Comment = "One" }.GetHashCode(), new Route { Identifier = "R", Comment = "Two" }.GetHashCode());
            // Only that GetHashCode returns on a product with no name or description set is
            // checked; its value is not.
            new ProductInfo().GetHashCode();
        }

        /// <summary>
        /// Takes the hash of one object, applies change to it and to a fresh one, and checks that
        /// the two, now equal, hash alike.
        /// </summary>
        static void AssertHashFollows<T>(Func<T> make, Action<T> change)
        {
            T changed = make();
            // The hash is taken before the change, so a value cached on first use would be stale
            // afterwards.
            changed.GetHashCode();
            change(changed);
            // A second object made and changed the same way, but never hashed before the change.
            T fresh = make();
            change(fresh);
            // Equality is checked first, so a hash mismatch is reported only for objects that
            // really are equal.
            Assert.True(changed.Equals(fresh));
            Assert.Equal(fresh.GetHashCode(), changed.GetHashCode());
        }
    }
}
