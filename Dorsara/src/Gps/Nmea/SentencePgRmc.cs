/*
 * Parses a Garmin receiver configuration sentence into read-only values. The base constructor
 * splits the text into m_astrSentence, Populate maps each positional field from 1 to 14 into a
 * typed field, and the getters return only what Populate stored. Enum-valued fields fall back to
 * Unknown when the field is absent or unrecognised. Numeric fields keep their default of 0, or an
 * empty datum, when absent or not numeric. No value can change after construction, since no
 * property has a setter.
 */
using System;
using Dorsara.Gps.Nmea;

namespace Dorsara.Gps.Nmea
{
	/// <summary>
	/// Sentence type PGRMC (Garmin Receiver Configuration) of NMEA 0183 V2.0 serial
	/// data protocol
	/// </summary>
	public class SentencePgRmc : Sentence
	{

		#region "Enums"
		/// <summary>
		/// Field 1 codes A, 2 and 3 map to Automatic, Exclusivley2D and Exclusivley3D; Unknown
		/// covers a missing or other code.
		/// </summary>
		public enum PgRmcFixMode : int
		{
			#region "N/A"
			Unknown = 0,
			Automatic = 1,
			Exclusivley2D = 2,
			Exclusivley3D = 3,
			#endregion
		}

		/// <summary>
		/// Field 9: A gives Automatic, D gives Differential, anything else Unknown.
		/// </summary>
		public enum PgRmcDifferentialMode: int
		{
			#region "N/A"
			Unknown = 0,
			Automatic = 1,
			Differential = 2,
			#endregion
		}

		/// <summary>
		/// Field 11 is a number: 0 is NoFilter, 1 Automatic, 2 to 255 TimeConstant, anything else
		/// Unknown.
		/// </summary>
		public enum PgRmcFilterMode: int
		{
			#region "N/A"
			Unknown = 0,
			NoFilter = 1,
			Automatic = 2,
			TimeConstant = 3,
			#endregion
		}

		/// <summary>
		/// Field 12: 1 gives None, 2 gives OneHertz.
		/// </summary>
		public enum PgRmcPulseMode: int
		{
			#region "N/A"
			Unknown = 0,
			None = 1,
			OneHertz = 2,
			#endregion
		}
		#endregion

		private PgRmcFixMode m_utFixMode;
		private double m_dblAltitude;
		/// <summary>
		/// Stays empty until field 3 holds a numeric code that GetDatum turns into a datum string.
		/// </summary>
		private string m_strEarthDatum = "";
		private double m_dblUEDSemiMajorAxis;
		private double m_dblUEDInverseFlatteningFactor;
		private double m_dblUEDDeltaX;
		private double m_dblUEDDeltaY;
		private double m_dblUEDDeltaZ;
		private PgRmcDifferentialMode m_utDifferentialMode;
		private int m_intBaudRate;
		private PgRmcFilterMode m_utFilterMode;
		/// <summary>
		/// Set only when the filter mode is TimeConstant; otherwise it stays 0.
		/// </summary>
		private int m_intFilterTimeConstant;
		private PgRmcPulseMode m_utPPSMode;
		/// <summary>
		/// Stored already scaled as (raw + 1) * 20, not as the raw field value.
		/// </summary>
		private int m_intPulseLength;
		private int m_intDeadReckoningValidTime;

		public SentencePgRmc(string sentence): base(sentence)
		{
			// Populate runs straight on the fields split by the base constructor; no sentence type
			// is compared here.
			this.Populate(sentence);
		}

