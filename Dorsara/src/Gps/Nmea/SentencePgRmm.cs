using Dorsara.Gps.Nmea;

namespace Dorsara.Gps.Nmea
{
	/// <summary>
	/// Sentence type PGRMM (Garmin Map Datum) of NMEA 0183 V2.0 serial data protocol
	/// </summary>
	public class SentencePgRmm : Sentence
	{
		private string m_strActiveDatum = "";

		public SentencePgRmm(string sentence): base(sentence)
		{
			this.Populate(sentence);
		}

		private void Populate(string strSentence)
		{
			if (base.SentenceItemExists(1))
			{
				// The datum name is stored as sent; it is not translated.
				m_strActiveDatum = m_astrSentence[1];
			}
		}

		public string ActiveDatum
		{
			get {return m_strActiveDatum;}
		}
	}
}
