/*
 * Holds one waypoint's receiver data and converts it to and from XML, with equality and hashing
 * keyed on position. ToXml writes each property, except the projected X/Y, as a child element
 * under a gpswaypoint root, and XmlLoad reads the same element names back by XPath, so the two
 * constant lists must stay in step. Latitude and Longitude are the only fields behind the hash,
 * and their setters clear the cached value, so the hash follows the position. Equals can compare
 * position only or every property except X/Y. WaypointCollection joins the XML of several
 * waypoints into one document.
 */
using System;
using System.Xml;
using System.Globalization;

namespace Dorsara.Gps
{

	/// <summary>
	/// A named position held by a GPS receiver, on its own or as a point of a route.
	/// </summary>
	[Serializable()]
	public class Waypoint : DataObjectBase
	{
		#region Private Members

		/// <summary>
		/// -1 means the hash has not been computed yet.
		/// </summary>
		private int m_hashCode = -1;

		/// <summary>
		/// Projected coordinates, set only through the internal X and Y properties; they are
		/// neither serialised nor compared.
		/// </summary>
		private double m_y;
		private double m_x;

		/// <summary>
		/// Only the X and Y setters write this field, and they only set it to true; nothing in this
		/// class sets it back to false.
		/// </summary>
		internal bool Transformed = false;

		/// <summary>
		/// Latitude and longitude are the only fields that feed GetHashCode.
		/// </summary>
		private double m_latitude;
		private double m_longitude;
		private float m_altitude;
		private float m_depth;
		private float m_proximityDistance;
		private float m_temperature;
		private int m_timestamp;
		private short m_symbol;
		private int m_colour;
		private byte m_display;
		private short m_proximityIndex;
		private byte m_class;
		private byte m_attributes;
		private byte m_packetType;
		private short m_category;
		private byte m_routeLinkClass;
		private int m_timeENRoute;
		/// <summary>
		/// These two values are still written to XML, read back and compared like any other field.
		/// </summary>
		private int m_unused1;
		private int m_unused2;

		/// <summary>
		/// String fields start empty rather than null, so two newly constructed waypoints compare
		/// equal and ToXml succeeds until a caller stores null in one.
		/// </summary>
		private string m_identifier = "";
		private string m_comment = "";
		private string m_icon = "";
		private string m_subclass = "";
		private string m_routeLinkSubclass = "";
		private string m_link = "";
		private string m_state = "";
		private string m_country = "";
		private string m_city = "";
		private string m_address = "";
		private string m_facility = "";
		private string m_crossroad = "";
		private string m_routeLinkIdentifier = "";

		#endregion


		#region Public Properties

		/// <summary>
		/// Latitude in decimal degrees, north positive.
		/// </summary>
		public double Latitude
		{
			get {return m_latitude;}
			// Clearing the cache here means the next GetHashCode call uses the new position
			// instead of a stale value.
			set {m_latitude = value; m_hashCode = -1;}
		}

		/// <summary>
		/// Longitude in decimal degrees, east positive.
		/// </summary>
		public double Longitude
		{
			get {return m_longitude;}
			set {m_longitude = value; m_hashCode = -1;}
		}

		/// <summary>
		/// Projected easting; setting it marks the waypoint as transformed.
		/// </summary>
		internal double X
		{
			get {return m_x;}
			set {m_x = value; Transformed = true;}
		}

		/// <summary>
		/// Projected northing; setting it marks the waypoint as transformed.
		/// </summary>
		internal double Y
		{
			get {return m_y;}
			set {m_y = value; Transformed = true;}
		}

		/// <summary>
		/// The waypoint's name.
		/// </summary>
		public string Identifier
		{
			get {return m_identifier;}
			set {m_identifier = value;}
		}

		public string Comment
		{
			get {return m_comment;}
			set {m_comment = value;}
		}

		public string Icon
		{
			get {return m_icon;}
			set {m_icon = value;}
		}

		/// <summary>
		/// Altitude in metres.
		/// </summary>
		public float Altitude
		{
			get {return m_altitude;}
			set {m_altitude = value;}
		}

		/// <summary>
		/// Depth in metres.
		/// </summary>
		public float Depth
		{
			get {return m_depth;}
			set {m_depth = value;}
		}

		/// <summary>
		/// Proximity distance in metres.
		/// </summary>
		public float ProximityDistance
		{
			get {return m_proximityDistance;}
			set {m_proximityDistance = value;}
		}

