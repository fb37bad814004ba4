using System;
using System.Xml;
using System.Xml.Serialization;

namespace Dorsara.Gps
{

	/// <summary>
	/// A single point on a GPS graphic / track.
	/// </summary>
	[Serializable()]
	public class Trackpoint : DataObjectBase
	{
		#region Private Members

		/// <summary>
		/// -1 means the hash has not been computed yet.
		/// </summary>
		private int m_hashCode = -1;

		private double m_y;
		private double m_x;

		internal bool Transformed = false;

		private DateTime m_fixDateTime = DateTime.MinValue;
		private double m_latitude;
		private double m_longitude;
		private bool m_newTrack;
		private int m_time;
		private float m_altitude;
		private float m_depth;
		private float m_temperature;
		private int m_heartRate;
		private int m_cadence;
		private bool m_sensor;
		private float m_distance;
			
		private string m_name = "";

		#endregion


		#region Public Properties

		public double Latitude
		{
			get {return m_latitude;}
			set {m_latitude = value; m_hashCode = -1;}
		}

		public double Longitude
		{
			get {return m_longitude;}
			set {m_longitude = value; m_hashCode = -1;}
		}

		public double X
		{
			get {return m_x;}
			// Setting either projected coordinate marks the point as transformed, even when the
			// same value is written again.
			set {m_x = value; Transformed = true;}
		}

		public double Y
		{
			get {return m_y;}
			set {m_y = value; Transformed = true;}
		}

		public bool NewTrack
		{
			get {return m_newTrack;}
			set {m_newTrack = value;}
		}

		public int Time
		{
			get {return m_time;}
			set {m_time = value;}
		}

		public float Altitude
		{
			get {return m_altitude;}
			set {m_altitude = value;}
		}

		public float Depth
		{
			get {return m_depth;}
			set {m_depth = value;}
		}

		public float Temperature
		{
			get {return m_temperature;}
			set {m_temperature = value;}
		}

		public int HeartRate
		{
			get {return m_heartRate;}
			set {m_heartRate = value;}
		}
		public int Cadence
		{
			get {return m_cadence;}
			set {m_cadence = value;}
		}
		public bool Sensor
		{
			get {return m_sensor;}
			set {m_sensor = value;}
		}
		public float Distance
		{
			get {return m_distance;}
			set {m_distance = value;}
		}

		/// <summary>
		/// The date/time that the fix was made.
		/// </summary>
		[XmlIgnore()]
		public System.DateTime FixDateTime
		{
			get {return m_fixDateTime;}
			set {m_fixDateTime = value;}
		}

		/// <summary>
		/// Name of the trackpoint. This is used for the Name attribute of a WPT in a GPX
		/// </summary>
		public String Name
		{
			get {return m_name;}
			set {m_name = value;}
		}
		#endregion


		#region XML Conversion

		/// <summary>
		/// X, Y, HeartRate, Cadence, Sensor, Distance and Name have no element here, so they are
		/// lost on an XML round trip.
		/// </summary>
		private const string XML_ROOT = "gpstrackpoint";
		private const string XML_LATITUDE = "latitude";
		private const string XML_LONGITUDE = "longitude";
		private const string XML_NEWTRACK = "newtrack";
		private const string XML_TIME = "time";
		private const string XML_ALTITUDE = "altitude";
		private const string XML_DEPTH = "depth";
		private const string XML_TEMPERATURE = "temperature";
		private const string XML_DATETIME_OF_FIX = "fixdatetime";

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

				// Numbers use the invariant culture so a decimal comma never appears and reading
				// back does not depend on locale; "R" keeps every digit, so values read back equal.
				this.AddXMLNode(root, XML_LATITUDE, this.Latitude.ToString("R", System.Globalization.CultureInfo.InvariantCulture), false);
				this.AddXMLNode(root, XML_LONGITUDE, this.Longitude.ToString("R", System.Globalization.CultureInfo.InvariantCulture), false);
				this.AddXMLNode(root, XML_NEWTRACK, this.NewTrack.ToString(System.Globalization.CultureInfo.InvariantCulture), false);

