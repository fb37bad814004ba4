using System;
using System.Runtime.InteropServices;
using Dorsara.Gps.Nmea;

namespace Dorsara.Gps.Nmea
{
	/// <summary>
	/// Sentence Type GSV (GPS Satellites in View) of NMEA 0183 
	/// V2.0 serial data protocol
	/// </summary>
	public class SentenceGsv : Sentence
	{
		private const string C_SENTENCE_TYPE = "GSV";
		private int m_intTotalGSVSentences;
		private int m_intCurrentGSVSentence;
		private int m_intSatellitesInView;
		private GsvSatelliteCollection m_colSatellites = new GsvSatelliteCollection();

		/// <summary>
		/// Constructor - Creates a new instance of the 
		/// SentenceGSV class
		/// </summary>
		/// <param name="sentence">
		/// The NMEA sentence as recieved from the GPS receiver
		/// </param>
		public SentenceGsv(string sentence) : base(sentence)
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
			int i = 0;
			GsvSatellite objSatellite = null;

			//If the field in the NMEA sentence is populated set property value
			//if not set to zero
			if (base.SentenceItemExists(1) && base.IsNumeric(base.m_astrSentence[1]))
			{
				m_intTotalGSVSentences = Convert.ToInt32(base.m_astrSentence[1], System.Globalization.CultureInfo.InvariantCulture);
			}

			if (base.SentenceItemExists(2) && base.IsNumeric(base.m_astrSentence[2]))
			{
				m_intCurrentGSVSentence = Convert.ToInt32(base.m_astrSentence[2], System.Globalization.CultureInfo.InvariantCulture);
			}

			if (base.SentenceItemExists(3) && base.IsNumeric(base.m_astrSentence[3]))
			{
				m_intSatellitesInView = Convert.ToInt32(base.m_astrSentence[3], System.Globalization.CultureInfo.InvariantCulture);
			}

			//Populate the satellites collection with the satellites that are 
			//in view
			for (i = 4; i <= m_astrSentence.Length - 1; i = i + 4)
			{
				// A group is added only when its id is numeric. Elevation, azimuth and SNR each
				// stay at their default when not numeric.
				if (base.IsNumeric(base.m_astrSentence[i]))
				{
					objSatellite = new GsvSatellite();
					objSatellite.SatellitePrn = Convert.ToInt32(base.m_astrSentence[i], System.Globalization.CultureInfo.InvariantCulture);

					if (base.IsNumeric(base.m_astrSentence[i + 1]))
					{
						objSatellite.SatelliteElevation = Convert.ToInt32(base.m_astrSentence[i + 1], System.Globalization.CultureInfo.InvariantCulture);
					}

					if (base.IsNumeric(base.m_astrSentence[i + 2]))
					{
						objSatellite.SatelliteAzimuth = Convert.ToInt32(base.m_astrSentence[i + 2], System.Globalization.CultureInfo.InvariantCulture);
					}

					if (base.IsNumeric(base.m_astrSentence[i + 3]))
					{
						objSatellite.SignalToNoiseRatio = Convert.ToInt32(base.m_astrSentence[i + 3], System.Globalization.CultureInfo.InvariantCulture);
					}

					m_colSatellites.Add(objSatellite);
					objSatellite = null;
				}
			}
		}

		/// <summary>
		/// Total GSV Sentences
		/// </summary>
		/// <value>
		/// The total number of GSV sentences that need to be combined
		/// to get full satellite information between 1 and 3
		/// </value>
		public int TotalGsvSentences
		{
			get { return m_intTotalGSVSentences; }
			set { m_intTotalGSVSentences = value; }
		}

		/// <summary>
		/// Current GSV Sentence
		/// </summary>
		/// <value>
		/// The number of the current GSV sentence.
		/// </value>
		public int CurrentGsvSentence
		{
			get { return m_intCurrentGSVSentence; }
			set { m_intCurrentGSVSentence = value; }
		}

		/// <summary>
		/// Satellites In View
		/// </summary>
		/// <value>
		/// The number of satellites in view
		/// </value>
		public int SatellitesInView
		{
			get { return m_intSatellitesInView; }
			set { m_intSatellitesInView = value; }
		}

		/// <summary>
		/// Satellites
		/// </summary>
		/// <value>
		/// A collection of GsvSatellite objects
		/// </value>
		public GsvSatelliteCollection Satellites
		{
			get { return m_colSatellites; }
			set { m_colSatellites = value; }
		}
	}
}
