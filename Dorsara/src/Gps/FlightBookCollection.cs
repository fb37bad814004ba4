using System;
using System.Collections;
using System.Data;
using System.Globalization;
using System.Text;
using System.Xml;

namespace Dorsara.Gps
{
	/// <summary>
	/// Class to encapsulate a collection of FlightBook data.
	/// </summary>
  public class FlightBookCollection : IEnumerable {
    private const string vbModule = "FlightBooks";
    private const string XML_ROOT = "gpsflightbooks";
    private const string XML_FLIGHTBOOK = "gpsflightbook";

    private ArrayList mcFlightBooks;
	/// <summary>
	/// Cache for GetHashCode. Any value of zero or less means the hash has not been computed yet.
	/// </summary>
	private int m_hashCode = -1;

    /// <summary>
    /// Constructor for this class.
    /// </summary>
    public FlightBookCollection() {
      mcFlightBooks = new ArrayList();
    }
		/// <summary>
		/// This method adds a FlightBook instance to the collection.
		/// </summary>
		/// <param name="flightBook">The FlightBook object to be added.</param>
    public void Add(FlightBook flightBook) {
      try {
        mcFlightBooks.Add(flightBook);
        m_hashCode = -1;
      } catch (Exception e) {
        // Failures while adding are rethrown as the library's InvalidDataException, with the
        // original exception kept as the inner one.
        throw new InvalidDataException(e.Message, e);
      }
    }
	/// <summary>
	/// This method returns the number of FlightBooks in the collection.
	///</summary>
    public int Count {
      get {
        try {
          return mcFlightBooks.Count;
        } catch (Exception e) {
          throw new InvalidDataException(e.Message, e);
        }
      }
    }
	/// <summary>
	/// This property get accesses a single flightbook in the collection, as indexed by the
	/// integer argument.
	/// </summary>
	/// <param name="index">Integer index counting from zero identifying the FlightBook.</param>
    public FlightBook this[int index] {
      get {
        // An index outside 0 to Count-1 throws ArgumentOutOfRangeException from ArrayList.
        return ((FlightBook)mcFlightBooks[index]);
      }
    }
	/// <summary>
	/// Get the enumerator for the collection of FlightBooks
	/// </summary>
    public System.Collections.IEnumerator GetEnumerator() {
      // Enumerates the underlying list directly, so adding entries during a foreach makes the
      // enumerator throw.
      return mcFlightBooks.GetEnumerator();
    }


    #region XML Support Routines

    /// <summary>
    /// This method converts the flightbooks stored in mcFlightBooks to an XML string.
    /// </summary>
    /// <returns>XML string containing the flightbooks.</returns>
    public string ToXml() {
      return ToXml(String.Empty);
    }

    /// <summary>
    /// This method converts the flightbooks stored in mcFlightBooks to an XML string.
    /// If an XSLT filename is specified, the XML string is then transformed with the
    /// XSLT filename provided and returned to the caller.
    /// </summary>
    /// <param name="xsltFilename">XSLT filename should a transform be used.</param>
    /// <returns>XML string of this FlightBookCollection object.</returns>
    public string ToXml(string xsltFilename) {
      // The document is built by joining strings. Each entry's ToXml returns a complete element,
      // so simply concatenating them inside the root gives well-formed XML.
      StringBuilder oXMLOUT = new StringBuilder("");
      string sXML = string.Empty;

      try {
        oXMLOUT.Append("<");
        oXMLOUT.Append(XML_ROOT);
        oXMLOUT.Append(">");

        foreach (FlightBook oFB in mcFlightBooks) {
          oXMLOUT.Append(oFB.ToXml());
        }

        oXMLOUT.Append("</");
        oXMLOUT.Append(XML_ROOT);
        oXMLOUT.Append(">");

        sXML = oXMLOUT.ToString();

        // A null filename throws NullReferenceException here, which is rethrown as XmlException.
        if (xsltFilename.Length > 0) {
          // An empty filename returns the raw XML. Any other value runs the transform, and its
          // errors other than NullReferenceException pass through unwrapped.
          sXML = Xml.Transform.XsltTransform(sXML, xsltFilename);
        }
      } catch (NullReferenceException e) {
        throw new XmlException(e.Message, e);
      }

      return (sXML);
    }