		private void Populate(string strSentence)
		{
			int i = 0;
			int j = 0;

			if (base.SentenceItemExists(1))
			{
				// Upper-casing lets a lower-case a match; the digit cases are unaffected.
				switch (m_astrSentence[1].ToUpper(System.Globalization.CultureInfo.InvariantCulture))
				{
					case "A":
						m_utFixMode = PgRmcFixMode.Automatic;
						break;
					case "2":
						m_utFixMode = PgRmcFixMode.Exclusivley2D;
						break;
					case "3":
						m_utFixMode = PgRmcFixMode.Exclusivley3D;
						break;
					default:
						m_utFixMode = PgRmcFixMode.Unknown;
						break;
				}
			}
			else
			{
				m_utFixMode = PgRmcFixMode.Unknown;
			}

			if (base.SentenceItemExists(2))
			{
				m_dblAltitude = base.FormatNumber(m_astrSentence[2]);
			}
 
			// The IsNumeric guard keeps Convert.ToInt32 from throwing on a non-numeric datum code.
			if (base.SentenceItemExists(3) && base.IsNumeric(m_astrSentence[3]))
			{
				m_strEarthDatum = base.GetDatum(Convert.ToInt32(m_astrSentence[3], System.Globalization.CultureInfo.InvariantCulture));
			}

			if (base.SentenceItemExists(4))
			{
				m_dblUEDSemiMajorAxis = base.FormatNumber(m_astrSentence[4]);
			}

			if (base.SentenceItemExists(5))
			{
				m_dblUEDInverseFlatteningFactor = base.FormatNumber(m_astrSentence[5]);
			}

			if (base.SentenceItemExists(6))
			{
				m_dblUEDDeltaX = base.FormatNumber(m_astrSentence[6]);
			}

			if (base.SentenceItemExists(7))
			{
				m_dblUEDDeltaY = base.FormatNumber(m_astrSentence[7]);
			}

			if (base.SentenceItemExists(8))
			{
				m_dblUEDDeltaZ = base.FormatNumber(m_astrSentence[8]);
			}

			if (base.SentenceItemExists(9))
			{
				switch (m_astrSentence[9].ToUpper(System.Globalization.CultureInfo.InvariantCulture))
				{
					case "A":
						m_utDifferentialMode = PgRmcDifferentialMode.Automatic;
						break;
					case "D":
						m_utDifferentialMode = PgRmcDifferentialMode.Differential;
						break;
					default:
						m_utDifferentialMode = PgRmcDifferentialMode.Unknown;
						break;
				}
			}
			else
			{
				m_utDifferentialMode = PgRmcDifferentialMode.Unknown;
			}

			if (base.SentenceItemExists(10) && base.IsNumeric(m_astrSentence[10]))
			{
				m_intBaudRate = Convert.ToInt32(m_astrSentence[10], System.Globalization.CultureInfo.InvariantCulture);
			}

			if (base.SentenceItemExists(11))
			{
				if (base.IsNumeric(m_astrSentence[11]))
				{
					i = Convert.ToInt32(m_astrSentence[11], System.Globalization.CultureInfo.InvariantCulture);

					// Example: field 11 "15" gives TimeConstant with FilterTimeConstant 15; "300"
					// falls outside 2..255 and gives Unknown, leaving the constant at 0.
					switch(i)
					{
						case 0:
							m_utFilterMode = PgRmcFilterMode.NoFilter;
							break;
						case 1:
							m_utFilterMode = PgRmcFilterMode.Automatic;
							break;
						default:
							if (i >= 2 && i <= 255)
							{
								m_utFilterMode = PgRmcFilterMode.TimeConstant;
								m_intFilterTimeConstant = i;
							}
							else
							{
								m_utFilterMode = PgRmcFilterMode.Unknown;
							}
							break;
					}
				}
				else
				{
					m_utFilterMode = PgRmcFilterMode.Unknown;
				}
			}
			else
			{
				m_utFilterMode = PgRmcFilterMode.Unknown;
			}

			if (base.SentenceItemExists(12))
			{
				// The numeric check runs first, then the text itself is compared, so only the
				// exact strings 1 and 2 select a mode.
				if (base.IsNumeric(m_astrSentence[12]))
				{
					switch(m_astrSentence[12].ToUpper(System.Globalization.CultureInfo.InvariantCulture))
					{
						case "1":
							m_utPPSMode = PgRmcPulseMode.None;
							break;
						case "2":
							m_utPPSMode = PgRmcPulseMode.OneHertz;
							break;
						default:
							m_utPPSMode = PgRmcPulseMode.Unknown;
							break;
					}
				}
				else
				{
					m_utPPSMode = PgRmcPulseMode.Unknown;
				}
			}
			else
			{
				m_utPPSMode = PgRmcPulseMode.Unknown;
			}

			if (base.SentenceItemExists(13) && base.IsNumeric(m_astrSentence[13]))
			{
				j = Convert.ToInt32(m_astrSentence[13], System.Globalization.CultureInfo.InvariantCulture);
				// Example: a raw value of 4 gives (4 + 1) * 20 = 100; 0 gives 20.
				m_intPulseLength = (j + 1) * 20;
			}

			if (base.SentenceItemExists(14) && base.IsNumeric(m_astrSentence[14]))
			{
				m_intDeadReckoningValidTime = Convert.ToInt32(m_astrSentence[14], System.Globalization.CultureInfo.InvariantCulture);
			}
		}

		/// <summary>
		/// Getters only; each returns what Populate stored during construction.
		/// </summary>
		public PgRmcFixMode FixMode
		{
			get { return m_utFixMode; }
		}

		public double Altitude
		{
			get { return m_dblAltitude; }
		}

		public string EarthDatum
		{
			get { return m_strEarthDatum; }
		}

		public double UedSemiMajorAxis
		{
			get { return m_dblUEDSemiMajorAxis; }
		}

		public double UedInverseFlatteningFactor
		{
			get { return m_dblUEDInverseFlatteningFactor; }
		}

		public double UedDeltaX
		{
			get { return m_dblUEDDeltaX; }
		}

		public double UedDeltaY
		{
			get { return m_dblUEDDeltaY; }
		}

		public double UedDeltaZ
		{
			get { return m_dblUEDDeltaZ; }
		}

		public PgRmcDifferentialMode DifferentialMode
		{
			get { return m_utDifferentialMode; }
		}

		public int BaudRate
		{
			get { return m_intBaudRate; }
		}

		public PgRmcFilterMode FilterMode
		{
			get { return m_utFilterMode; }
		}

		public int FilterTimeConstant
		{
			get { return m_intFilterTimeConstant; }
		}

		public PgRmcPulseMode PpsMode
		{
			get { return m_utPPSMode; }
		}

		public int PulseLength
		{
			get { return m_intPulseLength; }
		}

		public int DeadReckoningValidTime
		{
			get { return m_intDeadReckoningValidTime; }
		}
	}
}
