/*
 * Holds one flight book entry from a GPS receiver and turns it to and from a small XML element.
 * The entry covers takeoff and landing times and positions, night time, landings, maximum speed
 * and altitude, distance, a cross-country flag, and airport and aircraft text. ToXml writes each
 * property as a child of a gpsflightbook root through AddXMLNode, and XmlLoad reads them back with
 * the ReadXMLNodeAs helpers, so the element-name constants are the contract between the two.
 * FlightBookCollection wraps these elements in a gpsflightbooks root and hands each one to XmlLoad
 * of a new instance. Equals compares every property, while GetHashCode uses only the two times and
 * caches its result, which the time setters clear.
 */
using System;
using System.Xml;

namespace Dorsara.Gps
{
	/// <summary>
	/// This class encapsulates a single flight book entry, read from or written to the GPS receiver.
	/// </summary>
  public class FlightBook : DataObjectBase {
    private int m_takeoffTime;
    private int m_landingTime;
    private double m_takeoffLatitude;
    private double m_takeoffLongitude;
    private double m_landingLatitude;
    private double m_landingLongitude;
    private int m_nightTime;
    private int m_numberOfLandings;
    private float m_maximumSpeed;
    private float m_maximumAltitude;
    private float m_distance;
    private bool m_crossCountry;
    /// <summary>
    /// Cached hash, where -1 marks it as not yet computed. Only the TakeoffTime and LandingTime
    /// setters reset it, which is enough because GetHashCode reads only those two values.
    /// </summary>
    private int m_hashCode = -1;

    #region XML Constants

    private const string XML_ROOT = "gpsflightbook";
    private const string XML_TAKEOFF_TIME = "takeoff_time";
    private const string XML_LANDING_TIME = "landing_time";
    private const string XML_TAKEOFF_LATITUDE = "takeoff_latitude";
    private const string XML_TAKEOFF_LONGITUDE = "takeoff_longitude";
    private const string XML_LANDING_LATITUDE = "landing_latitude";
    private const string XML_LANDING_LONGITUDE = "landing_longitude";
    private const string XML_NIGHT_TIME = "night_time";
    private const string XML_NUMBER_OF_LANDINGS = "number_of_landings";
    private const string XML_MAXIMUM_SPEED = "maximum_speed";
    private const string XML_MAXIMUM_ALTITUDE = "maximum_altitude";
    private const string XML_DISTANCE = "distance";
    private const string XML_CROSSCOUNTRY = "crosscountry";
    private const string XML_DEPARTURE_NAME = "departure_name";
    private const string XML_DEPARTURE_IDENTITY = "departure_identity";
    private const string XML_ARRIVAL_NAME = "arrival_name";
    private const string XML_ARRIVAL_IDENTITY = "arrival_identity";
    private const string XML_AIRCRAFT_ID = "aircraft_id";

    #endregion

    #region Properties & Data

    /// <summary>
    /// The text fields start as empty strings rather than null, but their setters take any value,
    /// null included, without a check.
    /// </summary>
    private string m_departureName = "";
    private string m_departureIdentity = "";
    private string m_arrivalName = "";
    private string m_arrivalIdentity = "";
    private string m_aircraftId = "";

    /// <summary>
    /// Takeoff Time property.
    /// </summary>
    public int TakeoffTime {
      get { return m_takeoffTime; }
      // Setting either time clears the cached hash, so the next GetHashCode call recomputes it
      // from the new value.
      set { m_takeoffTime = value; m_hashCode = -1; }
    }

    /// <summary>
    /// Landing Time property.
    /// </summary>
    public int LandingTime {
      get { return m_landingTime; }
      set { m_landingTime = value; m_hashCode = -1; }
    }

    /// <summary>
    /// Takeoff Latitude.
    /// </summary>
    public double TakeoffLatitude {
      get { return m_takeoffLatitude; }
      // Unlike the two times, this setter and the other non-time setters leave the cached hash
      // untouched, since these values take no part in it.
      set { m_takeoffLatitude = value; }
    }

    /// <summary>
    /// Takeoff Longitude.
    /// </summary>
    public double TakeoffLongitude {
      get { return m_takeoffLongitude; }
      set { m_takeoffLongitude = value; }
    }

