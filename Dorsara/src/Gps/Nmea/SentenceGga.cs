using System;
using System.Runtime.InteropServices;
using Dorsara.Gps.Nmea;

namespace Dorsara.Gps.Nmea
{
	/// <summary>
	/// Sentence Type GGA (GPS fix data) of NMEA 0183 V2.0 Serial data protocol
	/// </summary>
	public class SentenceGga : Sentence
	{
		/// <summary>
		/// Enums which represent the different
		/// possible states for the GPS Quality indicator 
		/// </summary>
		public enum GgaQuality: int
		{
			#region "N/A"
			Unknown = 0,
			NoFix = 1,
			NonDgpsFix = 2,
			DgpsFix = 3,
			Estimated = 4,
			#endregion
		}

		private const string C_SENTENCE_TYPE = "GGA";
		/// <summary>
		/// Stays at DateTime.MinValue (1 Jan 0001) when the sentence carries no time field, so
		/// callers can tell that no time was received.
		/// </summary>
		private DateTime m_dtUTC = Convert.ToDateTime("01 Jan 0001", System.Globalization.CultureInfo.InvariantCulture);
		private double m_dblLatitude;
		private double m_dblLongitude;
		private SentenceGga.GgaQuality m_utGPSQuality;
		private int m_intSatellitesInView;
		private double m_dblHorizontalDilution;
		private double m_dblAntennaAltitude;
		private double m_dblGeoidalHeight;
			private long m_lngDGPSDataAge;
		private long m_lngDRStationID;

		/// <summary>
		/// Constructor for the SentenceGGA class
		/// </summary>
		/// <param name="sentence">
		/// The NMEA sentence as recieved from the GPS receiver
		/// </param>
		public SentenceGga(string sentence): base(sentence)
		{
			try
			{
				// The type check is inside the try block, so the wrong-type exception is also
				// wrapped. Callers always receive an InvalidSentence, with the cause kept as the
				// inner exception.
				if (TypeId.ToUpper(System.Globalization.CultureInfo.InvariantCulture) == C_SENTENCE_TYPE)
				{
					this.Populate(sentence);
				}
				else
				{
					throw new InvalidSentence(C_MSG_001);
				}
			}
			catch (Exception e)
			{
				throw new InvalidSentence(e.Message, e);
			}
		}

		/// <summary>
		/// Method which populates the Sentence object with data from the 
		/// NMEA sentence
		/// </summary>
		/// <param name="p_strSentence">
		/// The NMEA sentence
		/// </param>
		private void Populate(string p_strSentence)
		{
			// Starts at 0. A non-numeric quality field leaves it at 0, which the switch below maps
			// to NoFix.
			int intQuality = 0;

			//If the field in the NMEA sentence is populated set property value
			if (base.SentenceItemExists(1))
			{
				m_dtUTC = Convert.ToDateTime(base.FormatTime(base.m_astrSentence[1]), System.Globalization.CultureInfo.InvariantCulture);
			}

			if (base.SentenceItemExists(3))
			{
				// The hemisphere field is appended to the numeric field, so FormatPosition
				// receives one string and sets the sign from it. The existence check is on the
				// hemisphere field only.
				m_dblLatitude = base.FormatPosition(base.m_astrSentence[2] + base.m_astrSentence[3]);
			}

			if (base.SentenceItemExists(5))
			{
				m_dblLongitude = base.FormatPosition(base.m_astrSentence[4] + base.m_astrSentence[5]);
			}

			//Populate the GPS quality based on the returned value in the 
			//NMEA sentence
			if (base.SentenceItemExists(6))
			{
				if (base.IsNumeric(base.m_astrSentence[6]))
				{
					intQuality = Convert.ToInt32(base.m_astrSentence[6], System.Globalization.CultureInfo.InvariantCulture);
				}

				// The sentence's numbers are one lower than the enum values: 0 becomes NoFix, 1
				// NonDgpsFix and 2 DgpsFix. Only 6 maps to Estimated, and any other code becomes
				// Unknown.
				switch (intQuality)
				{
					case 0:
						m_utGPSQuality = SentenceGga.GgaQuality.NoFix;
						break;
					case 1:
						m_utGPSQuality = SentenceGga.GgaQuality.NonDgpsFix;
						break;
					case 2:
						m_utGPSQuality = SentenceGga.GgaQuality.DgpsFix;
						break;
					case 6:
						m_utGPSQuality = SentenceGga.GgaQuality.Estimated;
						break;
					default:
						m_utGPSQuality = SentenceGga.GgaQuality.Unknown;
						break;
				}
			}
			else
			{
				m_utGPSQuality = SentenceGga.GgaQuality.Unknown;
			}

			// From here on, fields 7 to 14 are read without an existence check, so the split
			// sentence must contain at least 15 items.
			if (base.IsNumeric(base.m_astrSentence[7]))
			{
				m_intSatellitesInView = Convert.ToInt32(base.m_astrSentence[7], System.Globalization.CultureInfo.InvariantCulture);
			}

			m_dblHorizontalDilution = base.FormatNumber(base.m_astrSentence[8]);
			m_dblAntennaAltitude = base.FormatNumber(base.m_astrSentence[9]);
			// Field 10, the altitude unit, is skipped, and the geoidal height is taken from field
			// 11.
			m_dblGeoidalHeight = base.FormatNumber(base.m_astrSentence[11]);

			// Field 12, the geoidal height unit, is skipped. The DGPS age is in field 13 and the
			// station id in field 14. Both stay 0 when the field is not numeric.
			if (base.IsNumeric(base.m_astrSentence[13]))
			{
				m_lngDGPSDataAge = Convert.ToInt64(base.m_astrSentence[13], System.Globalization.CultureInfo.InvariantCulture);
			}

			if (base.IsNumeric(base.m_astrSentence[14]))
			{
				m_lngDRStationID = Convert.ToInt64(base.m_astrSentence[14], System.Globalization.CultureInfo.InvariantCulture);
			}
		}

