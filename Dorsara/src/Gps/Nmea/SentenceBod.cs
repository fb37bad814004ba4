using System;
using Dorsara.Gps.Nmea;

namespace Dorsara.Gps.Nmea
{
	/// <summary>
	/// Sentence Type BOD (Bearing Origin to Destination) of NMEA 0183 ver 2.0 serial data protocol
	/// </summary>
	public class SentenceBod : Sentence
	{
		/// <summary>
		/// Compared against TypeId after it is upper-cased with the invariant culture, so a
		/// lower-case sentence type is accepted as well.
		/// </summary>
		private const string C_SENTENCE_TYPE = "BOD";
		private double m_dblBearingDegreesTrue;
		private double m_dblBearingDegreesMagnetic;
		private string m_strToWaypoint = "";
		private string m_strFromWaypoint = "";

		/// <summary>
		/// Constructor - Creates a new instance class SentenceBod
		/// </summary>
		/// <param name="sentence">
		/// The NMEA sentence as recieved from the GPS receiver
		/// </param>
		public SentenceBod(string sentence): base(sentence)
		{
			try
			{
				// Populate runs only when the type matches; any other sentence type throws
				// InvalidSentence with the shared message C_MSG_001.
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
				throw e;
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
			//if not set to empty string
			if (base.SentenceItemExists(1))
			{
				// Field 1 holds the true bearing; field 2 is skipped, so the magnetic bearing is
				// read from field 3.
				m_dblBearingDegreesTrue = base.FormatNumber(base.m_astrSentence[1]);
			}

			if (base.SentenceItemExists(3))
			{
				m_dblBearingDegreesMagnetic = base.FormatNumber(base.m_astrSentence[3]);
			}

			// Field 5 is the destination waypoint and field 6 is the origin. Both stay as empty
			// strings when the field is absent.
			if (base.SentenceItemExists(5))
			{
				m_strToWaypoint = base.m_astrSentence[5];
			}

			if (base.SentenceItemExists(6))
			{
				m_strFromWaypoint = base.m_astrSentence[6];
			}
		}

		/// <summary>
		/// Degrees True
		/// </summary>
		/// <value>
		/// The bearing from start to destination waypoint in degrees
		/// in relation to True North
		/// </value>
		public double BearingDegreesTrue
		{
			get { return m_dblBearingDegreesTrue; }
			set { m_dblBearingDegreesTrue = value; }
		}

		/// <summary>
		/// Degrees Magnetic
		/// </summary>
		/// <value>
		/// The bearing from start to destination waypoint in degrees
		/// in relation to Magnetic North
		/// </value>
		public double BearingDegreesMagnetic
		{
			get { return m_dblBearingDegreesMagnetic; }
			set { m_dblBearingDegreesMagnetic = value; }
		}

		/// <summary>
		/// Destination Waypoint
		/// </summary>
		/// <value>
		/// The name of the destination waypoint
		/// </value>
		public string ToWaypoint
		{
			get { return m_strToWaypoint; }
			set { m_strToWaypoint = value; }
		}

		/// <summary>
		/// Origination Waypoint
		/// </summary>
		/// <value>
		/// The name of the origination waypoint
		/// </value>
		public string FromWaypoint
		{
			get { return m_strFromWaypoint; }
			set { m_strFromWaypoint = value; }

		}
	}
}