    /// <summary>
    /// Landing Latitude.
    /// </summary>
    public double LandingLatitude {
      get { return m_landingLatitude; }
      set { m_landingLatitude = value; }
    }

    /// <summary>
    /// Landing Longitude.
    /// </summary>
    public double LandingLongitude {
      get { return m_landingLongitude; }
      set { m_landingLongitude = value; }
    }

    /// <summary>
    /// Night Time.
    /// </summary>
    public int NightTime {
      get { return m_nightTime; }
      set { m_nightTime = value; }
    }

    /// <summary>
    /// Number of Landings.
    /// </summary>
    public int NumberOfLandings {
      get { return m_numberOfLandings; }
      set { m_numberOfLandings = value; }
    }

    /// <summary>
    /// Maximum Speed.
    /// </summary>
    public float MaximumSpeed {
      get { return m_maximumSpeed; }
      set { m_maximumSpeed = value; }
    }

    /// <summary>
    /// Maximum Altitude.
    /// </summary>
    public float MaximumAltitude {
      get { return m_maximumAltitude; }
      set { m_maximumAltitude = value; }
    }

    /// <summary>
    /// Distance.
    /// </summary>
    public float Distance {
      get { return m_distance; }
      set { m_distance = value; }
    }

    /// <summary>
    /// Cross Country.
    /// </summary>
    public bool CrossCountry {
      get { return m_crossCountry; }
      set { m_crossCountry = value; }
    }

    /// <summary>
    /// Departure Airport Name.
    /// </summary>
    public string DepartureName {
      get { return m_departureName; }
      set { m_departureName = value; }
    }

    /// <summary>
    /// Departure Airport Identity.
    /// </summary>
    public string DepartureIdentity {
      get { return m_departureIdentity; }
      set { m_departureIdentity = value; }
    }

    /// <summary>
    /// Arrival Airport Name.
    /// </summary>
    public string ArrivalName {
      get { return m_arrivalName; }
      set { m_arrivalName = value; }
    }

    /// <summary>
    /// Arrival Airport Identity.
    /// </summary>
    public string ArrivalIdentity {
      get { return m_arrivalIdentity; }
      set { m_arrivalIdentity = value; }
    }

    /// <summary>
    /// Aircraft ID.
    /// </summary>
    public string AircraftId {
      get { return m_aircraftId; }
      set { m_aircraftId = value; }
    }

    #endregion

    #region XML Routines

