using System;
using Dorsara.Gps.Nmea;
namespace Dorsara.Gps.Nmea
{
	/// <summary>
	/// Sentence type GLL (Geographic Position - Latitude/Longitude) of NMEA 0183 
	/// ver 2.0 serial data protocol
	/// </summary>
	public class SentenceGll : Sentence
	{

		private const string C_SENTENCE_TYPE = "GLL";
		private double m_dblLatitude;
		private double m_dblLongitude;
		private DateTime m_dtUTC = Convert.ToDateTime("01 Jan 0001", System.Globalization.CultureInfo.InvariantCulture);
		private bool m_blnDataValid;

		/// <summary>
		/// Constructor - Creates a new instance of the SentenceGLL class
		/// </summary>
		/// <param name="sentence">
		/// The NMEA sentence as recieved from the GPS receiver
		/// </param>
		public SentenceGll(string sentence): base(sentence)
		{

			try
			{
				if (TypeId.ToUpper(System.Globalization.CultureInfo.InvariantCulture) == C_SENTENCE_TYPE)
				{
					this.Populate(sentence);
				}
				else
				{
					throw new InvalidSentence( C_MSG_001);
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

			//If the field in the NMEA sentence is populated set property value
			if (base.SentenceItemExists(2))
			{
				// GLL has no time before the position, so latitude starts at field 1, one field
				// earlier than in GGA.
				m_dblLatitude = base.FormatPosition(base.m_astrSentence[1] + base.m_astrSentence[2]);
			}

			if (base.SentenceItemExists(4))
			{
				m_dblLongitude = base.FormatPosition(base.m_astrSentence[3] + base.m_astrSentence[4]);
			}

			if (base.SentenceItemExists(5))
			{
				m_dtUTC = Convert.ToDateTime(base.FormatTime(base.m_astrSentence[5]), System.Globalization.CultureInfo.InvariantCulture);
			}

			// Populate the Data Valid indicator according to the position fix data in the 
			// received sentence
			if (base.SentenceItemExists(6))
			{
				// Only "A", in either case, marks the data as valid; any other status is invalid.
				if (base.m_astrSentence[6].ToUpper(System.Globalization.CultureInfo.InvariantCulture) == "A")
                {
					m_blnDataValid = true;
                }
                else
                {
                    m_blnDataValid = false;
                }
            }
            else
            {
                // A missing status field is treated as valid rather than invalid.
                m_blnDataValid = true;
            }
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
		/// Data Valid
		/// </summary>
		/// <value>
		///  The validity of the data returned by the 
		/// receiver.
		/// </value>
		/// <remarks>
		/// True = Data is valid, False = Data is not valid
		/// </remarks>
		public bool DataValid
		{
			get { return m_blnDataValid; }
			set { m_blnDataValid = value; }
		}
	}
}