		/// <summary>
		/// Temperature in degrees Celsius.
		/// </summary>
		public float Temperature
		{
			get {return m_temperature;}
			set {m_temperature = value;}
		}

		/// <summary>
		/// Creation time as the receiver gives it, in seconds.
		/// </summary>
		public int Timestamp
		{
			get {return m_timestamp;}
			set {m_timestamp = value;}
		}

		public short Symbol
		{
			get {return m_symbol;}
			set {m_symbol = value;}
		}

		public int Colour
		{
			get {return m_colour;}
			set {m_colour = value;}
		}

		public byte Display
		{
			get {return m_display;}
			set {m_display = value;}
		}

		public short ProximityIndex
		{
			get {return m_proximityIndex;}
			set {m_proximityIndex = value;}
		}

		public byte Class
		{
			get {return m_class;}
			set {m_class = value;}
		}

		public string Subclass
		{
			get {return m_subclass;}
			set {m_subclass = value;}
		}

		public byte Attributes
		{
			get {return m_attributes;}
			set {m_attributes = value;}
		}

		/// <summary>
		/// The receiver's data type of the record the waypoint came from.
		/// </summary>
		public byte PacketType
		{
			get {return m_packetType;}
			set {m_packetType = value;}
		}

		public short Category
		{
			get {return m_category;}
			set {m_category = value;}
		}

		/// <summary>
		/// Estimated time en route, in seconds.
		/// </summary>
		public int TimeENRoute
		{
			get {return m_timeENRoute;}
			set {m_timeENRoute = value;}
		}

		public int Unused1
		{
			get {return m_unused1;}
			set {m_unused1 = value;}
		}

		public int Unused2
		{
			get {return m_unused2;}
			set {m_unused2 = value;}
		}

		public string Link
		{
			get {return m_link;}
			set {m_link = value;}
		}

		public string State
		{
			get {return m_state;}
			set {m_state = value;}
		}

		public string Country
		{
			get {return m_country;}
			set {m_country = value;}
		}

		public string City
		{
			get {return m_city;}
			set {m_city = value;}
		}

		public string Address
		{
			get {return m_address;}
			set {m_address = value;}
		}

		public string Facility
		{
			get {return m_facility;}
			set {m_facility = value;}
		}

		public string Crossroad
		{
			get {return m_crossroad;}
			set {m_crossroad = value;}
		}

		public string RouteLinkIdentifier
		{
			get {return m_routeLinkIdentifier;}
			set {m_routeLinkIdentifier = value;}
		}

		public byte RouteLinkClass
		{
			get {return m_routeLinkClass;}
			set {m_routeLinkClass = value;}
		}

		public string RouteLinkSubclass
		{
			get {return m_routeLinkSubclass;}
			set {m_routeLinkSubclass = value;}
		}

		#endregion


		#region XML Conversion

		/// <summary>
		/// X and Y have no element here, so they are lost on an XML round trip.
		/// </summary>
		private const string XML_ROOT = "gpswaypoint";
		private const string XML_IDENTIFIER = "identifier";
		private const string XML_COMMENT = "comment";
		private const string XML_ICON = "icon";
		private const string XML_LATITUDE = "latitude";
		private const string XML_LONGITUDE = "longitude";
		private const string XML_ALTITUDE = "altitude";
		private const string XML_DEPTH = "depth";
		private const string XML_PROXIMITY_DISTANCE = "proximitydistance";
		private const string XML_TEMPERATURE = "temperature";
		private const string XML_TIMESTAMP = "timestamp";
		private const string XML_SYMBOL = "symbol";
		private const string XML_COLOUR = "colour";
		private const string XML_DISPLAY = "display";
		private const string XML_PROXIMITY_INDEX = "proximityindex";
		private const string XML_CLASS = "class";
		private const string XML_SUBCLASS = "subclass";
		private const string XML_ATTRIBUTES = "attributes";
		private const string XML_PACKET_TYPE = "packettype";
		private const string XML_CATEGORY = "category";
		private const string XML_TIME_EN_ROUTE = "timeenroute";
		private const string XML_UNUSED1 = "unused1";
		private const string XML_UNUSED2 = "unused2";
		private const string XML_LINK = "link";
		private const string XML_STATE = "state";
		private const string XML_COUNTRY = "country";
		private const string XML_CITY = "city";
		private const string XML_ADDRESS = "address";
		private const string XML_FACILITY = "facility";
		private const string XML_CROSSROAD = "crossroad";
		private const string XML_ROUTE_LINK_IDENTIFIER = "routelinkidentifier";
		private const string XML_ROUTE_LINK_CLASS = "routelinkclass";
		private const string XML_ROUTE_LINK_SUBCLASS = "routelinksubclass";

