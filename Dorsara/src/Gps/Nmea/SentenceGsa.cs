using System;
using Dorsara.Gps.Nmea;

namespace Dorsara.Gps.Nmea
{
	/// <summary>
	/// Sentence type GSA (GPS DOP and Active Satellites) of NMEA 0183 V2.0 
	/// serial data protocol
	/// </summary>
	public class SentenceGsa : Sentence
	{

		/// <summary>
		/// Enums which represent the different
		/// possible states for the GPS mode.
		/// </summary>
		public enum GsaMode : int
		{
			#region "N/A"
			ModeUnknown = 0,
			ModeAutomatic = 1,
			ModeManual = 2,
			#endregion
		}

		/// <summary>
		/// Enums which represent the different
		/// possible states for the GPS fix type.
		/// </summary>
		public enum GsaFixType : int
		{
			#region "N/A"
			FixTypeUnknown = 0,
			FixTypeNotAvailable = 1,
			FixType2D = 2,
			FixType3D = 3,
			#endregion
		}

		private const string C_SENTENCE_TYPE = "GSA";
		private SentenceGsa.GsaMode m_utMode;
		private SentenceGsa.GsaFixType m_utFixType;
		private GsaSatelliteCollection m_colSatellites = new GsaSatelliteCollection();
		private double m_dblPositionDilution;
		private double m_dblHorizontalDilution;
		private double m_dblVerticalDilution;

		/// <summary>
		/// Constructor - Creates a new instance of the SentenceGSA class
		/// </summary>
		/// <param name="sentence">
		/// The NMEA sentence as recieved from the GPS receiver
		/// </param>
		public SentenceGsa(string sentence): base(sentence)
		{
			try
			{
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
				throw new InvalidSentence(e.Message , e);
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
			// i indexes the satellite fields, and intLen marks where the three dilution values
			// start.
			int i = 0;
			int intLen = 0;
			GsaSatellite objSatellite = null;

			//If the field in the NMEA sentence is populated set property value
			//Populate the GPS mode indicator according to the value of the
			//mode field in the NMEA sentence
			if (base.SentenceItemExists(1))
			{
				// Mode letters are matched after upper-casing. Anything other than A or M,
				// including a missing field, becomes ModeUnknown.
				switch (base.m_astrSentence[1].ToUpper(System.Globalization.CultureInfo.InvariantCulture))
				{
					case "A":
						m_utMode = SentenceGsa.GsaMode.ModeAutomatic;
						break;
					case "M":
						m_utMode = SentenceGsa.GsaMode.ModeManual;
						break;
					default:
						m_utMode = SentenceGsa.GsaMode.ModeUnknown;
						break;
				}
			}
			else
			{
				m_utMode = SentenceGsa.GsaMode.ModeUnknown;
			}

			//Populate the GPS fix type indicator according to the value of the 
			//fix type in the NMEA sentence
			if (base.SentenceItemExists(2))
			{
				// Fix type 1 means no fix is available, and 2 or 3 give the dimension. Any other
				// value becomes FixTypeUnknown, the enum's 0.
				switch (base.m_astrSentence[2].ToUpper(System.Globalization.CultureInfo.InvariantCulture))
				{
					case "1":
						m_utFixType = SentenceGsa.GsaFixType.FixTypeNotAvailable;
						break;
					case "2":
						m_utFixType = SentenceGsa.GsaFixType.FixType2D;
						break;
					case "3":
						m_utFixType = SentenceGsa.GsaFixType.FixType3D;
						break;
					default:
						m_utFixType = SentenceGsa.GsaFixType.FixTypeUnknown;
						break;
				}
			}
			else
			{
				m_utFixType = SentenceGsa.GsaFixType.FixTypeUnknown;
			}

			//Populate the satellites collection with the satellites that are
			//part of the fix
			intLen = base.m_astrSentence.Length - 3;
			// Satellite ids run from field 3 up to, but not including, the last three fields. For
			// example, with 18 items, fields 3 to 14 are satellites and fields 15 to 17 are PDOP,
			// HDOP and VDOP. Empty slots are not numeric and are skipped, so the collection holds
			// only the ids actually reported.
			for (i = 3; i <= intLen - 1; i++)
			{
				if (base.IsNumeric(base.m_astrSentence[i]))
				{
					objSatellite = new GsaSatellite();
					objSatellite.SatellitePrn = Convert.ToInt32(base.m_astrSentence[i], System.Globalization.CultureInfo.InvariantCulture);
					m_colSatellites.Add(objSatellite);
					objSatellite = null;
				}
			}

			//Set dilution properties with values extracted from the NMEA sentence
			intLen = base.m_astrSentence.Length;
			// The dilution values are located from the end of the array, so they are found
			// whatever number of satellite fields comes before them.
			m_dblPositionDilution = base.FormatNumber(base.m_astrSentence[intLen - 3]);
			m_dblHorizontalDilution = base.FormatNumber(base.m_astrSentence[intLen - 2]);
			m_dblVerticalDilution = base.FormatNumber(base.m_astrSentence[intLen - 1]);
		}

		/// <summary>
		/// GPS Mode
		/// </summary>
		/// <value>
		/// The GPS mode either automatic or manual
		/// </value>
		public SentenceGsa.GsaMode Mode
		{
			get { return m_utMode; }
			set { m_utMode = value; }
		}

		/// <summary>
		/// Fix Type
		/// </summary>
		/// <value>
		/// The type of GPS fix.
		/// </value>
		public SentenceGsa.GsaFixType FixType
		{
			get { return m_utFixType; }
			set { m_utFixType = value; }
		}

		/// <summary>
		/// Satellites
		/// </summary>
		/// <value>
		/// Collection of GsaSatellite objects which comprise the 
		/// current fix.
		/// </value>
		public GsaSatelliteCollection Satellites
		{
			get { return m_colSatellites; }
			set { m_colSatellites = value; }
		}

		/// <summary>
		/// PDOP
		/// </summary>
		/// <value>
		/// The position dilution of precision
		/// </value>
		public double PositionDilution
		{
			get { return m_dblPositionDilution; }
			set { m_dblPositionDilution = value; }
		}

		/// <summary>
		/// HDOP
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
		/// VDOP
		/// </summary>
		/// <value>
		/// The vertical dilution of precision
		/// </value>
		public double VerticalDilution
		{
			get { return m_dblVerticalDilution; }
			set { m_dblVerticalDilution = value; }
		}
	}
}