    /// <summary>
    /// This method creates an XML string from the object.
    /// </summary>
    /// <returns>XML string that contains the flightbook data.</returns>
    public string ToXml() {
      // A new document is built on each call, so the output matches the current property values.
      // Nothing adds an XML declaration, so OuterXml is a bare element that FlightBookCollection
      // can concatenate inside its own root.
      XmlDocument cXML = new XmlDocument();
      XmlElement cRoot = null;
      try {
        cRoot = cXML.CreateElement(XML_ROOT);
        cXML.AppendChild(cRoot);
        // Invariant culture keeps the decimal point as "." whatever the machine's locale is, and
        // "R" keeps every digit of the doubles and floats, so XmlLoad reads back what was written.
        AddXMLNode(cRoot, XML_TAKEOFF_TIME, this.TakeoffTime.ToString(System.Globalization.CultureInfo.InvariantCulture), false);
        AddXMLNode(cRoot, XML_LANDING_TIME, this.LandingTime.ToString(System.Globalization.CultureInfo.InvariantCulture), false);
        AddXMLNode(cRoot, XML_TAKEOFF_LATITUDE, this.TakeoffLatitude.ToString("R", System.Globalization.CultureInfo.InvariantCulture), false);
        AddXMLNode(cRoot, XML_TAKEOFF_LONGITUDE, this.TakeoffLongitude.ToString("R", System.Globalization.CultureInfo.InvariantCulture), false);
        AddXMLNode(cRoot, XML_LANDING_LATITUDE, this.LandingLatitude.ToString("R", System.Globalization.CultureInfo.InvariantCulture), false);
        AddXMLNode(cRoot, XML_LANDING_LONGITUDE, this.LandingLongitude.ToString("R", System.Globalization.CultureInfo.InvariantCulture), false);
        AddXMLNode(cRoot, XML_NIGHT_TIME, this.NightTime.ToString(System.Globalization.CultureInfo.InvariantCulture), false);
        AddXMLNode(cRoot, XML_NUMBER_OF_LANDINGS, this.NumberOfLandings.ToString(System.Globalization.CultureInfo.InvariantCulture), false);
        AddXMLNode(cRoot, XML_MAXIMUM_SPEED, this.MaximumSpeed.ToString("R", System.Globalization.CultureInfo.InvariantCulture), false);
        AddXMLNode(cRoot, XML_MAXIMUM_ALTITUDE, this.MaximumAltitude.ToString("R", System.Globalization.CultureInfo.InvariantCulture), false);
        AddXMLNode(cRoot, XML_DISTANCE, this.Distance.ToString("R", System.Globalization.CultureInfo.InvariantCulture), false);
        // bool.ToString gives "True" or "False", and XmlLoad reads this value back through
        // ReadXMLNodeAsBoolean.
        AddXMLNode(cRoot, XML_CROSSCOUNTRY, this.CrossCountry.ToString(System.Globalization.CultureInfo.InvariantCulture), false);
        // The text fields pass true as the last AddXMLNode argument, while the numeric and boolean
        // fields pass false.
        AddXMLNode(cRoot, XML_DEPARTURE_NAME, this.DepartureName, true);
        AddXMLNode(cRoot, XML_DEPARTURE_IDENTITY, this.DepartureIdentity, true);
        AddXMLNode(cRoot, XML_ARRIVAL_NAME, this.ArrivalName, true);
        AddXMLNode(cRoot, XML_ARRIVAL_IDENTITY, this.ArrivalIdentity, true);
        AddXMLNode(cRoot, XML_AIRCRAFT_ID, this.AircraftId, true);
      } catch (Exception e) {
        // Any failure while building is rethrown as XmlException with the original as its inner
        // exception, so callers see a single exception type.
        throw new XmlException(e.Message, e);
      }
      return cXML.OuterXml;
    }

    /// <summary>
    /// This method populates the object with data from an XML string.
    /// </summary>
    /// <param name="xml">XML string containing the flight book data.</param>
    public void XmlLoad(string xml) {
      string sPath = "";
      XmlDocument cXML = new XmlDocument();
      // With a null resolver, LoadXml does not fetch external DTDs or entities that the input
      // refers to.
      cXML.XmlResolver = null;
      try {
        // A malformed string makes LoadXml throw XmlException. That exception passes through
        // unchanged, because only NullReferenceException is caught below.
        cXML.LoadXml(xml);
        // If the root element is not the expected root, nothing is read and every property keeps
        // its earlier value. A leading XML declaration or comment is passed over.
        if (cXML.DocumentElement.Name == XML_ROOT) {
          // Paths take the form //gpsflightbook/takeoff_time. The leading // is an XPath
          // descendant search, which here finds the child element of the root.
          sPath = "//" + XML_ROOT + "/";
          // Both times are assigned through their setters, which clears the cached hash. An
          // instance reused for a second load therefore hashes by its new times.
          this.TakeoffTime = ReadXMLNodeAsInteger(cXML, sPath + XML_TAKEOFF_TIME);
          this.LandingTime = ReadXMLNodeAsInteger(cXML, sPath + XML_LANDING_TIME);
          this.TakeoffLatitude = ReadXMLNodeAsDouble(cXML, sPath + XML_TAKEOFF_LATITUDE);
          this.TakeoffLongitude = ReadXMLNodeAsDouble(cXML, sPath + XML_TAKEOFF_LONGITUDE);
          this.LandingLatitude = ReadXMLNodeAsDouble(cXML, sPath + XML_LANDING_LATITUDE);
          this.LandingLongitude = ReadXMLNodeAsDouble(cXML, sPath + XML_LANDING_LONGITUDE);
          this.NightTime = ReadXMLNodeAsInteger(cXML, sPath + XML_NIGHT_TIME);
          this.NumberOfLandings = ReadXMLNodeAsInteger(cXML, sPath + XML_NUMBER_OF_LANDINGS);
          this.MaximumSpeed = ReadXMLNodeAsSingle(cXML, sPath + XML_MAXIMUM_SPEED);
          this.MaximumAltitude = ReadXMLNodeAsSingle(cXML, sPath + XML_MAXIMUM_ALTITUDE);
          this.Distance = ReadXMLNodeAsSingle(cXML, sPath + XML_DISTANCE);
          this.CrossCountry = ReadXMLNodeAsBoolean(cXML, sPath + XML_CROSSCOUNTRY);
          this.DepartureName = ReadXMLNodeAsString(cXML, sPath + XML_DEPARTURE_NAME);
          this.DepartureIdentity = ReadXMLNodeAsString(cXML, sPath + XML_DEPARTURE_IDENTITY);
          this.ArrivalName = ReadXMLNodeAsString(cXML, sPath + XML_ARRIVAL_NAME);
          this.ArrivalIdentity = ReadXMLNodeAsString(cXML, sPath + XML_ARRIVAL_IDENTITY);
          this.AircraftId = ReadXMLNodeAsString(cXML, sPath + XML_AIRCRAFT_ID);
        }
      } catch (NullReferenceException e) {
        // A NullReferenceException raised while reading is reported as XmlException, keeping the
        // original as its inner exception, in the same way ToXml reports its failures.
        throw new XmlException(e.Message, e);
      }
    }