		/// <summary>
		/// Serializes this object as an XML string
		/// </summary>
		public String ToXml()
		{
			XmlDocument doc = new XmlDocument();

			XmlElement root = null;
			try
			{
				root = doc.CreateElement(XML_ROOT);
				doc.AppendChild(root);

				// Numbers use the invariant culture; text is written as CDATA, as in Route. A null
				// string property throws here and is reported as an XmlException.
				this.AddXMLNode(root, XML_IDENTIFIER, this.Identifier, true);
				this.AddXMLNode(root, XML_COMMENT, this.Comment, true);
				this.AddXMLNode(root, XML_ICON, this.Icon, true);
				// "R" keeps enough digits for the value to read back bit for bit; this matters
				// because Equals compares with exact ==, so any rounding would make a reloaded
				// waypoint differ from its source.
				this.AddXMLNode(root, XML_LATITUDE, this.Latitude.ToString("R", CultureInfo.InvariantCulture), false);
				this.AddXMLNode(root, XML_LONGITUDE, this.Longitude.ToString("R", CultureInfo.InvariantCulture), false);
				this.AddXMLNode(root, XML_ALTITUDE, this.Altitude.ToString("R", CultureInfo.InvariantCulture), false);
				this.AddXMLNode(root, XML_DEPTH, this.Depth.ToString("R", CultureInfo.InvariantCulture), false);
				this.AddXMLNode(root, XML_PROXIMITY_DISTANCE, this.ProximityDistance.ToString("R", CultureInfo.InvariantCulture), false);
				this.AddXMLNode(root, XML_TEMPERATURE, this.Temperature.ToString("R", CultureInfo.InvariantCulture), false);
				// Integral values go through the invariant culture too, so a negative value such
				// as -5 is written with the plain '-' sign whatever the machine's locale.
				this.AddXMLNode(root, XML_TIMESTAMP, this.Timestamp.ToString(CultureInfo.InvariantCulture), false);
				this.AddXMLNode(root, XML_SYMBOL, this.Symbol.ToString(CultureInfo.InvariantCulture), false);
				this.AddXMLNode(root, XML_COLOUR, this.Colour.ToString(CultureInfo.InvariantCulture), false);
				this.AddXMLNode(root, XML_DISPLAY, this.Display.ToString(CultureInfo.InvariantCulture), false);
				this.AddXMLNode(root, XML_PROXIMITY_INDEX, this.ProximityIndex.ToString(CultureInfo.InvariantCulture), false);
				this.AddXMLNode(root, XML_CLASS, this.Class.ToString(CultureInfo.InvariantCulture), false);
				this.AddXMLNode(root, XML_SUBCLASS, this.Subclass, true);
				this.AddXMLNode(root, XML_ATTRIBUTES, this.Attributes.ToString(CultureInfo.InvariantCulture), false);
				this.AddXMLNode(root, XML_PACKET_TYPE, this.PacketType.ToString(CultureInfo.InvariantCulture), false);
				this.AddXMLNode(root, XML_CATEGORY, this.Category.ToString(CultureInfo.InvariantCulture), false);
				this.AddXMLNode(root, XML_TIME_EN_ROUTE, this.TimeENRoute.ToString(CultureInfo.InvariantCulture), false);
				this.AddXMLNode(root, XML_UNUSED1, this.Unused1.ToString(CultureInfo.InvariantCulture), false);
				this.AddXMLNode(root, XML_UNUSED2, this.Unused2.ToString(CultureInfo.InvariantCulture), false);
				this.AddXMLNode(root, XML_LINK, this.Link, true);
				this.AddXMLNode(root, XML_STATE, this.State, true);
				this.AddXMLNode(root, XML_COUNTRY, this.Country, true);
				this.AddXMLNode(root, XML_CITY, this.City, true);
				this.AddXMLNode(root, XML_ADDRESS, this.Address, true);
				this.AddXMLNode(root, XML_FACILITY, this.Facility, true);
				this.AddXMLNode(root, XML_CROSSROAD, this.Crossroad, true);
				this.AddXMLNode(root, XML_ROUTE_LINK_IDENTIFIER, this.RouteLinkIdentifier, true);
				this.AddXMLNode(root, XML_ROUTE_LINK_CLASS, this.RouteLinkClass.ToString(CultureInfo.InvariantCulture), false);
				this.AddXMLNode(root, XML_ROUTE_LINK_SUBCLASS, this.RouteLinkSubclass, true);
			}
			catch (System.NullReferenceException fnx)
			{
				// Callers see a single exception type for serialisation failures; the
				// NullReferenceException is kept as the inner exception. Other exception types are
				// not caught here and pass through unchanged.
				throw new XmlException(fnx.Message, fnx);
			}

			// The document holds only the root element and no XML declaration, so the text can be
			// placed directly inside the gpswaypoints element that WaypointCollection.ToXml
			// builds.
			return doc.OuterXml;
		}

