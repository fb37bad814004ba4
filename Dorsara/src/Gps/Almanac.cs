/*
 * Holds the thirteen almanac values of one satellite and converts them to and from a single
 * gpsalmanac XML element, with one child element per value, using the node helpers inherited from
 * DataObjectBase. ToXml writes every value as invariant-culture text. XmlLoad reads each value
 * back by XPath under the same element names and turns missing or empty elements into 0. Equals
 * compares all thirteen values and requires the exact same runtime type. GetHashCode depends only
 * on the satellite id and week number and keeps its result in m_hashCode, which the setters of
 * those two properties clear.
 */
using System;
using System.Xml;
using System.Globalization;

namespace Dorsara.Gps
{

	/// <summary>
	/// The almanac (orbit data) of one GPS satellite, as a receiver holds it.
	/// </summary>
	[Serializable()]
	public class Almanac : DataObjectBase
	{
		#region Private Members

		/// <summary>
		/// Cached result of GetHashCode, with -1 meaning not yet computed. Only the SatelliteId and
		/// WeekNumber setters clear it, which is enough because the hash reads no other field.
		/// </summary>
		private int m_hashCode = -1;

		private short m_satelliteId;
		private short m_weekNumber;
		private short m_health;
		private float m_referenceTime;
		private float m_clockCorrectionAF0;
		private float m_clockCorrectionAF1;
		private float m_eccentricity;
		private float m_sqrRootSemiMajorAxis;
		private float m_meanAnomaly;
		private float m_perigee;
		private float m_rightAscension;
		private float m_rightAscensionRate;
		private float m_inclination;

		#endregion


		#region Public Properties

		/// <summary>
		/// The satellite's PRN number.
		/// </summary>
		public short SatelliteId
		{
			get {return m_satelliteId;}
			// Clearing the cache makes the next GetHashCode use the new id; the WeekNumber setter
			// below does the same for the week.
			set {m_satelliteId = value; m_hashCode = -1;}
		}

		public short WeekNumber
		{
			get {return m_weekNumber;}
			set {m_weekNumber = value; m_hashCode = -1;}
		}

		public short Health
		{
			get {return m_health;}
			// No cache reset here, since Health does not feed the hash; the setters below skip it
			// for the same reason.
			set {m_health = value;}
		}

		/// <summary>
		/// Almanac reference time, in seconds.
		/// </summary>
		public float ReferenceTime
		{
			get {return m_referenceTime;}
			set {m_referenceTime = value;}
		}

		/// <summary>
		/// Clock correction coefficient af0, in seconds.
		/// </summary>
		public float ClockCorrectionAF0
		{
			get {return m_clockCorrectionAF0;}
			set {m_clockCorrectionAF0 = value;}
		}

		/// <summary>
		/// Clock correction coefficient af1, in seconds per second.
		/// </summary>
		public float ClockCorrectionAF1
		{
			get {return m_clockCorrectionAF1;}
			set {m_clockCorrectionAF1 = value;}
		}

		public float Eccentricity
		{
			get {return m_eccentricity;}
			set {m_eccentricity = value;}
		}

		public float SqrRootSemiMajorAxis
		{
			get {return m_sqrRootSemiMajorAxis;}
			set {m_sqrRootSemiMajorAxis = value;}
		}

		public float MeanAnomaly
		{
			get {return m_meanAnomaly;}
			set {m_meanAnomaly = value;}
		}

		public float Perigee
		{
			get {return m_perigee;}
			set {m_perigee = value;}
		}

		public float RightAscension
		{
			get {return m_rightAscension;}
			set {m_rightAscension = value;}
		}

		public float RightAscensionRate
		{
			get {return m_rightAscensionRate;}
			set {m_rightAscensionRate = value;}
		}

		public float Inclination
		{
			get {return m_inclination;}
			set {m_inclination = value;}
		}

		#endregion


		#region XML Conversion