    /// <summary>
    /// This method parses an XML string containing FlightBook XML data. The XML
    /// parsing is performed by the FlightBook object.
    /// </summary>
    /// <param name="xml">XML string containing the flightbook data.</param>
    public void XmlLoad(string xml) {
      XmlDocument cXML = new XmlDocument();
      // A null resolver stops LoadXml from fetching external DTDs or entities named in the input.
      cXML.XmlResolver = null;
      try {
        cXML.LoadXml(xml);
        // If the root name does not match, the call returns without adding anything and without an
        // error.
        if (cXML.DocumentElement.Name == XML_ROOT) {
          // Loaded entries are appended to the existing contents and do not replace them. Calling
          // this twice duplicates the entries.
          foreach (XmlNode cXMLNode in cXML.DocumentElement.ChildNodes) {
            try {
              // Child elements with any other name are skipped silently.
              switch (cXMLNode.Name) {
                case XML_FLIGHTBOOK:
                  FlightBook myfb = new FlightBook();
                  myfb.XmlLoad(cXMLNode.OuterXml);
                  mcFlightBooks.Add(myfb);
                  m_hashCode = -1;
                  break;
              }
            } catch (NullReferenceException) {
            }
          }
        }
      } catch (Exception e) {
        // Every other failure, including a malformed document, reaches the caller as an
        // XmlException.
        throw new XmlException(e.Message, e);
      }
    }

    #endregion

    #region DataSet Support Routines
		/// <summary>
		/// This method converts the collection of FlightBooks into a DataSet of flightbooks.
		/// </summary>
		/// <returns>DataSet the collection of FlightBooks.</returns>
    public DataSet ToDataSet() {
      DataSet oDataSet = new DataSet("Flightbooks");
      // Invariant locale keeps sorting and string comparison in the table the same on every
      // machine.
      oDataSet.Locale = System.Globalization.CultureInfo.InvariantCulture;
      DataTable oDataTable = new DataTable("Flight Books");
      oDataTable.Locale = System.Globalization.CultureInfo.InvariantCulture;
      // Column order must match the order of the values in each row array below, since rows are
      // filled by position.
      oDataTable.Columns.Add("Takeoff Time", System.Type.GetType("System.Int32"));
      oDataTable.Columns.Add("Landing Time", System.Type.GetType("System.Int32"));
      oDataTable.Columns.Add("Takeoff Latitude", System.Type.GetType("System.Double"));
      oDataTable.Columns.Add("Takeoff Longitude", System.Type.GetType("System.Double"));
      oDataTable.Columns.Add("Landing Latitude", System.Type.GetType("System.Double"));
      oDataTable.Columns.Add("Landing Longitude", System.Type.GetType("System.Double"));
      oDataTable.Columns.Add("Night Time", System.Type.GetType("System.Int32"));
      oDataTable.Columns.Add("Number Of Landings", System.Type.GetType("System.Int32"));
      oDataTable.Columns.Add("Maximum Speed", System.Type.GetType("System.Single"));
      oDataTable.Columns.Add("Maximum Altitude", System.Type.GetType("System.Single"));
      oDataTable.Columns.Add("Distance", System.Type.GetType("System.Single"));
      oDataTable.Columns.Add("Cross Country", System.Type.GetType("System.Boolean"));
      oDataTable.Columns.Add("Departure Name", System.Type.GetType("System.String"));
      oDataTable.Columns.Add("Departure Identity", System.Type.GetType("System.String"));
      oDataTable.Columns.Add("Arrival Name", System.Type.GetType("System.String"));
      oDataTable.Columns.Add("Arrival Identity", System.Type.GetType("System.String"));
      oDataTable.Columns.Add("Aircraft ID", System.Type.GetType("System.String"));
      foreach (FlightBook flight in mcFlightBooks) {
        oDataTable.Rows.Add(new object[] {flight.TakeoffTime,
                                            flight.LandingTime,
                                            flight.TakeoffLatitude,
                                            flight.TakeoffLongitude,
                                            flight.LandingLatitude,
                                            flight.LandingLongitude,
                                            flight.NightTime,
                                            flight.NumberOfLandings,
                                            flight.MaximumSpeed,
                                            flight.MaximumAltitude,
                                            flight.Distance,
                                            flight.CrossCountry,
                                            flight.DepartureName,
                                            flight.DepartureIdentity,
                                            flight.ArrivalName,
                                            flight.ArrivalIdentity,
                                            flight.AircraftId});
      }
      oDataSet.Tables.Add(oDataTable);
      return (oDataSet);
    }

    #endregion

    #region Class Overrides

    public override bool Equals(object obj) {

      try {
        FlightBookCollection myfbc = null;

        // The exact type is compared, so a subclass instance never equals this collection.
        if (obj == null || obj.GetType() != this.GetType()) {
          return false;
        } else {
          myfbc = (FlightBookCollection)obj;
          int iCount = this.mcFlightBooks.Count;
          if (iCount != myfbc.Count) {
            return false;
          }
          // Equality depends on order. The same entries in a different order count as not equal.
          for (int i = 0; (i <= (iCount - 1)); i++) {
            if (!myfbc[i].Equals(this.mcFlightBooks[i])) {
              return false;
            }
          }
        }
      } catch {
        throw;
      }
      return true;
    }

    public override int GetHashCode() {
      if (m_hashCode <= 0) {
        // Builds the full XML on first use, which costs time in proportion to the size of the
        // collection. Adding entries clears the cached value.
        m_hashCode = this.ToXml().GetHashCode();
      }
      return m_hashCode;
    }

    #endregion
  }
}