		/// <summary>
		/// UTC
		/// </summary>
		/// <value>
		/// The coordinated universal time (GMT) returned by the GPS receiver.
		/// </value>
		public DateTime Utc
		{
			get { return m_dtUTC; }
			set { m_dtUTC = value; }
		}

		/// <summary>
		/// Latitude
		/// </summary>
		/// <value>
		/// The latitude in decimal degrees.
		/// North is positive South is negative.
		/// </value>
		public double Latitude
		{
			get { return m_dblLatitude; }
			set { m_dblLatitude = value; }
		}

		/// <summary>
		/// Longitude
		/// </summary>
		/// <value>
		/// The longitude value in decimal degrees.
		/// East is positive West is negative.
		/// </value>
		public double Longitude
		{
			get { return m_dblLongitude; }
			set { m_dblLongitude = value; }
		}

		/// <summary>
		/// GPS Quality indicator
		/// </summary>
		/// <value>
		/// The current signal fix quality
		/// </value>
		public SentenceGga.GgaQuality GpsQuality
		{
			get { return m_utGPSQuality; }
			set { m_utGPSQuality = value; }
		}

		/// <summary>
		/// Satellites In View
		/// </summary>
		/// <value>
		/// The number of satellites being tracked
		/// </value>
		public int SatellitesInView
		{
			get { return m_intSatellitesInView; }
			set { m_intSatellitesInView = value; }
		}

		/// <summary>
		/// Horizontal Dilution
		/// </summary>
		/// <value>
		/// The horizontal dilution of precision
		/// </value>
		public double HorizontalDilution
		{
			get { return m_dblHorizontalDilution; }
			set { m_dblHorizontalDilution = value; }
		}

		/// <summary>
		/// Antenna Altitude
		/// </summary>
		/// <value>
		/// The altitude of the antenna in meters above mean sea level
		/// </value>
		public double AntennaAltitude
		{
			get { return m_dblAntennaAltitude; }
			set { m_dblAntennaAltitude = value; }
		}

		/// <summary>
		/// Geodial Height
		/// </summary>
		/// <value>
		/// The height of geoid along the WGS-84 earths ellipsoid
		/// </value>
		public double GeoidalHeight
		{
			get { return m_dblGeoidalHeight; }
			set { m_dblGeoidalHeight = value; }
		}

		/// <summary>
		/// DGPS Data Age
		/// </summary>
		/// <value>
		/// The time in seconds since the last type 1 or type 9 update
		/// </value>
		public long DgpsDataAge
		{
			get { return m_lngDGPSDataAge; }
			set { m_lngDGPSDataAge = value; }
		}

		/// <summary>
		/// DR Station ID
		/// </summary>
		/// <value>
		/// The differential reference station ID
		/// </value>
		public long DRStationId
		{
			get { return m_lngDRStationID; }
			set { m_lngDRStationID = value; }
		}
	}
}