		/// <summary>
		/// Element names shared by ToXml and XmlLoad. Renaming one changes the written format, and
		/// XML written under the old name then loads that field as 0.
		/// </summary>
		private const string XML_ROOT = "gpsalmanac";
		private const string XML_SATELLITE_ID = "satelliteid";
		private const string XML_WEEK_NUMBER = "weeknumber";
		private const string XML_HEALTH = "health";
		private const string XML_REFERENCE_TIME = "referencetime";
		private const string XML_CLOCK_CORRECTION_AF0 = "clockcorrectionaf0";
		private const string XML_CLOCK_CORRECTION_AF1 = "clockcorrectionaf1";
		private const string XML_ECCENTRICITY = "eccentricity";
		private const string XML_SQRROOT_SEMIMAJOR_AXIS = "sqrrootsemimajoraxis";
		private const string XML_MEAN_ANOMALY = "meananomaly";
		private const string XML_PERIGEE = "perigee";
		private const string XML_RIGHT_ASCENSION = "rightascension";
		private const string XML_RIGHT_ASCENSION_RATE = "rightascensionrate";
		private const string XML_INCLINATION = "inclination";

		/// <summary>
		/// Serializes this object as an XML string
		/// </summary>
		public String ToXml()
		{
			// A fresh document with one root element and no XML declaration, so OuterXml is just
			// the gpsalmanac element and AlmanacCollection can concatenate several of them.
			XmlDocument doc = new XmlDocument();

			XmlElement root = null;
			try
			{
				root = doc.CreateElement(XML_ROOT);
				doc.AppendChild(root);

				// Invariant culture and the round-trip format, so XmlLoad reads back the same values.
				this.AddXMLNode(root, XML_SATELLITE_ID, this.SatelliteId.ToString(CultureInfo.InvariantCulture), false);
				this.AddXMLNode(root, XML_WEEK_NUMBER, this.WeekNumber.ToString(CultureInfo.InvariantCulture), false);
				this.AddXMLNode(root, XML_HEALTH, this.Health.ToString(CultureInfo.InvariantCulture), false);
				this.AddXMLNode(root, XML_REFERENCE_TIME, this.ReferenceTime.ToString("R", CultureInfo.InvariantCulture), false);
				this.AddXMLNode(root, XML_CLOCK_CORRECTION_AF0, this.ClockCorrectionAF0.ToString("R", CultureInfo.InvariantCulture), false);
				this.AddXMLNode(root, XML_CLOCK_CORRECTION_AF1, this.ClockCorrectionAF1.ToString("R", CultureInfo.InvariantCulture), false);
				this.AddXMLNode(root, XML_ECCENTRICITY, this.Eccentricity.ToString("R", CultureInfo.InvariantCulture), false);
				this.AddXMLNode(root, XML_SQRROOT_SEMIMAJOR_AXIS, this.SqrRootSemiMajorAxis.ToString("R", CultureInfo.InvariantCulture), false);
				this.AddXMLNode(root, XML_MEAN_ANOMALY, this.MeanAnomaly.ToString("R", CultureInfo.InvariantCulture), false);
				this.AddXMLNode(root, XML_PERIGEE, this.Perigee.ToString("R", CultureInfo.InvariantCulture), false);
				this.AddXMLNode(root, XML_RIGHT_ASCENSION, this.RightAscension.ToString("R", CultureInfo.InvariantCulture), false);
				this.AddXMLNode(root, XML_RIGHT_ASCENSION_RATE, this.RightAscensionRate.ToString("R", CultureInfo.InvariantCulture), false);
				this.AddXMLNode(root, XML_INCLINATION, this.Inclination.ToString("R", CultureInfo.InvariantCulture), false);
			}
			catch (System.NullReferenceException fnx)
			{
				// Only a NullReferenceException is wrapped as XmlException; any other exception
				// reaches the caller unchanged.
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
			// With no resolver, LoadXml does not fetch external DTDs or entities that the input
			// refers to.
			doc.XmlResolver = null;
			try	
			{
				// Malformed or empty input makes LoadXml throw XmlException, which is not caught
				// here.
				doc.LoadXml(xml);
				// Input whose root element is not the expected one is ignored silently and leaves
				// every field unchanged.
				if (doc.DocumentElement.Name == XML_ROOT)
				{
					// For example, the week number is read from //gpsalmanac/weeknumber. The
					// leading // matches at any depth, and when an element repeats,
					// SelectSingleNode takes the first.
					xPath = "//" + XML_ROOT + "/";

					// A missing or empty element reads as 0. Text that is not a number, or is out
					// of range, throws from Convert and leaves the fields assigned before it
					// already changed.
					this.SatelliteId = this.ReadXMLNodeAsShort(doc, xPath + XML_SATELLITE_ID);
					this.WeekNumber = this.ReadXMLNodeAsShort(doc, xPath + XML_WEEK_NUMBER);
					this.Health = this.ReadXMLNodeAsShort(doc, xPath + XML_HEALTH);
					this.ReferenceTime = this.ReadXMLNodeAsSingle(doc, xPath + XML_REFERENCE_TIME);
					this.ClockCorrectionAF0 = this.ReadXMLNodeAsSingle(doc, xPath + XML_CLOCK_CORRECTION_AF0);
					this.ClockCorrectionAF1 = this.ReadXMLNodeAsSingle(doc, xPath + XML_CLOCK_CORRECTION_AF1);
					this.Eccentricity = this.ReadXMLNodeAsSingle(doc, xPath + XML_ECCENTRICITY);
					this.SqrRootSemiMajorAxis = this.ReadXMLNodeAsSingle(doc, xPath + XML_SQRROOT_SEMIMAJOR_AXIS);
					this.MeanAnomaly = this.ReadXMLNodeAsSingle(doc, xPath + XML_MEAN_ANOMALY);
					this.Perigee = this.ReadXMLNodeAsSingle(doc, xPath + XML_PERIGEE);
					this.RightAscension = this.ReadXMLNodeAsSingle(doc, xPath + XML_RIGHT_ASCENSION);
					this.RightAscensionRate = this.ReadXMLNodeAsSingle(doc, xPath + XML_RIGHT_ASCENSION_RATE);
					this.Inclination = this.ReadXMLNodeAsSingle(doc, xPath + XML_INCLINATION);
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
			try
			{
				// Exact type match, so a subclass instance never equals a base Almanac.
				if (obj == null || obj.GetType() != this.GetType())
					return false;

				Almanac al = (Almanac)obj;

				// Every stored value is compared, the floats with exact equality. Because the hash
				// uses only two of these values, objects that are equal here share a hash code.
				if (al.SatelliteId != this.SatelliteId) return false;
				if (al.WeekNumber != this.WeekNumber) return false;
				if (al.Health != this.Health) return false;
				if (al.ReferenceTime != this.ReferenceTime) return false;
				if (al.ClockCorrectionAF0 != this.ClockCorrectionAF0) return false;
				if (al.ClockCorrectionAF1 != this.ClockCorrectionAF1) return false;
				if (al.Eccentricity != this.Eccentricity) return false;
				if (al.SqrRootSemiMajorAxis != this.SqrRootSemiMajorAxis) return false;
				if (al.MeanAnomaly != this.MeanAnomaly) return false;
				if (al.Perigee != this.Perigee) return false;
				if (al.RightAscension != this.RightAscension) return false;
				if (al.RightAscensionRate != this.RightAscensionRate) return false;
				if (al.Inclination != this.Inclination) return false;
			}
			catch
			{
				throw;
			}
			finally
			{ }

			return true;
		}

		public override int GetHashCode()
		{
			// Computed once and cached; a result of zero or below is recomputed on every call.
			if (m_hashCode <= 0)
				m_hashCode = this.SatelliteId.GetHashCode() ^ this.WeekNumber.GetHashCode();

			return m_hashCode;
		}


	}
}
