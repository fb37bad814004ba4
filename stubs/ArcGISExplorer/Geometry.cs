/*
 * Stand-in for the host program's ESRI.ArcGISExplorer.Geometry namespace: the geometry base, a
 * point made from latitude and longitude with a settable Z, a polyline built point by point, and
 * the WGS 1984 geographic coordinate system the add-in names.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace ESRI.ArcGISExplorer.Geometry
{
    /// <summary>
    /// A shape that a note can draw.
    /// </summary>
    public abstract class Geometry
    {
    }

    /// <summary>
    /// A point: X is the longitude and Y the latitude in its coordinate system, Z the height.
    /// </summary>
    public class Point : Geometry
    {
        #region Private Members

        private double m_x;
        private double m_y;
        private double m_z;
        private CoordinateSystem m_coordinateSystem;

        #endregion

        #region Public Properties

        /// <summary>
        /// The longitude.
        /// </summary>
        public double X
        {
            get { return m_x; }
        }

        /// <summary>
        /// The latitude.
        /// </summary>
        public double Y
        {
            get { return m_y; }
        }

        /// <summary>
        /// The height; 0 until set.
        /// </summary>
        public double Z
        {
            get { return m_z; }
            set { m_z = value; }
        }

        /// <summary>
        /// The coordinate system X and Y are given in.
        /// </summary>
        public CoordinateSystem CoordinateSystem
        {
            get { return m_coordinateSystem; }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// A point at latitude, longitude (degrees) in coordinateSystem.
        /// </summary>
        public static Point CreateFromLatitudeLongitude(double latitude, double longitude, CoordinateSystem coordinateSystem)
        {
            Point point = new Point();
            point.m_x = longitude;
            point.m_y = latitude;
            point.m_coordinateSystem = coordinateSystem;
            return point;
        }

        #endregion
    }

    /// <summary>
    /// A line through points in the order they were added.
    /// </summary>
    public class Polyline : Geometry
    {
        #region Private Members

        private List<Point> m_points = new List<Point>();

        #endregion

        #region Public Properties

        /// <summary>
        /// The points of the line, in order.
        /// </summary>
        public ReadOnlyCollection<Point> Points
        {
            get { return m_points.AsReadOnly(); }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Appends point to the end of the line.
        /// </summary>
        public void AddPoint(Point point)
        {
            m_points.Add(point);
        }

        #endregion
    }

    /// <summary>
    /// A coordinate system, known by name.
    /// </summary>
    public class CoordinateSystem
    {
        #region Private Members

        private string m_name;

        #endregion

        #region Constructors

        private CoordinateSystem(string name)
        {
            m_name = name;
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// The system's name, e.g. "WGS 1984".
        /// </summary>
        public string Name
        {
            get { return m_name; }
        }

        #endregion

        #region Stock Systems

        /// <summary>
        /// Geographic (latitude/longitude) systems.
        /// </summary>
        public static class GeographicCoordinateSystems
        {
            /// <summary>
            /// World-wide systems.
            /// </summary>
            public static class World
            {
                /// <summary>
                /// WGS 1984, the datum of GPS positions.
                /// </summary>
                public static CoordinateSystem WGS1984
                {
                    get { return new CoordinateSystem("WGS 1984"); }
                }
            }
        }

        #endregion
    }
}
