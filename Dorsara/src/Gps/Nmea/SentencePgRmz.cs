/*
 * Reads an altitude and the kind of fix it came from out of a Garmin sentence, exposing both
 * read-only.
 */
using System;
using Dorsara.Gps.Nmea;

namespace Dorsara.Gps.Nmea
{
	/// <summary>
	/// Sentence type PGRMZ (Garmin Position Dimension [Altitude] Data) of NMEA 
	/// 0183 V2.0 serial data protocol
	/// </summary>
	public class SentencePgRmz : Sentence
	{
		#region "Enums"
		public enum PgRmzPositionFix: int
		{
			#region "N/A"
			DimensionsUnknown = 0,
			UserAltitude = 1,
			GpsAltitude = 2,
			#endregion
		}
		#endregion

		private double m_dblAltitude;
		private PgRmzPositionFix m_utPositionFix;

		public SentencePgRmz(string sentence): base(sentence)
		{
			this.Populate(sentence);
		}

		private void Populate(string strSentence)
		{
			// Unlike field 3, field 1 is read without a SentenceItemExists check.
			m_dblAltitude = base.FormatNumber(m_astrSentence[1]);

			if (base.SentenceItemExists(3))
			{
				// Field codes do not match enum numbers: text 2 becomes UserAltitude (1) and 3
				// becomes GpsAltitude (2), so casting the raw field to the enum would misread it.
				switch (m_astrSentence[3].ToUpper(System.Globalization.CultureInfo.InvariantCulture))
				{
					case "2":
						m_utPositionFix = PgRmzPositionFix.UserAltitude;
						break;
					case "3":
						m_utPositionFix = PgRmzPositionFix.GpsAltitude;
						break;
					default:
						m_utPositionFix = PgRmzPositionFix.DimensionsUnknown;
						break;
				}
			}
			else
			{
				m_utPositionFix = PgRmzPositionFix.DimensionsUnknown;
			}
		}

		public double Altitude
		{
			get { return m_dblAltitude; }
		}

		public PgRmzPositionFix PositionFix
		{
			get { return m_utPositionFix; }
		}

	}
}