    #endregion

    #region Object Overrides

    public override bool Equals(object obj) {
      try {
        // The exact type comparison means an instance of a subclass never equals a FlightBook,
        // even when every value matches.
        if (obj == null || obj.GetType() != this.GetType()) {
          return false;
        } else {
          FlightBook myfb = (FlightBook)obj;
          // String != compares ordinally and case-sensitively, so "kabc" and "KABC" differ, while
          // two nulls count as equal.
          if (myfb.AircraftId != this.AircraftId)
            return false;
          if (myfb.ArrivalIdentity != this.ArrivalIdentity)
            return false;
          if (myfb.ArrivalName != this.ArrivalName)
            return false;
          if (myfb.CrossCountry != this.CrossCountry)
            return false;
          if (myfb.DepartureIdentity != this.DepartureIdentity)
            return false;
          if (myfb.DepartureName != this.DepartureName)
            return false;
          // Floats and doubles are compared exactly, so values that differ only in their last bit
          // make the entries unequal. NaN never equals itself, so an entry holding NaN here is not
          // equal even to a copy of itself.
          if (myfb.Distance != this.Distance)
            return false;
          if (myfb.LandingLatitude != this.LandingLatitude)
            return false;
          if (myfb.LandingLongitude != this.LandingLongitude)
            return false;
          if (myfb.LandingTime != this.LandingTime)
            return false;
          if (myfb.MaximumAltitude != this.MaximumAltitude)
            return false;
          if (myfb.MaximumSpeed != this.MaximumSpeed)
            return false;
          if (myfb.NightTime != this.NightTime)
            return false;
          if (myfb.NumberOfLandings != this.NumberOfLandings)
            return false;
          if (myfb.TakeoffLatitude != this.TakeoffLatitude)
            return false;
          if (myfb.TakeoffLongitude != this.TakeoffLongitude)
            return false;
          if (myfb.TakeoffTime != this.TakeoffTime)
            return false;
        }
      } catch {
        throw;
      }
      // Reaching this line means all seventeen properties matched. Equal entries therefore always
      // have equal times, which keeps them consistent with GetHashCode.
      return true;
    }

    public override int GetHashCode() {
      // The value is computed on first use and kept until either time is set. A result of zero
      // or below is computed again on every call.
      if (m_hashCode <= 0) {
        // int.GetHashCode returns the value itself, so the result is TakeoffTime XOR LandingTime.
        // For example, 5 and 3 give 6, while equal times such as 100 and 100 give 0, which the
        // check above treats as not cached.
        m_hashCode = this.TakeoffTime.GetHashCode()
            ^ this.LandingTime.GetHashCode();

      }
      return m_hashCode;
    }

    #endregion
  }
}