		/// <summary>
		/// Deserializes this object from serialized XML data.
		/// </summary>
		public void XmlLoad(String xml)
		{
			String xPath = "";

			XmlDocument doc = new XmlDocument();
			// With no resolver, LoadXml does not fetch external DTDs or entities referenced by the
			// input; only the text that was passed in is read.
			doc.XmlResolver = null;
			try	
			{
				// Malformed text makes LoadXml throw an XmlException, which is not caught here and
				// reaches the caller before any property has been changed.
				doc.LoadXml(xml);
				// Input whose root element is not the expected one is ignored silently and leaves
				// every field unchanged; a missing element reads as 0 or "".
				if (doc.DocumentElement.Name == XML_ROOT)
				{
					// For the latitude element this builds the path "//gpswaypoint/latitude". The
					// leading "//" searches the whole document, and because the root element has
					// just been checked, it selects the children of that root.
					xPath = "//" + XML_ROOT + "/";

					// Properties are assigned one by one in this order; if a read throws partway
					// through, the properties already assigned keep their new values and the rest
					// keep their old ones.
					this.Identifier = this.ReadXMLNodeAsString(doc, xPath + XML_IDENTIFIER);
					this.Comment = this.ReadXMLNodeAsString(doc, xPath + XML_COMMENT);
					this.Icon = this.ReadXMLNodeAsString(doc, xPath + XML_ICON);
					// Assigning through the property rather than the field also clears the cached
					// hash, so the loaded position is hashed.
					this.Latitude = this.ReadXMLNodeAsDouble(doc, xPath + XML_LATITUDE);
					this.Longitude = this.ReadXMLNodeAsDouble(doc, xPath + XML_LONGITUDE);
					this.Altitude = this.ReadXMLNodeAsSingle(doc, xPath + XML_ALTITUDE);
					this.Depth = this.ReadXMLNodeAsSingle(doc, xPath + XML_DEPTH);
					this.ProximityDistance = this.ReadXMLNodeAsSingle(doc, xPath + XML_PROXIMITY_DISTANCE);
					this.Temperature = this.ReadXMLNodeAsSingle(doc, xPath + XML_TEMPERATURE);
					this.Timestamp = this.ReadXMLNodeAsInteger(doc, xPath + XML_TIMESTAMP);
					this.Symbol = this.ReadXMLNodeAsShort(doc, xPath + XML_SYMBOL);
					this.Colour = this.ReadXMLNodeAsInteger(doc, xPath + XML_COLOUR);
					this.Display = this.ReadXMLNodeAsByte(doc, xPath + XML_DISPLAY);
					this.ProximityIndex = this.ReadXMLNodeAsShort(doc, xPath + XML_PROXIMITY_INDEX);
					this.Class = this.ReadXMLNodeAsByte(doc, xPath + XML_CLASS);
					this.Subclass = this.ReadXMLNodeAsString(doc, xPath + XML_SUBCLASS);
					this.Attributes = this.ReadXMLNodeAsByte(doc, xPath + XML_ATTRIBUTES);
					this.PacketType = this.ReadXMLNodeAsByte(doc, xPath + XML_PACKET_TYPE);
					this.Category = this.ReadXMLNodeAsShort(doc, xPath + XML_CATEGORY);
					this.TimeENRoute = this.ReadXMLNodeAsInteger(doc, xPath + XML_TIME_EN_ROUTE);
					this.Unused1 = this.ReadXMLNodeAsInteger(doc, xPath + XML_UNUSED1);
					this.Unused2 = this.ReadXMLNodeAsInteger(doc, xPath + XML_UNUSED2);
					this.Link = this.ReadXMLNodeAsString(doc, xPath + XML_LINK);
					this.State = this.ReadXMLNodeAsString(doc, xPath + XML_STATE);
					this.Country = this.ReadXMLNodeAsString(doc, xPath + XML_COUNTRY);
					this.City = this.ReadXMLNodeAsString(doc, xPath + XML_CITY);
					this.Address = this.ReadXMLNodeAsString(doc, xPath + XML_ADDRESS);
					this.Facility = this.ReadXMLNodeAsString(doc, xPath + XML_FACILITY);
					this.Crossroad = this.ReadXMLNodeAsString(doc, xPath + XML_CROSSROAD);
					this.RouteLinkIdentifier = this.ReadXMLNodeAsString(doc, xPath + XML_ROUTE_LINK_IDENTIFIER);
					this.RouteLinkClass = this.ReadXMLNodeAsByte(doc, xPath + XML_ROUTE_LINK_CLASS);
					this.RouteLinkSubclass = this.ReadXMLNodeAsString(doc, xPath + XML_ROUTE_LINK_SUBCLASS);
				}
			}
			catch (System.NullReferenceException fnx)
			{
				throw new XmlException(fnx.Message, fnx);
			}
		}

