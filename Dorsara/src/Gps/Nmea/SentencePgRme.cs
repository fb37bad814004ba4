/*
 * Reads three estimated position error values from a Garmin sentence; each stays 0 when its field
 * is absent.
 */
using Dorsara.Gps.Nmea;

namespace Dorsara.Gps.Nmea
{
	/// <summary>
	/// Sentence type PGRME (Garmin Estimate position Error) of NMEA 0183 V2.0 serial data protocol
	/// </summary>
	public class SentencePgRme : Sentence
	{
		private double m_dblEstimatedHPE;
		private double m_dblEstimatedVPE;
		private double m_dblOverallSphericalEPE;

		/// <summary>
		/// Populate runs directly on the fields split by the base constructor.
		/// </summary>
		public SentencePgRme(string sentence): base(sentence)
		{
			this.Populate(sentence);
		}

		private void Populate(string strSentence)
		{
			// Values sit at fields 1, 3 and 5; the even fields in between are not read.
			if (base.SentenceItemExists(1))
			{
				m_dblEstimatedHPE = base.FormatNumber(m_astrSentence[1]);
			}

			if (base.SentenceItemExists(3))
			{
				m_dblEstimatedVPE = base.FormatNumber(m_astrSentence[3]);
			}	

			if (base.SentenceItemExists(5))
			{
				m_dblOverallSphericalEPE = base.FormatNumber(m_astrSentence[5]);
			}		
		}

		public double EstimatedHpe
		{
			get { return m_dblEstimatedHPE; }
		}

		public double EstimatedVpe
		{
			get { return m_dblEstimatedVPE; }
		}

		public double OverallSphericalEpe
		{
			get { return m_dblOverallSphericalEPE; }
		}
	}
}