				this.AddXMLNode(root, XML_TIME, this.Time.ToString(System.Globalization.CultureInfo.InvariantCulture), false);
				this.AddXMLNode(root, XML_ALTITUDE, this.Altitude.ToString("R", System.Globalization.CultureInfo.InvariantCulture), false);
				this.AddXMLNode(root, XML_DEPTH, this.Depth.ToString("R", System.Globalization.CultureInfo.InvariantCulture), false);
				this.AddXMLNode(root, XML_TEMPERATURE, this.Temperature.ToString("R", System.Globalization.CultureInfo.InvariantCulture), false);
				// "U" writes universal time in the invariant culture's pattern, so the text reads
				// back the same on any machine.
				this.AddXMLNode(root, XML_DATETIME_OF_FIX, this.FixDateTime.ToString("U", System.Globalization.CultureInfo.InvariantCulture), false);

			}
			catch (System.NullReferenceException fnx)
			{
				throw new XmlException(fnx.Message, fnx);
			}

			return doc.OuterXml;
		}

		/// <summary>
		/// Deserializes this object from serialized XML data.
		/// </summary>
		public void XmlLoad(String xml)
		{
			String xPath = "";

			XmlDocument doc = new XmlDocument();
			try	
			{
				doc.LoadXml(xml);
				// Input whose root element is not the expected one is ignored silently and leaves
				// every field unchanged.
				if (doc.DocumentElement.Name == XML_ROOT)
				{
					xPath = "//" + XML_ROOT + "/";
					
					this.Latitude = this.ReadXMLNodeAsDouble(doc, xPath + XML_LATITUDE);
					this.Longitude = this.ReadXMLNodeAsDouble(doc, xPath + XML_LONGITUDE);
					this.NewTrack = this.ReadXMLNodeAsBoolean(doc, xPath + XML_NEWTRACK);
					this.Time = this.ReadXMLNodeAsInteger(doc, xPath + XML_TIME);
					this.Altitude = this.ReadXMLNodeAsSingle(doc, xPath + XML_ALTITUDE);
					this.Depth = this.ReadXMLNodeAsSingle(doc, xPath + XML_DEPTH);
					this.Temperature = this.ReadXMLNodeAsSingle(doc, xPath + XML_TEMPERATURE);
					// Parsed with the invariant culture to match the writer; the universal time
					// read is then converted back to local time.
					this.FixDateTime = DateTime.Parse(this.ReadXMLNodeAsString(doc, xPath + XML_DATETIME_OF_FIX), System.Globalization.CultureInfo.InvariantCulture);
					this.FixDateTime = this.FixDateTime.ToLocalTime();
				}
			}
			catch (System.NullReferenceException fnx)
			{
				throw new XmlException(fnx.Message, fnx);
			}
		}

		#endregion

		/// <summary>
		/// Returns true if the objects being compared have the same lat/lon position, but don't compare the other details
		/// defaults to false - it's critical that this is false, you can't merge points together after time compression.
		/// (this also checks datatype)
		/// </summary>
		public override bool Equals(object obj)
		{
			// Full comparison, not position only, so points at one place but different times or
			// heights stay distinct.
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
				// Exact type match, so a subclass instance never equals a base Trackpoint even at
				// the same position.
				if (obj == null || obj.GetType() != this.GetType())
					return false;

				Trackpoint tp = (Trackpoint)obj;

				// lat / lon test
				if (tp.Latitude != this.Latitude)
					return false;
				if (tp.Longitude != this.Longitude)
					return false;

				if (!positionOnly) 
				{
					// HeartRate, Cadence, Sensor, Distance, Name and X/Y are not part of the full
					// comparison.
					if (tp.Altitude != this.Altitude) return false;
					if (tp.Depth != this.Depth) 
						return false;
                    // Time is compared only down to the second, because the serialized "U" format
                    // drops milliseconds; a point read back from XML still equals the one written.
                    if (tp.FixDateTime.Date != this.FixDateTime.Date) return false;
					if (tp.FixDateTime.Hour != this.FixDateTime.Hour) return false;
					if (tp.FixDateTime.Minute != this.FixDateTime.Minute) return false;
					if (tp.FixDateTime.Second != this.FixDateTime.Second) return false;
					if (tp.NewTrack != this.NewTrack) return false;
					if (tp.Temperature != this.Temperature) return false;
					if (tp.Time != this.Time) return false;
				}
			}
			catch
			{
				throw;       // so we could see when exceptions happen! :-)
			}
			finally
			{ }		
			
			return true;
		}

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