		#endregion

		/// <summary>
		/// Returns true if the objects being compared hold the same data (this also checks datatype).
		/// </summary>
		public override bool Equals(object obj)
		{
			// With the full comparison, a difference in any property other than X and Y makes two
			// waypoints unequal, even when they share a position.
			return Equals(obj, false);
		}

		/// <summary>
		/// Returns true if the objects being compared have the same lat/lon position.
		/// (this also checks datatype) 
		/// If positionOnly = false, ALL DATA is compared.
		/// </summary>
		public bool Equals(object obj, bool positionOnly)
		{
			try
			{
				// Exact type match, so a subclass instance never equals a base Waypoint.
				if (obj == null || obj.GetType() != this.GetType())
					return false;

				// The cast cannot fail, because the exact runtime type was checked just above.
				Waypoint wp = (Waypoint)obj;

				// lat / lon test
				if (wp.Latitude != this.Latitude)
					return false;
				if (wp.Longitude != this.Longitude)
					return false;

				if (!positionOnly) 
				{
					// X/Y are not part of the full comparison.
					if (wp.Identifier != this.Identifier) return false;
					if (wp.Comment != this.Comment) return false;
					if (wp.Icon != this.Icon) return false;
					if (wp.Altitude != this.Altitude) return false;
					if (wp.Depth != this.Depth) return false;
					if (wp.ProximityDistance != this.ProximityDistance) return false;
					if (wp.Temperature != this.Temperature) return false;
					if (wp.Timestamp != this.Timestamp) return false;
					if (wp.Symbol != this.Symbol) return false;
					if (wp.Colour != this.Colour) return false;
					if (wp.Display != this.Display) return false;
					if (wp.ProximityIndex != this.ProximityIndex) return false;
					if (wp.Class != this.Class) return false;
					if (wp.Subclass != this.Subclass) return false;
					if (wp.Attributes != this.Attributes) return false;
					if (wp.PacketType != this.PacketType) return false;
					if (wp.Category != this.Category) return false;
					if (wp.TimeENRoute != this.TimeENRoute) return false;
					if (wp.Unused1 != this.Unused1) return false;
					if (wp.Unused2 != this.Unused2) return false;
					if (wp.Link != this.Link) return false;
					if (wp.State != this.State) return false;
					if (wp.Country != this.Country) return false;
					if (wp.City != this.City) return false;
					if (wp.Address != this.Address) return false;
					if (wp.Facility != this.Facility) return false;
					if (wp.Crossroad != this.Crossroad) return false;
					if (wp.RouteLinkIdentifier != this.RouteLinkIdentifier) return false;
					if (wp.RouteLinkClass != this.RouteLinkClass) return false;
					if (wp.RouteLinkSubclass != this.RouteLinkSubclass) return false;
				}
			}
			catch
			{
				throw;
			}
			finally
			{ }		
			
			return true;
		}

		/// <summary>
		/// The hash uses only latitude and longitude, so waypoints that are equal in either mode
		/// always hash alike; waypoints at one position with different names collide. For example,
		/// latitude 10.0 and longitude 10.0 have identical hashes, so their XOR is 0 and the value
		/// is never cached.
		/// </summary>
		public override int GetHashCode()
		{
			// The hash is computed once and cached until Latitude or Longitude is set. A computed
			// hash of zero or below is recomputed on every call.
			if (m_hashCode <= 0)
				m_hashCode = this.Latitude.GetHashCode() ^ this.Longitude.GetHashCode();

			return m_hashCode;
		}


	}
}
