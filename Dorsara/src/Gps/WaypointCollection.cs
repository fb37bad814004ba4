/*
 * Keeps an ordered list of waypoints that can be enumerated and indexed, and serialises them as
 * one gpswaypoints element that wraps each waypoint's own XML in list order. Equality is pairwise
 * and order-sensitive, using Waypoint's position-only or full comparison. Errors from the list are
 * rethrown as InvalidDataException, and a null reference during serialisation is rethrown as
 * XmlException.
 */
using Dorsara;

using System;
using System.Xml;
using System.Text;
using System.Collections;

namespace Dorsara.Gps
{
    /// <summary>
    /// An ordered list of waypoints, serialised under a gpswaypoints root element.
    /// </summary>
    public class WaypointCollection : IEnumerable
    {
        #region Private Variables

        /// <summary>
        /// Elements are stored as object; only Add puts items in, and it takes a Waypoint, so the
        /// cast in the indexer succeeds for every element, including null.
        /// </summary>
        private ArrayList mcWaypoints;

        #endregion

        #region Const

        private const string XML_ROOT = "gpswaypoints";

        #endregion

        #region Constructors

        public WaypointCollection()
        {
            mcWaypoints = new ArrayList();
        }

        #endregion

        #region Public Methods

        public IEnumerator GetEnumerator()
        {
            // The enumerator walks the live list, so calling Add while a foreach over the
            // collection is running makes the next step throw InvalidOperationException.
            return mcWaypoints.GetEnumerator();
        }

        public void Add(Waypoint waypoint)
        {
            try
            {
                // The list accepts duplicates and null. A null entry later makes ToXml fail with
                // an XmlException, and it makes Equals throw when it is the other collection's
                // element.
                mcWaypoints.Add(waypoint);
            }
            catch (Exception exErr)
            {
                throw new InvalidDataException(exErr.Message, exErr);
            }
        }

        #endregion

        #region Read-only Public Properties

        public int Count
        {
            get
            {
                try
                {
                    return mcWaypoints.Count;
                }
                catch (Exception exErr)
                {
                    throw new InvalidDataException(exErr.Message, exErr);
                }
            }
        }

        public Waypoint this[int index]
        {
            get
            {
                try
                {
                    // An index outside 0 to Count-1 makes ArrayList throw
                    // ArgumentOutOfRangeException, which is rethrown here as InvalidDataException.
                    return (Waypoint)mcWaypoints[index];
                }
                catch (Exception exErr)
                {
                    throw new InvalidDataException(exErr.Message, exErr);
                }
            }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Each waypoint's XML inside a gpswaypoints root, in list order.
        /// </summary>
        public string ToXml()
        {
            // The root is built as plain text rather than through a DOM. This works because each
            // Waypoint.ToXml result is a bare element with no declaration. An empty collection
            // produces "<gpswaypoints></gpswaypoints>".
            StringBuilder csStringBuilder = new StringBuilder("");
            try
            {
                csStringBuilder.Append("<");
                csStringBuilder.Append(XML_ROOT);
                csStringBuilder.Append(">");

                foreach (Waypoint waypoint in mcWaypoints)
                {
                    csStringBuilder.Append(waypoint.ToXml());
                }

                csStringBuilder.Append("</");
                csStringBuilder.Append(XML_ROOT);
                csStringBuilder.Append(">");
            }
            catch (NullReferenceException exRef)
            {
                throw new XmlException(exRef.Message, exRef);
            }
            return csStringBuilder.ToString();
        }

        #endregion

        #region Object Methods

        /// <summary>
        /// Compares the waypoints pairwise in order with Waypoint's two-argument Equals, so with
        /// positionOnly true only their latitudes and longitudes count.
        /// </summary>
        public bool Equals(Object obj, bool positionOnly)
        {
            WaypointCollection csCollection2;
            try
            {
                if (obj == null || obj.GetType() != GetType())
                    return false;

                csCollection2 = (WaypointCollection)obj;
                int nCount1 = mcWaypoints.Count;
                int nCount2 = csCollection2.Count;

                // Collections of different lengths are unequal, and two empty collections are
                // equal.
                if (nCount1 != nCount2)
                    return false;

                for (int i = 0; i < nCount1; i++)
                {
                    // The other collection's element is the receiver, so a null there throws,
                    // while a null on this side just gives false. Order counts: [A, B] does not
                    // equal [B, A].
                    if (!csCollection2[i].Equals(mcWaypoints[i], positionOnly))
                    {
                        return false;
                    }
                }
            }
            catch
            {
                throw;
            }
            finally
            {
            }
            return true;
        }

        #endregion
    }
}
