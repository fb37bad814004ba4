using System;
using Dorsara.Gps.Nmea;

namespace Dorsara.Gps.Nmea
{
    /// <summary>
    /// Class that implements the PMGNALM message that tells us about the
    /// almanac data and the GPS almanac contents.
    /// </summary>
    public class SentencePmgnAlm : Sentence
    {
        // Constant contains the sentence type to check.
        private const string SENTENCE_TYPE = "PMGNALM";
        // Variables that will hold the Almanac Data.
        private int m_totalMessages;
        private int m_messageNumber;
        private int m_prnNumber;
        private int m_weekNumber;
        private int m_svHealth;
        private int m_eccentricity;
        private int m_refTime;
        private int m_inclinationAngle;
        private int m_rightAscensionRate;
        private int m_rootSemiMajorAxis;
        private int m_perigee;
        private int m_longitudeOfAscensionNode;
        private int m_meanAnomaly;
        private int m_clockF0;
        private int m_clockF1;

        /// <summary>
        /// Constructor for the PMGN ALM class that will take a GPS nmea data
        /// string and retrieve the almanac data.
        /// </summary>
        /// <param name="sentence">the NMEA sentence of the type ALM that is 
        /// retrieved by the receiver.</param>
        public SentencePmgnAlm(string sentence) 
            : base(sentence)
	    {
		    try
		    {
			    // Compared with the full type "PMGNALM", not a three-letter code.
			    if (TypeId.ToUpper(System.Globalization.CultureInfo.InvariantCulture) == SENTENCE_TYPE)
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
	    /// NMEA sentence.
	    /// </summary>
	    /// <param name="p_strSentence">
	    /// The NMEA ALM gps sentence.
	    /// </param>
	    private void Populate(string p_strSentence)
	    {
		    //If the field in the NMEA sentence is populated set property value
		    if (base.SentenceItemExists(1))
		    {
                // The counters are parsed as numbers and then converted back to int.
                // Convert.ToInt32 rounds to the nearest integer, with halves going to even.
                this.m_totalMessages = Convert.ToInt32(base.FormatNumber(base.m_astrSentence[1]), 
                    System.Globalization.CultureInfo.InvariantCulture);
		    }

            if (base.SentenceItemExists(2))
            {
                this.m_messageNumber = Convert.ToInt32(base.FormatNumber(base.m_astrSentence[2]),
                    System.Globalization.CultureInfo.InvariantCulture);
            }

            if (base.SentenceItemExists(3))
            {
                this.m_prnNumber = Convert.ToInt32(base.FormatNumber(base.m_astrSentence[3]),
                    System.Globalization.CultureInfo.InvariantCulture);
            }

            if (base.SentenceItemExists(4))
            {
                this.m_weekNumber = Convert.ToInt32(base.FormatNumber(base.m_astrSentence[4]),
                    System.Globalization.CultureInfo.InvariantCulture);
            }

            // Health keeps the raw hex code. It is not converted to a status.
            if (base.SentenceItemExists(5))
            {
                // From field 5 onwards, every field is parsed as hexadecimal. For example, "1F"
                // gives 31. Text that is not hex throws a FormatException out of the constructor.
                this.m_svHealth = Convert.ToInt32(base.m_astrSentence[5], 16);
            }

            if (base.SentenceItemExists(6))
            {
                // A hex string with its top bit set, such as "FFFFFFFF", becomes negative (-1).
                // Nine or more digits overflow and throw.
                this.m_eccentricity = Convert.ToInt32(base.m_astrSentence[6], 16);
            }

            if (base.SentenceItemExists(7))
            {
                this.m_refTime = Convert.ToInt32(base.m_astrSentence[7], 16);
            }

            if (base.SentenceItemExists(8))
            {
                this.m_inclinationAngle = Convert.ToInt32(base.m_astrSentence[8], 16);
            }

            if (base.SentenceItemExists(9))
            {
                this.m_rightAscensionRate = Convert.ToInt32(base.m_astrSentence[9], 16);
            }

            if (base.SentenceItemExists(10))
            {
                this.m_rootSemiMajorAxis = Convert.ToInt32(base.m_astrSentence[10], 16);
            }

            if (base.SentenceItemExists(11))
            {
                this.m_perigee = Convert.ToInt32(base.m_astrSentence[11], 16);
            }

            if (base.SentenceItemExists(12))
            {
                this.m_longitudeOfAscensionNode = Convert.ToInt32(base.m_astrSentence[12], 16);
            }

            if (base.SentenceItemExists(13))
            {
                this.m_meanAnomaly = Convert.ToInt32(base.m_astrSentence[13], 16);
            }

            if (base.SentenceItemExists(14))
            {
                this.m_clockF0 = Convert.ToInt32(base.m_astrSentence[14], 16);
            }

            if (base.SentenceItemExists(15))
            {
                // Each orbital value is stored as a raw integer, and no scale factors are applied.
                this.m_clockF1 = Convert.ToInt32(base.m_astrSentence[15], 16);
            }
	    }

	    /// <summary>
	    /// Total Sentences
	    /// </summary>
	    /// <value>
	    /// Total sentences that are being sent containing almanac data.
	    /// </value>
	    public int TotalMessages
	    {
            get { return this.m_totalMessages; }
	    }

	    /// <summary>
	    /// Message Number
	    /// </summary>
	    /// <value>
        /// Current message number in the sequence of almanac data messages.
	    /// </value>
        public int MessageNumber
	    {
            get { return this.m_messageNumber; }
	    }

        /// <summary>
        /// The satellite Id of the GPS satellite that the almanac data belongs
        /// to.
        /// </summary>
        public int SatelliteId
        {
            get { return this.m_prnNumber; }
        }

        /// <summary>
        /// The week that the almanac data for this satellite belongs to.
        /// </summary>
        public int WeekNumber
        {
            get { return this.m_weekNumber; }
        }

        /// <summary>
        /// The health of the current GPS satellite.  This is a value in hex
        /// that needs to be compared with a map of health values in order to
        /// determine what the health is.
        /// </summary>
        public int Health
        {
            get { return this.m_svHealth; }
        }

        /// <summary>
        /// The eccentricity of the satellites orbit.
        /// </summary>
        public int Eccentricity
        {
            get { return this.m_eccentricity; }
        }

        /// <summary>
        /// The reference time of the data being sent.  This value is what the almanac
        /// data is anchored to, that is the UTC time that the orbital calculations
        /// are mostly based on.
        /// </summary>
        public int ReferenceTime
        {
            get { return this.m_refTime; }
        }

        /// <summary>
        /// The inclination angle of the satellite orbit.
        /// </summary>
        public int InclinationAngle
        {
            get { return this.m_inclinationAngle; }
        }

        /// <summary>
        /// The right ascension rate of the satellite.
        /// </summary>
        public int RightAscensionRate
        {
            get { return this.m_rightAscensionRate; }
        }

        /// <summary>
        /// The square root of the semi major axis of the satellite's orbit.
        /// </summary>
        public int RootOfSemiMajorAxis
        {
            get { return this.m_rootSemiMajorAxis; }
        }

        /// <summary>
        /// The perigee.
        /// </summary>
        public int Perigee
        {
            get { return this.m_perigee; }
        }

        /// <summary>
        /// The longitude of the ascending node.
        /// </summary>
        public int LongitudeOfAscensionNode
        {
            get { return this.m_longitudeOfAscensionNode; }
        }

        /// <summary>
        /// The mean anomaly.
        /// </summary>
        public int MeanAnomaly
        {
            get { return this.m_meanAnomaly; }
        }

        /// <summary>
        /// Clock correction.
        /// </summary>
        public int ClockCorrectionF0
        {
            get { return this.m_clockF0; }
        }

        /// <summary>
        /// Clock correction.
        /// </summary>
        public int ClockCorrectionF1
        {
            get { return this.m_clockF1; }
        }
    }
}
