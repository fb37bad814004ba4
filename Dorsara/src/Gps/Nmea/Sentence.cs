/*
 * Parses one NMEA-style text sentence and decodes its parts. The string constructor hands the text
 * to Populate. Populate checks that it starts with '$', then verifies the XOR checksum or appends
 * one. It then cuts the text at the first '*', splits the rest on commas, and decodes the first
 * field into talker, type or manufacturer codes with names from the lookup tables. The fields,
 * checksum and sentence text are kept in instance fields, so the properties and helpers return
 * parsed data only after that constructor has run. The internal helpers convert field text to and
 * from numbers, ddmm.mmm positions, ddmmyy dates, hhmmss times and datum indices.
 */
using System;
using System.Globalization;


namespace Dorsara.Gps.Nmea
{
	/// <summary>
	/// Every parsed value is written by Populate during construction, and no member of this class
	/// writes those fields afterwards. Which identity properties can be read depends on
	/// m_blnProprietary; reading the wrong group throws NotSupportedException.
	/// </summary>
	public class Sentence
	{
		#region Member Variables
		/// <summary>
		/// Checksum computed by CalculateChecksum and stored by ValidateChecksum. It stays 0 until
		/// Populate runs, and a mismatch sets it to -1 just before Populate throws
		/// ChecksumException.
		/// </summary>
		long m_lngChecksum;
		/// <summary>
		/// Comma-separated fields of the sentence, with everything from the first '*' removed.
		/// Element 0 is the address field including the leading '$' (for example "$GPGGA"), and the
		/// data fields follow in order, with empty ones kept as empty strings. It is null until
		/// Populate succeeds, so SentenceItemExists and any other reader need a parsed instance.
		/// </summary>
		internal string[] m_astrSentence;
		/// <summary>
		/// Text returned by ToString. Populate stores the input as given; when the input had no
		/// checksum, ValidateChecksum replaces it with the input plus '*' and the two-digit hex
		/// checksum.
		/// </summary>
		internal string m_strSentence = "";
		
		/// <summary>
		/// Identity codes and descriptions decoded from the address field. A standard sentence
		/// fills only the talker and type pairs, and a proprietary one fills only the type and
		/// manufacturer pairs, so the rest stay empty strings.
		/// </summary>
		string m_strTalkerID = "";
		string m_strTalkerDescription = "";
		string m_strTypeId = "";
		string m_strTypeDescription = "";
		string m_strManufacturerID = "";
		string m_strManufacturerDescription = "";
		/// <summary>
		/// Set by Populate from the character after '$'. The ID and description properties read it
		/// and throw NotSupportedException when asked for a value that does not belong to the
		/// current kind of sentence.
		/// </summary>
		bool m_blnProprietary = false;

		//Error messages
		internal const string C_MSG_001 = "An instance of this object cannot be created with the Sentence passed in the constructor as it is of the wrong type.";
		/// <summary>
		/// Message 002 goes with the ChecksumException from Populate, and 005 with the
		/// InvalidSentence thrown when the shape check fails. Message 003 goes with the
		/// NotSupportedException from the talker and type-description properties on proprietary
		/// sentences, and 004 with the one from the manufacturer properties on standard sentences.
		/// </summary>
		internal const string C_MSG_002 = "The checksum in the sentence is incorrect.";
		internal const string C_MSG_003 = "This property is not available with proprietary sentence objects.";
		internal const string C_MSG_004 = "This property is not available with non-proprietary sentence objects.";
		internal const string C_MSG_005 = "The Sentence is invalid.";
		#endregion
		
		#region Public Functions

		/// <summary>
		/// Leaves every field at its initializer: m_astrSentence is null, ToString returns "",
		/// Checksum is 0 and IsProprietary is false. TalkerId and TypeId therefore return empty
		/// strings, and SentenceItemExists throws NullReferenceException.
		/// </summary>
		public Sentence()
		{
		}

		/// <summary>
		/// Parses at once. Populate throws InvalidSentence for text that does not start with '$' or
		/// is not longer than three characters, and ChecksumException when a supplied checksum does
		/// not match. Substring exceptions pass through when the address field is too short to
		/// slice.
		/// </summary>
		public Sentence(string sentence)
		{
			Populate(sentence);
		}
		#endregion

		#region Protected Functions
		#endregion

		#region Internal Functions

		/// <summary>
		/// Parses the integer part and the digits after the point separately, then combines them. For
		/// example "12.5" gives 12 + 5 / 10^1 = 12.5, "-12.5" gives -12 - 0.5, and "3." gives 3 + 0.
		/// Anything IsNumeric rejects returns 0 rather than throwing.
		/// </summary>
		internal double FormatNumber(string Number)
		{
			double dblRetVal = 0;
			int i = 0;
			int j = 0;
			string strTemp = "";
			double dblTemp = 0;
			
			try
			{
				// Inputs that IsNumeric rejects, such as "12a" or "", skip parsing and fall to the
				// 0 result below.
				if(this.IsNumeric(Number))
				{
					//Check to see if decimal is present
					i = Number.IndexOf(".");
			
					// i > 0 means a point comes after at least one character. A point at index 0
					// (".5") or no point at all goes to the whole-string conversion instead.
					if(i>0)
					{
						dblRetVal = Convert.ToDouble(Number.Substring(0,i), CultureInfo.InvariantCulture);
						// j counts the digits after the point: for "12.05", i is 2 and j is 5 - 3
						// = 2, so strTemp becomes "05".
						j = Number.Length - (i + 1);
						strTemp = Number.Substring(Number.Length - j,j);
						// A trailing point such as "7." leaves no fraction digits, and converting
						// an empty string would throw, so the fraction is set to 0.
						if(strTemp.Length == 0)
						{
							dblTemp = 0;
						}
						else
						{
							dblTemp = Convert.ToDouble(strTemp, CultureInfo.InvariantCulture);
							// Dividing by 10^j keeps leading zeros in the fraction: "05" with j =
							// 2 gives 5 / 100 = 0.05, whereas "5" with j = 1 gives 0.5.
							dblTemp = dblTemp / Math.Pow(10,(double)j);
						}
						// The fraction carries the number's sign: "-34.2" is -34 - 0.2.
						dblRetVal = Number.Trim().StartsWith("-") ? dblRetVal - dblTemp : dblRetVal + dblTemp;
					}
					else
					{
						// Whole numbers like "42" and leading-point values like ".5" convert in
						// one step with the invariant culture, so the result does not depend on
						// the machine's decimal separator.
						dblRetVal = Convert.ToDouble(Number, CultureInfo.InvariantCulture);
					}
				}
				else
				{
					dblRetVal = 0;
				}
			}
			catch (Exception objErr)
			{
				throw objErr;
			}
			
			return dblRetVal;
		}
		
		/// <summary>
		/// Tells whether a zero-based field index exists in m_astrSentence. Index 0 is the address
		/// field, so "$GPGLL,a,b" has 3 items: indices 0 to 2 return true and 3 returns false. It
		/// needs a parsed instance, because m_astrSentence is null otherwise.
		/// </summary>
		internal bool SentenceItemExists(int intParameterNumber)
		{
			bool blnRetVal = false;
			int intParameters;
			
			intParameters = this.m_astrSentence.Length;
			
			// Length >= n + 1 is the same test as n < Length.
			if(intParameters >= (intParameterNumber + 1))
			{
				blnRetVal = true;
			}	
			
			return blnRetVal;
		}
		
		/// <summary>
		/// After trimming surrounding whitespace, it accepts digits, at most one '.', and a '-'
		/// only as the first character. " 7 " and "-12.5" pass, while "1-2", "+5", "12.3.4" and
		/// empty or blank text fail. FormatNumber, FormatPosition and FormatDate use it as their
		/// gate before converting.
		/// </summary>
		internal bool IsNumeric(string Number)
		{
			char[] chrNumber = null;
			chrNumber = Number.Trim().ToCharArray();
			bool blnDecimalFound = false;

			if (chrNumber.Length > 0)
			{
				for (int i = 0; i < chrNumber.Length; i++)
				{
					if (((chrNumber[i] <= '9' && chrNumber[i] >= '0') || chrNumber[i] == '.'))
					{
						if (chrNumber[i] == '.')
						{
							// A second point ends the check at once, so "1.2.3" is rejected when
							// the loop reaches its second '.'.
							if (blnDecimalFound)
							{
								return false;
							}
							blnDecimalFound = true;
						}
					}
					else if(chrNumber[i] == '-' && i == 0)
					{
						//really do nothing this is just +/- sign for value
					}
					else
					{
						return false;
					}
				}
				return true;
			}
			else
			{
				return false;
			}

		}

		/// <summary>
		/// Reads the trimmed text as base 16. Convert.ToInt64 accepts either letter case, so "4f"
		/// and "4F" both give 4 * 16 + 15 = 79. Text with non-hex characters throws
		/// FormatException, which is rethrown to ValidateChecksum and on to Populate.
		/// </summary>
		private long HexToLong(string p_strHex)
		{
			long lngRetVal = -1;

			try
			{
				lngRetVal = Convert.ToInt64(p_strHex.Trim(),16);
			}
			catch (Exception objErr)
			{
				throw objErr;
			}

			return lngRetVal;
		}
		#endregion

		#region IsProprietary
		/// <summary>
		/// Reports the kind of sentence chosen by Populate; it is false for an instance built with
		/// the default constructor.
		/// </summary>
		public bool IsProprietary
		{
			get
			{
				return this.m_blnProprietary;
			}
		}
		#endregion

		#region FormatPosition
		/// <summary>
		/// Builds the "lat,N/S,lon,E/W" field group from signed decimal degrees: signs become
		/// hemisphere letters and the magnitudes go to the two format helpers. For 51.5 and -0.125
		/// the result is "5130.000,N,00007.500,W", because 0.125 degrees is 7.5 minutes and
		/// longitude degrees are padded to three digits.
		/// </summary>
		internal string FormatPosition(double Latitude, double Longitude)
		{
			System.Text.StringBuilder ret = new System.Text.StringBuilder();

			string strEW = "";
			string strNS = "";
			string strLatitude = "";
			string strLongitude = "";

			//Latitude
			if (Latitude >= 0)
			{
				// Zero counts as north here and as east below. Negative values are flipped so that
				// the helpers, which split by % 1, work on a non-negative number.
				strNS = "N";
			}
			else
			{
				strNS = "S";
				Latitude = Latitude * -1;
			}

			//Longitude
			if (Longitude >= 0)
			{
				strEW = "E";
			}
			else
			{
				strEW = "W";
				Longitude = Longitude * -1;
			}

			// Latitude degrees are padded to two digits and longitude degrees to three, giving the
			// fixed widths ddmm.mmm and dddmm.mmm.
			strLatitude = this.FormatLatitude(Latitude);
			strLongitude = this.FormatLongitude(Longitude);

			// The order is value, hemisphere, value, hemisphere, joined by commas, with no comma
			// before or after the group.
			ret.Append(strLatitude);
			ret.Append(",");
			ret.Append(strNS);
			ret.Append(",");
			ret.Append(strLongitude);
			ret.Append(",");
			ret.Append(strEW);

			return ret.ToString();
		}

		/// <summary>
		/// Turns a non-negative latitude into ddmm.mmm. % 1 splits off the fraction, which is then
		/// scaled to minutes: 51.5 gives 51 degrees and 0.5 * 60 = 30 minutes, printed as "51" +
		/// "30.000" = "5130.000".
		/// </summary>
		private string FormatLatitude(double Position)
		{
			System.Text.StringBuilder ret = new System.Text.StringBuilder();

			double dblMinutes = 0;
			double dblTemp = 0;
			int intTemp = 0;

			dblTemp = Position % 1;
			intTemp = (int)(Position - dblTemp);
			dblMinutes = dblTemp * 60;
			// Minutes that round to 60.000 carry into the degrees.
			if (Math.Round(dblMinutes, 3) >= 60)
			{
				intTemp++;
				// Example: 10.9999999 gives 59.999994 minutes, which rounds to 60.000. The result
				// becomes 11 degrees and 00.000 minutes, not "1060.000".
				dblMinutes = 0;
			}

			// "00" pads to at least two digits but never cuts longer values, and "00.000" fixes
			// the minutes at three decimals.
			ret.Append(intTemp.ToString("00"));
			ret.Append(dblMinutes.ToString("00.000"));

			return (ret.ToString());

		}
		/// <summary>
		/// Same split and carry as FormatLatitude, but the degrees are padded to three digits: 7.25
		/// gives 7 degrees and 15 minutes, printed as "00715.000".
		/// </summary>
		private string FormatLongitude(double Position)
		{
			System.Text.StringBuilder ret = new System.Text.StringBuilder();

			double dblMinutes = 0;
			double dblTemp = 0;
			int intTemp = 0;

			dblTemp = Position % 1;
			intTemp = (int)(Position - dblTemp);
			dblMinutes = dblTemp * 60;
			// Minutes that round to 60.000 carry into the degrees.
			if (Math.Round(dblMinutes, 3) >= 60)
			{
				// For 179.99999999 the minutes round to 60.000 and carry into the degrees, giving
				// "18000.000".
				intTemp++;
				dblMinutes = 0;
			}

			ret.Append(intTemp.ToString("000"));
			ret.Append(dblMinutes.ToString("00.000"));

			return (ret.ToString());

		}
		#endregion

		#region FormatPositionString
		/// <summary>
		/// Inverse of the double overload: parses "ddmm.mmm" or "dddmm.mmm", with an optional
		/// hemisphere letter at the end, into signed decimal degrees. "4807.038N" gives 48 + 7.038
		/// / 60 = 48.1173, and the same text ending in "S" gives -48.1173.
		/// </summary>
		internal double FormatPosition(string Position)
		{
			string strTemp1 = "";
			string strTemp2 = "";

			double dblDegrees = 0;
			double dblMinutes = 0;
			string strLastCharacter = "";
			int intPositionLength = 0;
			double dblRetVal = 0;
			int j = 0;
			
			try
			{
				intPositionLength = Position.Length;

				//Check to see if the last character in the string is N, S, E, LORAN-C do not have N/S/E/W
				if (intPositionLength > 0)
				{
					// Only the final character is checked, and it is uppercased first, so "s" and
					// "w" also count as hemispheres and negate the result.
					strLastCharacter = Position.Substring(intPositionLength - 1,1).ToUpper(CultureInfo.InvariantCulture);

					if (strLastCharacter.CompareTo("N") == 0 ||
						strLastCharacter.CompareTo("S") == 0 ||
						strLastCharacter.CompareTo("E") == 0 ||
						strLastCharacter.CompareTo("W") == 0)
					{
						Position = Position.Substring(0,intPositionLength - 1);
					}

					//Split the position into degrees and minutes
					j = Position.IndexOf(".");

					strTemp1 = Position.Substring(0, j - 2);
					strTemp2 = Position.Substring(j - 2, Position.Length - (j - 2));

					// A part that fails IsNumeric stays 0 instead of throwing. "07.5" yields an
					// empty degree part, so the result is 7.5 / 60 = 0.125 degrees.
					if(this.IsNumeric(strTemp1))
					{
						dblDegrees = this.FormatNumber(strTemp1);
					}
						
					if(this.IsNumeric(strTemp2))
					{
						dblMinutes = this.FormatNumber(strTemp2);
					}
						

					dblRetVal = dblDegrees + (dblMinutes / 60);

					// Only S and W negate; N, E and a missing letter leave the value positive.
					if (strLastCharacter.CompareTo("S") == 0 || strLastCharacter.CompareTo("W") == 0)
					{
						return (dblRetVal * -1);
					}
					else
					{
						return (dblRetVal);
					}
				}
				else
				{
					// Empty text returns 0 without any parsing.
					return 0;
				}
			}
			catch (Exception objErr)
			{
				throw objErr;
			}
		}
		#endregion

		#region Checksum
		/// <summary>
		/// The checksum from Populate as a number rather than hex text. It is set both when a
		/// supplied checksum matches and when one had to be generated.
		/// </summary>
		public long Checksum
		{
			get
			{
				return this.m_lngChecksum;
			}
		}
		#endregion

		#region ToString
		/// <summary>
		/// Returns the stored sentence text, including the generated "*XX" suffix when the input
		/// had no checksum, or "" for a default-constructed instance.
		/// </summary>
		public override string ToString()
		{
			return this.m_strSentence;
		}
		#endregion

		#region FormatDate
		/// <summary>
		/// Turns "ddmmyy" text into "dd Mon 20yy": the day digits are copied as text, the month
		/// digits index the abbreviation array, and "20" is put in front of the two year digits.
		/// Non-numeric text, a month outside 1 to 12, and FormatException or OverflowException all
		/// give the placeholder "01 Jan 0001".
		/// </summary>
		internal string FormatDate(string Date)
		{
			string retDate = "";

			string strFormattedDate = "";
			string strYear = "";
			int intMonth = 0;
			string strMonth = "";
			string[] strMonths = {"Jan", "Feb", "Mar", "Apr", "May", "Jun", "Jul", "Aug",
								 "Sep", "Oct", "Nov", "Dec"};
			
			try
			{
				if(this.IsNumeric(Date))
				{
					// The fixed offsets need at least six characters. Shorter text makes Substring
					// throw ArgumentOutOfRangeException, which neither catch below handles, and
					// characters after the sixth are ignored.
					strFormattedDate = Date.Substring(0,2);
					strYear = "20" + Date.Substring(4,2);
					intMonth = Convert.ToInt32(Date.Substring(2,2), CultureInfo.InvariantCulture);

					// Month 1 maps to index 0, so "03" gives strMonths[2], "Mar"; 00 and values
					// from 13 up are rejected.
					if(intMonth > 0 && intMonth < 13)
					{
						strMonth = strMonths[intMonth-1];
						retDate = strFormattedDate + " " + strMonth + " " + strYear;
					}
					else
					{
						retDate = "01 Jan 0001";
					}
				}
				else
				{
					retDate = "01 Jan 0001";
				}
			}
			catch (FormatException)
			{
				// Reached when the month slice is not an integer, for example ".5" taken from text
				// whose point IsNumeric allowed.
				retDate = "01 Jan 0001";
			}
			catch (OverflowException)
			{
				retDate = "01 Jan 0001";
			}
			return retDate;
		}
		#endregion

		#region FormatTime
		/// <summary>
		/// Turns "hhmmss" text, with or without trailing fraction digits, into "hh:mm:ss" by
		/// slicing fixed pairs: "123519.00" gives "12:35:19". Empty text returns "00:00:00". Any
		/// other text shorter than six characters makes Substring throw, and that exception
		/// propagates. The digits are not range-checked.
		/// </summary>
		internal string FormatTime(string Time)
		{
			try
			{

				string strRetVal = "00:00:00";
				if (Time != String.Empty)
				{
					strRetVal = Time.Substring(0,2) + ":" + Time.Substring(2,2) + ":" + Time.Substring(4,2);
					strRetVal = strRetVal.Substring(0,8);
				}
				
				return strRetVal;
			}
			catch (Exception objErr)
			{
				throw objErr;
			}


		}
		#endregion

		#region Checksum Calculations

		/// <summary>
		/// Checks or supplies the checksum and records it in m_lngChecksum. When a '*' has
		/// characters after it, the two characters that follow are read as hex and compared with
		/// the computed value. When there is no '*', or the '*' is the last character, a checksum
		/// is generated, appended, stored as the sentence text, and the result is true. False comes
		/// only from a mismatch or from empty text.
		/// </summary>
		private bool ValidateChecksum(string Sentence)
		{
			string strSentenceChecksum = "";
			int intTemp = 0;	
			bool retVal = false;
			long lngTemp = 0;
		
			try
			{
			
				intTemp = Sentence.IndexOf("*",0);
				
				// The second test separates "has checksum digits" from "ends in a bare '*'", and
				// the bare case is handled like a missing checksum.
				if (intTemp >= 0 && intTemp != (Sentence.Length - 1))
				{
					// Exactly two characters are read, so anything after them, such as a line
					// ending, is ignored; a single character after '*' makes Substring throw.
					// Example: for "$AB*03", "03" reads as 3 and CalculateChecksum gives 0x41 ^
					// 0x42 = 0x03, so they match.
					strSentenceChecksum = Sentence.Substring(intTemp+1,2);
					lngTemp = CalculateChecksum(Sentence);
					
					if (this.HexToLong(strSentenceChecksum) == lngTemp)
					{
						this.m_lngChecksum = lngTemp;
						retVal = true;
					}
					else
					{
						// -1 marks the mismatch; Populate throws ChecksumException right after
						// this returns false.
						this.m_lngChecksum = -1;
						retVal = false;
					}
				}
				else
				{
					// Generated-checksum example: "$ABC" becomes "$ABC*", whose checksum is 0x41 ^
					// 0x42 ^ 0x43 = 0x40, so m_strSentence becomes "$ABC*40".
					if (Sentence.Length > 0)
					{
						if (Sentence.IndexOf("*",0) < 0)
						{
							// CalculateChecksum looks for '*' and throws when there is none, so
							// one is appended before the call.
							Sentence = Sentence + "*";
						}

						this.m_lngChecksum = CalculateChecksum(Sentence);
						// The sentence, now ending in '*', gets the checksum as two hex digits.
						this.m_strSentence = Sentence + this.m_lngChecksum.ToString("X2", CultureInfo.InvariantCulture);
						retVal = true;
					}
					else
					{
						retVal = false;
					}
				}
				
				return retVal;
			}
			catch (Exception objErr)
			{
				throw objErr;
			}
		}

		/// <summary>
		/// XORs the characters between the first character and the first '*'; for "$AB*..." that is
		/// 0x41 ^ 0x42 = 0x03. The text must contain '*': with none, IndexOf gives -1 and Substring
		/// throws ArgumentOutOfRangeException. When nothing lies between the two, as in "$*", the
		/// result is -1.
		/// </summary>
		internal long CalculateChecksum(string Sentence) 
		{
			char[] chrSentence = null;
			long lngChecksum = -1;
			int i = 0;

			try
			{
				i = Sentence.IndexOf("*",0);
				// Substring(1, i) starts after the leading character and takes i characters, so it
				// ends at index i, which is the '*' itself.
				chrSentence = Sentence.Substring(1, i).ToCharArray();

				// A slice of length 1 holds only the '*', leaving nothing to XOR.
				if (chrSentence.Length >= 2)
				{
					lngChecksum = chrSentence[0];
					// The loop stops at Length - 2, so the last index, which holds the '*', is
					// left out; anything after the '*' was never in the slice.
					for (int j=1;j<=chrSentence.Length - 2;j++)
					{
						lngChecksum = lngChecksum ^ chrSentence[j];
					}
				}
			}
			catch (Exception objErr)
			{
				throw objErr;
			}

			return lngChecksum;
		}

		/// <summary>
		/// Cuts the text at the first '*' so the checksum does not end up inside the last field. A
		/// '*' at index 0, or no '*' at all, leaves the text unchanged.
		/// </summary>
		private string SentenceTrim(string Sentence)
		{
			//Trim anything off after the astrick

			string retVal = "";
			int intTemp = 0;

			try
			{

				intTemp = Sentence.IndexOf("*",0);

				if (intTemp > 0)
				{
					retVal = Sentence.Substring(0,intTemp);
				}
				else
				{
					retVal = Sentence;
				}
			}
			catch (Exception objErr)
			{
				throw objErr;
			}

			return retVal;
		}
		#endregion

		#region Parse Sentence
		
		/// <summary>
		/// The order of steps matters. The shape check comes first, so the later slicing can rely
		/// on a leading '$' and at least four characters. The raw text is stored next, and
		/// ValidateChecksum may then overwrite it with a checksummed copy. Only after that are the
		/// fields split and the address field decoded.
		/// </summary>
		private void Populate(string p_strSentence)
		{

			if (!this.ValidateSentence(p_strSentence))
			{
				throw new InvalidSentence(Dorsara.Gps.Nmea.Sentence.C_MSG_005);
			}
			else
			{
				this.m_strSentence = p_strSentence;
			}
			
			try
			{

				if (this.ValidateChecksum(p_strSentence))
				{
					// The trim works on the caller's text, not on the checksummed copy that
					// ValidateChecksum stored, so input without a checksum has nothing to cut.
					p_strSentence = this.SentenceTrim(p_strSentence);

					//Split it up into it's component parts
					char[] chrSplit = ",".ToCharArray();
					// Split keeps empty entries: "$GPGLL,,,A" yields four items, with empty
					// strings at indices 1 and 2.
					this.m_astrSentence = p_strSentence.Split(chrSplit);

					//Determine whether it's proprietary or not
					//A P after the $ indicates a Proprietary sentence
					if (this.m_astrSentence[0].Substring(1,1).ToUpper(CultureInfo.InvariantCulture) == "P")
					{
						// The test uppercases, so a lowercase 'p' also counts. A first field that
						// is only "$", as in "$,a,b", has no index 1, and Substring throws.
						this.m_blnProprietary = true;
					}
					else
					{
						this.m_blnProprietary = false;
					}

					//Set up some defaults based on that info

					if (this.m_blnProprietary)
					{
						// The type ID is the whole address without '$', for example "PXYZA" from
						// "$PXYZA", so it includes the 'P' and the manufacturer code. No case in
						// GetTypeDescription starts with 'P', so this description is always "".
						this.m_strTypeId = this.m_astrSentence[0].Substring(1, this.m_astrSentence[0].Length-1);
						this.m_strTypeDescription = this.GetTypeDescription(m_strTypeId);
						// The manufacturer code is the three characters after 'P', "XYZ" in the
						// example; an address shorter than five characters makes Substring throw.
						this.m_strManufacturerID = this.m_astrSentence[0].Substring(2,3);
						this.m_strManufacturerDescription = this.GetManufacturerDescription(this.m_strManufacturerID);
					}
					else
					{
						// The standard address layout is '$', then a two-character talker, then a
						// three-character type: "$GPGGA" gives "GP" and "GGA". An address shorter
						// than six characters makes Substring(3,3) throw, and characters beyond
						// the sixth are ignored.
						this.m_strTalkerID = this.m_astrSentence[0].Substring(1,2);
						this.m_strTalkerDescription = this.GetTalkerDescription(this.m_strTalkerID);

						this.m_strTypeId = this.m_astrSentence[0].Substring(3,3);
						this.m_strTypeDescription = this.GetTypeDescription(this.m_strTypeId);
					}
				}
				else
				{
					// ValidateSentence has already required more than three characters, so this
					// test holds and a mismatch always ends in ChecksumException, with
					// m_lngChecksum at -1.
					if (p_strSentence.Length > 0)
					{
						throw new ChecksumException(Dorsara.Gps.Nmea.Sentence.C_MSG_002);
					}
				}
			}
			catch (Exception objErr)
			{
				throw objErr;
			}
		}
		
		/// <summary>
		/// Checks shape only: more than three characters, with '$' first. The field layout is
		/// tested only by the slicing in Populate.
		/// </summary>
		private bool ValidateSentence(string p_strSentence)
		{
			bool blnRetVal = false;

			try
			{
				//Check that the Sentence is > 3 and starts with a '$'
				if (p_strSentence.Length > 3 && p_strSentence.Substring(0,1) == "$")
				{
					blnRetVal = true;
				}
				else
				{
					blnRetVal = false;
				}
			}
			catch (Exception objErr)
			{
				throw objErr;
			}

			return blnRetVal;

		}
		#endregion

		#region Proprietary Sentence

		/// <summary>
		/// For standard sentences only: the two-character code after '$'. Proprietary sentences
		/// throw NotSupportedException.
		/// </summary>
		public string TalkerId
		{
			get
			{
				//Check to see if it is Proprietary or not
				if (this.m_blnProprietary)
				{
					throw (new System.NotSupportedException(Dorsara.Gps.Nmea.Sentence.C_MSG_003));
				}
				else
				{
					return this.m_strTalkerID;
				}
			}
		}


		/// <summary>
		/// For proprietary sentences only: the three characters after "$P". Standard sentences
		/// throw NotSupportedException.
		/// </summary>
		public string ManufacturerId
		{
			get
			{
				//Check to see if it is Proprietary or not
				if (!this.m_blnProprietary)
				{
					throw (new System.NotSupportedException(Dorsara.Gps.Nmea.Sentence.C_MSG_004));
				}
				else
				{
					return this.m_strManufacturerID;
				}
			}
		}
		
		/// <summary>
		/// The name looked up for ManufacturerId, or "" when the code is not in
		/// GetManufacturerDescription's table. Standard sentences throw.
		/// </summary>
		public string ManufacturerDescription
		{
			get
			{
				//Check to see if it is Proprietary or not
				if (!this.m_blnProprietary)
				{
					throw (new System.NotSupportedException(Dorsara.Gps.Nmea.Sentence.C_MSG_004));
				}
				else
				{
					return this.m_strManufacturerDescription;
				}
			}
		}

		/// <summary>
		/// Readable for both kinds without a check: three characters for standard sentences, and
		/// the whole address minus '$' for proprietary ones.
		/// </summary>
		public string TypeId
		{
			get
			{
				return this.m_strTypeId;
			}
		}

		/// <summary>
		/// Throws for proprietary sentences; for standard ones it returns the table name, or ""
		/// when the type is not listed.
		/// </summary>
		public string TypeDescription
		{
			get
			{
				//Check to see if it is Proprietary or not
				if (this.m_blnProprietary)
				{
					throw (new System.NotSupportedException(Dorsara.Gps.Nmea.Sentence.C_MSG_003));
				}
				else
				{
					return this.m_strTypeDescription;
				}				
			}
		}
		/// <summary>
		/// Throws for proprietary sentences; returns "" for talker codes not listed in
		/// GetTalkerDescription.
		/// </summary>
		public string TalkerDescription
		{
			get
			{
				//Check to see if it is Proprietary or not
				if (this.m_blnProprietary)
				{
					throw (new System.NotSupportedException(Dorsara.Gps.Nmea.Sentence.C_MSG_003));
				}
				else
				{
					return this.m_strTalkerDescription;
				}				
			}
		}
		#endregion
		#region GetDescription
		#region GetManufacturerName
		/// <summary>
		/// Maps a three-character manufacturer code to a name. The code is uppercased with the
		/// invariant culture, so the lookup ignores case, and unknown codes fall through the switch
		/// and return "".
		/// </summary>
		private string GetManufacturerDescription(string p_strManufacturerID)
		{
			string retVal = "";

			try
			{
				switch (p_strManufacturerID.ToUpper(CultureInfo.InvariantCulture))
				{
			case "AAR":
				retVal = "Asian American Resources";
				break;
			case "ACE":
				retVal = "Auto-Comm Engineering Corporation";
				break;
			case "ACR":
				retVal = "ACR Electronics, Inc.";
				break;
			case "ACS":
				retVal = "Arco Solar, Inc.";
				break;
			case "ACT":
				retVal = "Advanced Control Technology";
				break;
			case "AGI":
				retVal = "Airguide Instrument Company";
				break;
			case "AHA":
				retVal = "Autohelm of America";
				break;
			case "AIP":
				retVal = "Aiphone Corporation";
				break;
			case "ALD":
				retVal = "Alden Electronics, Inc.";
				break;
			case "AMR":
				retVal = "AMR Systems";
				break;
			case "AMT":
				retVal = "Airmar Technology";
				break;
			case "ANS":
				retVal = "Antenna Specialists";
				break;
			case "ANX":
				retVal = "Analytyx Electronic Systems";
				break;
			case "ANZ":
				retVal = "Anschutz of America";
				break;
			case "APC":
				retVal = "Apelco";
				break;
			case "APN":
				retVal = "American Pioneer, Inc.";
				break;
			case "APX":
				retVal = "Amperex, Inc.";
				break;
			case "AQC":
				retVal = "Aqua-Chem, Inc.";
				break;
			case "AQD":
				retVal = "Aquadynamics, Inc.";
				break;
			case "AQM":
				retVal = "Aqua Meter Instrument Company";
				break;
			case "ASP":
				retVal = "American Solar Power";
				break;
			case "ATE":
				retVal = "Aetna Engineering";
				break;
			case "ATM":
				retVal = "Atlantic Marketing Company, Inc.";
				break;
			case "ATR":
				retVal = "Airtron";
				break;
			case "ATV":
				retVal = "Activation, Inc.";
				break;
			case "AVN":
				retVal = "Advanced Navigation, Inc.";
				break;
			case "AWA":
				retVal = "Awa New Zealand, Limited";
				break;
			case "BBL":
				retVal = "BBL Industries, Inc.";
				break;
			case "BBR":
				retVal = "BBR And Associates";
				break;
			case "BDV":
				retVal = "Brisson Development, Inc.";
				break;
			case "BEC":
				retVal = "Boat Electric Company";
				break;
			case "BGS":
				retVal = "Barringer Geoservice";
				break;
			case "BGT":
				retVal = "Brookes and Gatehouse, Inc.";
				break;
			case "BHE":
				retVal = "BH Electronics";
				break;
			case "BHR":
				retVal = "Bahr Technologies, Inc.";
				break;
			case "BLB":
				retVal = "Bay Laboratories";
				break;
			case "BMC":
				retVal = "BMC";
				break;
			case "BME":
				retVal = "Bartel Marine Electronics";
				break;
			case "BNI":
				retVal = "Neil Brown Instrument Systems";
				break;
			case "BNS":
				retVal = "Bowditch Navigation Systems";
				break;
			case "BRM":
				retVal = "Mel Barr Company";
				break;
			case "BRY":
				retVal = "Byrd Industries";
				break;
			case "BTH":
				retVal = "Benthos, Inc.";
				break;
			case "BTK":
				retVal = "Baltek Corporation";
				break;
			case "BTS":
				retVal = "Boat Sentry, Inc.";
				break;
			case "BXA":
				retVal = "Bendix-Avalex, Inc.";
				break;
			case "CAT":
				retVal = "Catel";
				break;
			case "CBN":
				retVal = "Cybernet Marine Products";
				break;
			case "CCA":
				retVal = "Copal Corporation of America";
				break;
			case "CCC":
				retVal = "Coastal Communications Company";
				break;
			case "CCL":
				retVal = "Coastal Climate Company";
				break;
			case "CCM":
				retVal = "Coastal Communications";
				break;
			case "CDC":
				retVal = "Cordic Company";
				break;
			case "CEC":
				retVal = "Ceco Communications, Inc.";
				break;
			case "CHI":
				retVal = "Charles Industries, Limited";
				break;
			case "CKM":
				retVal = "Cinkel Marine Electronics Industries";
				break;
			case "CMA":
				retVal = "Societe Nouvelle D//Equiment du Calvados";
				break;
			case "CMC":
				retVal = "Coe Manufacturing Company";
				break;
			case "CME":
				retVal = "Cushman Electronics, Inc.";
				break;
			case "CMP":
				retVal = "C-Map, s.r.l.";
				break;
			case "CMS":
				retVal = "Coastal Marine Sales Company";
				break;
			case "CMV":
				retVal = "CourseMaster USA, Inc.";
				break;
			case "CNV":
				retVal = "Coastal Navigator";
				break;
			case "CNX":
				retVal = "Cynex Manufactoring Company";
				break;
			case "CPL":
				retVal = "Computrol, Inc.";
				break;
			case "CPN":
				retVal = "Compunav";
				break;
			case "CPS":
				retVal = "Columbus Positioning, Inc.";
				break;
			case "CPT":
				retVal = "CPT, Inc.";
				break;
			case "CRE":
				retVal = "Crystal Electronics, Limited";
				break;
			case "CRO":
				retVal = "The Caro Group";
				break;
			case "CRY":
				retVal = "Crystek Crystals Corporation";
				break;
			case "CSM":
				retVal = "Comsat Maritime Services";
				break;
			case "CST":
				retVal = "Cast, Inc.";
				break;
			case "CSV":
				retVal = "Combined Services";
				break;
			case "CTA":
				retVal = "Current Alternatives";
				break;
			case "CTB":
				retVal = "Cetec Benmar";
				break;
			case "CTC":
				retVal = "Cell-tech Communications";
				break;
			case "CTE":
				retVal = "Castle Electronics";
				break;
			case "CTL":
				retVal = "C - Tech, Limited";
				break;
			case "CNI":
				retVal = "Continental Instruments";
				break;
			case "CWD":
				retVal = "Cubic Western Data";
				break;
			case "CWV":
				retVal = "Celwave R.F., Inc.";
				break;
			case "CYZ":
				retVal = "cYz, Incorporated";
				break;
			case "DCC":
				retVal = "Dolphin Components Corporation";
				break;
			case "DEB":
				retVal = "Debeg Gmbh";
				break;
			case "DFI":
				retVal = "Defender Industries, Inc.";
				break;
			case "DGC":
				retVal = "Digicourse, Inc.";
				break;
			case "DME":
				retVal = "Digital Marine Electronics Corporation";
				break;
			case "DMI":
				retVal = "Datamarine International, Inc.";
				break;
			case "DNS":
				retVal = "Dornier System Gmbh";
				break;
			case "DNT":
				retVal = "Del Norte Technology, Inc.";
				break;
			case "DPS":
				retVal = "Danaplus, Inc.";
				break;
			case "DRL":
				retVal = "R.L. Drake Company";
				break;
			case "DSC":
				retVal = "Dynascan Corporation";
				break;
			case "DYN":
				retVal = "Dynamote Corporation";
				break;
			case "DYT":
				retVal = "Dytek Laboratories, Inc.";
				break;
			case "EBC":
				retVal = "Emergency Beacon, Corporation";
				break;
			case "ECT":
				retVal = "Echotec, Inc.";
				break;
			case "EEV":
				retVal = "EEV, Inc.";
				break;
			case "EFC":
				retVal = "Efcom Communication Systems";
				break;
			case "ELD":
				retVal = "Electronic Devices, Inc.";
				break;
			case "EMC":
				retVal = "Electric Motion Company";
				break;
			case "EMS":
				retVal = "Electro Marine Systems, Inc.";
				break;
			case "ENA":
				retVal = "Energy Analysts, Inc.";
				break;
			case "ENC":
				retVal = "Encron, Inc.";
				break;
			case "EPM":
				retVal = "Epsco Marine";
				break;
			case "EPT":
				retVal = "Eastprint, Inc.";
				break;
			case "ERC":
				retVal = "The Ericsson Corporation";
				break;
			case "ESA":
				retVal = "European Space Agency";
				break;
			case "FDN":
				retVal = "Fluiddyne";
				break;
			case "FHE":
				retVal = "Fish Hawk Electronics";
				break;
			case "FJN":
				retVal = "Jon Fluke Company";
				break;
			case "FMM":
				retVal = "First Mate Marine Autopilots";
				break;
			case "FNT":
				retVal = "Franklin Net and Twine, Limited";
				break;
			case "FRC":
				retVal = "The Fredericks Company";
				break;
			case "FTG":
				retVal = "T.G. Faria Corporation";
				break;
			case "FUJ":
				retVal = "Fujitsu Ten Corporation of America";
				break;
			case "FEC":
				retVal = "Furuno Electric Company";
				break;
			case "FUR":
				retVal = "Furuno, USA Inc.";
				break;
			case "GAM":
				retVal = "GRE America, Inc.";
				break;
			case "GCA":
				retVal = "Gulf Cellular Associates";
				break;
			case "GES":
				retVal = "Geostar Corporation";
				break;
			case "GFC":
				retVal = "Graphic Controls, Corporation";
				break;
			case "GIS":
				retVal = "Galax Integrated Systems";
				break;
			case "GPI":
				retVal = "Global Positioning Instrument Corporation";
				break;
			case "GRM":
				retVal = "Garmin Corporation";
				break;
			case "GSC":
				retVal = "Gold Star Company, Limited";
				break;
			case "GTO":
				retVal = "Gro Electronics";
				break;
			case "GVE":
				retVal = "Guest Corporation";
				break;
			case "GVT":
				retVal = "Great Valley Technology";
				break;
			case "HAL":
				retVal = "HAL Communications Corporation";
				break;
			case "HAR":
				retVal = "Harris Corporation";
				break;
			case "HIG":
				retVal = "Hy - Gain";
				break;
			case "HIT":
				retVal = "Hi - Tec";
				break;
			case "HPK":
				retVal = "Hewlett - Packard";
				break;
			case "HRC":
				retVal = "Harco Manufacturing Company";
				break;
			case "HRT":
				retVal = "Hart Systems, Inc.";
				break;
			case "HTI":
				retVal = "Heart Interface, Inc.";
				break;
			case "HUL":
				retVal = "Hull Electronics Company";
				break;
			case "HWM":
				retVal = "Honeywell Marine Systems";
				break;
			case "ICO":
				retVal = "Icom of America, Inc.";
				break;
			case "IFD":
				retVal = "International Fishing Devices";
				break;
			case "IFI":
				retVal = "Instruments for Industry";
				break;
			case "IME":
				retVal = "Imperial Marine Equipment";
				break;
			case "IMI":
				retVal = "I.M.I.";
				break;
			case "IMM":
				retVal = "ITT MacKay Marine";
				break;
			case "IMP":
				retVal = "Impulse Manufacturing, Inc.";
				break;
			case "IMT":
				retVal = "International Marketing and Trading, Inc.";
				break;
			case "INM":
				retVal = "Inmar Electronic and Sales, Inc.";
				break;
			case "INT":
				retVal = "Intech, Inc.";
				break;
			case "IRT":
				retVal = "Intera Technologies, Limited";
				break;
			case "IST":
				retVal = "Innerspace Technology, Inc.";
				break;
			case "ITM":
				retVal = "Intermarine Electronics, Inc.";
				break;
			case "ITR":
				retVal = "Itera, Limited";
				break;
			case "JAN":
				retVal = "Jan Crystals";
				break;
			case "JFR":
				retVal = "Ray Jefferson";
				break;
			case "JMT":
				retVal = "Japan Marine Telecommunications";
				break;
			case "JRC":
				retVal = "Japan Radio Company, Inc.";
				break;
			case "JRI":
				retVal = "J-R Industries, Inc.";
				break;
			case "JTC":
				retVal = "J-Tech Associates, Inc.";
				break;
			case "JTR":
				retVal = "Jotron Radiosearch, Limited";
				break;
			case "KBE":
				retVal = "KB Electronics, Limited";
				break;
			case "KBM":
				retVal = "Kennebec Marine Company";
				break;
			case "KLA":
				retVal = "Klein Associates, Inc.";
				break;
			case "KMR":
				retVal = "King Marine Radio Corporation";
				break;
			case "KNG":
				retVal = "King Radio Corporation";
				break;
			case "KOD":
				retVal = "Koden Electronics Company, Limited";
				break;
			case "KRP":
				retVal = "Krupp International, Inc.";
				break;
			case "KVH":
				retVal = "KVH Company";
				break;
			case "KYI":
				retVal = "Kyocera International, Inc.";
				break;
			case "LAT":
				retVal = "Latitude Corporation";
				break;
			case "LEC":
				retVal = "Lorain Electronics Corporation";
				break;
			case "LMM":
				retVal = "Lamarche Manufacturing Company";
				break;
			case "LRD":
				retVal = "Lorad";
				break;
			case "LSE":
				retVal = "Littlemore Scientific Engineering";
				break;
			case "LSP":
				retVal = "Laser Plot, Inc.";
				break;
			case "LTF":
				retVal = "Littlefuse, Inc.";
				break;
			case "LWR":
				retVal = "Lowrance Electronics Corportation";
				break;
			case "MCL":
				retVal = "Micrologic, Inc.";
				break;
			case "MDL":
				retVal = "Medallion Instruments, Inc.";
				break;
			case "MEC":
				retVal = "Marine Engine Center, Inc.";
				break;
			case "MEG":
				retVal = "Maritec Engineering GmbH";
				break;
			case "MFR":
				retVal = "Modern Products, Limited";
				break;
			case "MFW":
				retVal = "Frank W. Murphy Manufacturing";
				break;
			case "MGN":
				retVal = "Magellan";
				break;
			case "MGS":
				retVal = "MG Electronic Sales Corporation";
				break;
			case "MIE":
				retVal = "Mieco, Inc.";
				break;
			case "MIM":
				retVal = "Marconi International Marine Company";
				break;
			case "MLE":
				retVal = "Martha Lake Electronics";
				break;
			case "MLN":
				retVal = "Matlin Company";
				break;
			case "MLP":
				retVal = "Marlin Products";
				break;
			case "MLT":
				retVal = "Miller Technologies";
				break;
			case "MMB":
				retVal = "Marsh-McBirney, Inc.";
				break;
			case "MME":
				retVal = "Marks Marine Engineering";
				break;
			case "MMP":
				retVal = "Metal Marine Pilot, Inc.";
				break;
			case "MMS":
				retVal = "Mars Marine Systems";
				break;
			case "MNI":
				retVal = "Micro-Now Instrument Company";
				break;
			case "MNT":
				retVal = "Marine Technology";
				break;
			case "MNX":
				retVal = "Marinex";
				break;
			case "MOT":
				retVal = "Motorola Communications and Electronics";
				break;
			case "MPN":
				retVal = "Memphis Net and Twine Company, Inc.";
				break;
			case "MQS":
				retVal = "Marquis Industries, Inc.";
				break;
			case "MRC":
				retVal = "Marinecomp, Inc.";
				break;
			case "MRE":
				retVal = "Morad Electronics Corporation";
				break;
			case "MRP":
				retVal = "Mooring Products of New England";
				break;
			case "MRR":
				retVal = "II Morrow, Inc.";
				break;
			case "MRS":
				retVal = "Marine Radio Service";
				break;
			case "MSB":
				retVal = "Mitsubishi Electric Company, Limited";
				break;
			case "MSE":
				retVal = "Master Electronics";
				break;
			case "MSM":
				retVal = "Master Mariner, Inc.";
				break;
			case "MST":
				retVal = "Mesotech Systems, Limited";
				break;
			case "MTA":
				retVal = "Marine Technical Associates";
				break;
			case "MTG":
				retVal = "Narine Technical Assistance Group";
				break;
			case "MTK":
				retVal = "Martech, Inc.";
				break;
			case "MTR":
				retVal = "Mitre Corporation, Inc.";
				break;
			case "MTS":
				retVal = "Mets, Inc.";
				break;
			case "MUR":
				retVal = "Murata Erie North America";
				break;
			case "MVX":
				retVal = "Magnavox Advanced Products and Systems Company";
				break;
			case "MXX":
				retVal = "Maxxima Marine";
				break;
			case "MES":
				retVal = "Marine Electronics Service, Inc.";
				break;
			case "NAT":
				retVal = "Nautech, Limited";
				break;
			case "NEF":
				retVal = "New England Fishing Gear, Inc.";
				break;
			case "NMR":
				retVal = "Newmar";
				break;
			case "NGS":
				retVal = "Navigation Sciences, Inc.";
				break;
			case "NOM":
				retVal = "Nav-Com, Inc.";
				break;
			case "NOV":
				retVal = "NovAtel Communications, Limited";
				break;
			case "NSM":
				retVal = "Northstar Marine";
				break;
			case "NTK":
				retVal = "Novatech Designs, Limited";
				break;
			case "NVC":
				retVal = "Navico";
				break;
			case "NVS":
				retVal = "Navstar";
				break;
			case "NVO":
				retVal = "Navionics, s.p.a.";
				break;
			case "OAR":
				retVal = "O.A.R.Corporation";
				break;
			case "ODE":
				retVal = "Ocean Data Equipment Corporation";
				break;
			case "ODN":
				retVal = "Odin Electronics, Inc.";
				break;
			case "OIN":
				retVal = "Ocean instruments, Inc.";
				break;
			case "OKI":
				retVal = "Oki Electronic Industry Company";
				break;
			case "OLY":
				retVal = "Navstar Limited (Polytechnic Electronics)";
				break;
			case "OMN":
				retVal = "Omnetics";
				break;
			case "ORE":
				retVal = "Ocean Research";
				break;
			case "OTK":
				retVal = "Ocean Technology";
				break;
			case "PCE":
				retVal = "Pace";
				break;
			case "PDM":
				retVal = "Prodelco Marine Systems";
				break;
			case "PLA":
				retVal = "Plath, C. Division of Litton";
				break;
			case "PLI":
				retVal = "Pilot Instruments";
				break;
			case "PMI":
				retVal = "Pernicka Marine Products";
				break;
			case "PMP":
				retVal = "Pacific Marine Products";
				break;
			case "PRK":
				retVal = "Perko, Inc.";
				break;
			case "PSM":
				retVal = "Pearce - Simpson";
				break;
			case "PTC":
				retVal = "Petro - Com";
				break;
			case "PTG":
				retVal = "P.T.I./Guest";
				break;
			case "PTH":
				retVal = "Pathcom, Inc.";
				break;
			case "RAC":
				retVal = "Racal Marine, Inc.";
				break;
			case "RAE":
				retVal = "RCA Astro-Electronics";
				break;
			case "RAY":
				retVal = "Raytheon Marine Company";
				break;
			case "RCA":
				retVal = "RCA Service Company";
				break;
			case "RCH":
				retVal = "Roach Engineering";
				break;
			case "RCI":
				retVal = "Rochester Instruments, Inc.";
				break;
			case "RDI":
				retVal = "Radar Devices";
				break;
			case "RDM":
				retVal = "Ray-Dar Manufacturing Company";
				break;
			case "REC":
				retVal = "Ross Engineering Company";
				break;
			case "RFP":
				retVal = "Rolfite Products, Inc.";
				break;
			case "RGC":
				retVal = "RCS Global Communications, Inc.";
				break;
			case "RGY":
				retVal = "Regency Electronics, Inc.";
				break;
			case "RMR":
				retVal = "RCA Missile and Surface Radar";
				break;
			case "RSL":
				retVal = "Ross Laboratories, Inc.";
				break;
			case "RSM":
				retVal = "Robertson - Shipmate, USA";
				break;
			case "RWI":
				retVal = "Rockwell International";
				break;
			case "RME":
				retVal = "Racal Marine Electronics";
				break;
			case "RTN":
				retVal = "Robertson Tritech Nyaskaien A/S";
				break;
			case "SAI":
				retVal = "SAIT, Inc.";
				break;
			case "SBR":
				retVal = "Sea-Bird electronics, Inc.";
				break;
			case "SCR":
				retVal = "Signalcrafters, Inc.";
				break;
			case "SEA":
				retVal = "Sea";
				break;
			case "SEC":
				retVal = "Sercel Electronics of Canada";
				break;
			case "SEP":
				retVal = "Steel and Engine Products, Inc.";
				break;
			case "SFN":
				retVal = "Seafarer Navigation International, Limited";
				break;
			case "SGC":
				retVal = "SGC, Inc.";
				break;
			case "SIG":
				retVal = "Signet, Inc.";
				break;
			case "SIM":
				retVal = "Simrad,Inc.";
				break;
			case "SKA":
				retVal = "Skantek Corporation";
				break;
			case "SKP":
				retVal = "Skipper Electronics A/S";
				break;
			case "SME":
				retVal = "Shakespeare Marine Electronics";
				break;
			case "SMF":
				retVal = "Seattle Marine and Fishing Supply Company";
				break;
			case "SML":
				retVal = "Simerl Instruments";
				break;
			case "SMI":
				retVal = "Sperry Marine, Inc.";
				break;
			case "SNV":
				retVal = "Starnav Corporation";
				break;
			case "SOM":
				retVal = "Sound Marine Electronics, Inc.";
				break;
			case "SOV":
				retVal = "Sell Overseas America";
				break;
			case "SPL":
				retVal = "Spelmar";
				break;
			case "SPT":
				retVal = "Sound Powered Telephone";
				break;
			case "SRD":
				retVal = "SRD Labs";
				break;
			case "SRS":
				retVal = "Scientific Radio Systems, Inc.";
				break;
			case "SRT":
				retVal = "Standard Radio and Telefon AB";
				break;
			case "SSI":
				retVal = "Sea Scout Industries";
				break;
			case "STC":
				retVal = "Standard Communications";
				break;
			case "STI":
				retVal = "Sea-Temp Instrument Corporation";
				break;
			case "STM":
				retVal = "Si-Tex Marine Electronics";
				break;
			case "SVY":
				retVal = "Savoy Electronics";
				break;
			case "SWI":
				retVal = "Swoffer Marine Instruments, Inc.";
				break;
			case "TBB":
				retVal = "Thompson Brothers Boat Manufacturing Company";
				break;
			case "TCN":
				retVal = "Trade Commission of Norway (THE)";
				break;
			case "TDL":
				retVal = "Tideland Signal";
				break;
			case "THR":
				retVal = "Thrane and Thrane A/A";
				break;
			case "TLS":
				retVal = "Telesystems";
				break;
			case "TMT":
				retVal = "Tamtech, Limited";
				break;
			case "TNL":
				retVal = "Trimble Navigation";
				break;
			case "TRC":
				retVal = "Tracor, Inc.";
				break;
			case "TSI":
				retVal = "Techsonic Industries, Inc.";
				break;
			case "TTK":
				retVal = "Talon Technology Corporation";
				break;
			case "TTS":
				retVal = "Transtector Systems";
				break;
			case "TWC":
				retVal = "Transworld Communications, Inc.";
				break;
			case "TXI":
				retVal = "Texas Instruments, Inc.";
				break;
			case "UME":
				retVal = "Umec";
				break;
			case "UNI":
				retVal = "Uniden Corporation of America";
				break;
			case "UNP":
				retVal = "Unipas, Inc.";
				break;
			case "UNF":
				retVal = "Uniforce Electronics Company";
				break;
			case "VAN":
				retVal = "Vanner, Inc.";
				break;
			case "VAR":
				retVal = "Varian Eimac Associates";
				break;
			case "VCM":
				retVal = "Videocom";
				break;
			case "VEX":
				retVal = "Vexillar";
				break;
			case "VIS":
				retVal = "Vessel Information Systems, Inc.";
				break;
			case "VMR":
				retVal = "Vast Marketing Corporation";
				break;
			case "WAL":
				retVal = "Walport USA";
				break;
			case "WBG":
				retVal = "Westberg Manufacturing, Inc.";
				break;
			case "WEC":
				retVal = "Westinghouse electric Corporation";
				break;
			case "WHA":
				retVal = "W-H Autopilots";
				break;
			case "WMM":
				retVal = "Wait Manufacturing and Marine Sales Company";
				break;
			case "WMR":
				retVal = "Wesmar Electronics";
				break;
			case "WNG":
				retVal = "Winegard Company";
				break;
			case "WSE":
				retVal = "Wilson Electronics Corporation";
				break;
			case "WTC":
				retVal = "Watercom";
				break;
			case "WST":
				retVal = "West Electronics Limited";
				break;
			case "YAS":
				retVal = "Yaesu Electronics";
				break;
			}
			}
			catch (Exception objErr)
			{
				throw objErr;
			}
			// Called only from Populate for proprietary sentences; the result is exposed through
			// ManufacturerDescription.
			return retVal;
			}
		#endregion

		#region GetTalkerName
		/// <summary>
		/// Maps a two-character talker code, uppercased with the invariant culture, to a name;
		/// unlisted codes return "". Populate calls it only for standard sentences.
		/// </summary>
		private string GetTalkerDescription(string p_strTalkerID)
		{
			string retVal = "";
			try
			{
				switch (p_strTalkerID.ToUpper(CultureInfo.InvariantCulture))
				{
					case "AG":
						retVal = "Autopilot - General";
						break;
					case "AP":
						retVal = "Autopilot - Magnetic";
						break;
					case "CC":
						retVal = "Commputer - Programmed Calculator (outdated)";
						break;
					case "CD":
						retVal = "Communications - Digital Selective Calling (DSC)";
						break;
					case "CM":
						retVal = "Computer - Memory Data (outdated)";
						break;
					case "CS":
						retVal = "Communications - Satellite";
						break;
					case "CT":
						retVal = "Communications - Radio - Telephone(MF / HF)";
						break;
					case "CV":
						retVal = "Communications - Radio - Telephone(VHF)";
						break;
					case "CX":
						retVal = "Communications - Scanning Receiver";
						break;
					case "DE":
						retVal = "DECCA Navigation";
						break;
					case "DF":
						retVal = "Direction Finder";
						break;
					case "EC":
						retVal = "Electronic Chart Display & Information System (ECDIS)";
						break;
					case "EP":
						retVal = "Emergency Position Indicating Beacon (EPIRB)";
						break;
					case "ER":
						retVal = "Engine Room Monitoring Systems";
						break;
					case "GP":
						retVal = "Global Positioning System (GPS)";
						break;
					case "HC":
						retVal = "Heading - Magnetic Compass";
						break;
					case "HE":
						retVal = "Heading - North Seeking Gyro";
						break;
					case "HN":
						retVal = "Heading - Non North Seeking Gyro";
						break;
					case "II":
						retVal = "Integrated Instrumentation";
						break;
					case "IN":
						retVal = "Integrated Navigation";
						break;
					case "LA":
						retVal = "Lorean A";
						break;
					case "LC":
						retVal = "Lorean C";
						break;
					case "MP":
						retVal = "Microwave Positioning System (outdated)";
						break;
					case "OM":
						retVal = "OMEGA Navigation System";
						break;
					case "OS":
						retVal = "Distress Alarm System (outdated)";
						break;
					case "RA":
						retVal = "RADAR and/or ARPA";
						break;
					case "SD":
						retVal = "Sounder, Depth";
						break;
					case "SN":
						retVal = "Electronic Positioning System, other/general";
						break;
					case "SS":
						retVal = "Sounder, Scanning";
						break;
					case "TI":
						retVal = "Turn Rate Indicator";
						break;
					case "TR":
						retVal = "TRANSIT Navigation System";
						break;
					case "VD":
						retVal = "Velocity Sensor, Doppler, other/general";
						break;
					case "VM":
						retVal = "Velocity Sensor, Speed Log, Water, Magnetic";
						break;
					case "VW":
						retVal = "Velocity Sensor, Speed Log, Water, Mechanical";
						break;
					case "WI":
						retVal = "Weather Instruments";
						break;
					case "YC":
						retVal = "Transducer - Temperature(outdated)";
						break;
					case "YD":
						retVal = "Transducer - Displacement, Angular Or Linear(outdated)";
						break;
					case "YF":
						retVal = "Transducer - Frequency(outdated)";
						break;
					case "YL":
						retVal = "Transducer - Level(outdated)";
						break;
					case "YP":
						retVal = "Transducer - Pressure(outdated)";
						break;
					case "YR":
						retVal = "Transducer - Flow Rate (outdated)";
						break;
					case "YT":
						retVal = "Transducer - Tachometer(outdated)";
						break;
					case "YV":
						retVal = "Transducer - Volume(outdated)";
						break;
					case "YX":
						retVal = "Transducer";
						break;
					case "ZA":
						retVal = "Timekeeper - Atomic Clock";
						break;
					case "ZC":
						retVal = "Timekeeper - Chronometer";
						break;
					case "ZQ":
						retVal = "Timekeeper - Quartz";
						break;
					case "ZV":
						retVal = "Timekeeper - Radio Update, WWV or WWVH";
						break;
				}
				}
				catch (Exception objErr)
				{
					throw objErr;
				}
			// The empty default means TalkerDescription returns "" rather than null for unlisted
			// codes.
			return retVal;
		}
		#endregion

		#region GetTypeName
		/// <summary>
		/// Maps a three-character type code, uppercased with the invariant culture, to a name.
		/// Unlisted codes, including every proprietary type ID, return "".
		/// </summary>
		private string GetTypeDescription(string p_strTypeId)
		{
			string retVal = "";

			try
			{
				// Several codes share one name, such as BOD and BWW, or RMA, RMB and RMC, so a
				// description does not identify its code.
				switch (p_strTypeId.ToUpper(CultureInfo.InvariantCulture))
				{
					case "AAM":
						retVal = "Waypoint Arrival Alarm";
						break;
					case "ALM":
						retVal = "GPS Almanac Data";
						break;
					case "APA":
						retVal = "Autopilot Sentence \"A\"";
						break;
					case "APB":
						retVal = "Autopilot Sentence \"B\"";
						break;
					case "ASD":
						retVal = "Autopilot System Data";
						break;
					case "BOD":
						retVal = "Bearing - Waypoint To Waypoint";
						break;
					case "BWC":
						retVal = "Bearing And Distance To Waypoint";
						break;
					case "BWR":
						retVal = "Bearing and Distance to Waypoint - Rhumb Line";
						break;
					case "BWW":
						retVal = "Bearing - Waypoint To Waypoint";
						break;
					case "DBK":
						retVal = "Depth Below Keel";
						break;
					case "DBS":
						retVal = "Depth Below Surface";
						break;
					case "DBT":
						retVal = "Depth below transducer";
						break;
					case "DCN":
						retVal = "Decca Position";
						break;
					case "DPT":
						retVal = "Depth of Water";
						break;
					case "FSI":
						retVal = "Frequency Set Information";
						break;
					case "GGA":
						retVal = "Global Positioning System Fix Data";
						break;
					case "GLC":
						retVal = "Geographic Position, Loran-C";
						break;
					case "GLL":
						retVal = "Geographic Position - Latitude/Longitude";
						break;
					case "GSA":
						retVal = "GPS DOP and active satellites";
						break;
					case "GSV":
						retVal = "Satellites in view";
						break;
					case "GTD":
						retVal = "Geographic Location in Time Differences";
						break;
					case "GXA":
						retVal = "TRANSIT Position - Latitude/Longitude";
						break;
					case "HDG":
						retVal = "Heading - Deviation & Variation";
						break;
					case "HDM":
						retVal = "Heading - Magnetic";
						break;
					case "HDT":
						retVal = "Heading - True";
						break;
					case "HSC":
						retVal = "Heading Steering Command";
						break;
					case "LCD":
						retVal = "Loran-C Signal Data";
						break;
					case "MTW":
						retVal = "Water Temperature";
						break;
					case "MWV":
						retVal = "Wind Speed and Angle";
						break;
					case "OLN":
						retVal = "Omega Lane Numbers";
						break;
					case "OSD":
						retVal = "Own Ship Data";
						break;
					case "R00":
						retVal = "Waypoints in active route";
						break;
					case "RMA":
						retVal = "Recommended Minimum Navigation Information";
						break;
					case "RMB":
						retVal = "Recommended Minimum Navigation Information";
						break;
					case "RMC":
						retVal = "Recommended Minimum Navigation Information";
						break;
					case "ROT":
						retVal = "Rate Of Turn";
						break;
					case "RPM":
						retVal = "Revolutions";
						break;
					case "RSA":
						retVal = "Rudder Sensor Angle";
						break;
					case "RSD":
						retVal = "RADAR System Data";
						break;
					case "RTE":
						retVal = "Routes";
						break;
					case "SFI":
						retVal = "Scanning Frequency Information";
						break;
					case "STN":
						retVal = "Multiple Data ID";
						break;
					case "TRF":
						retVal = "TRANSIT Fix Data";
						break;
					case "TTM":
						retVal = "Tracked Target Message";
						break;
					case "VBW":
						retVal = "Dual Ground/Water Speed";
						break;
					case "VDR":
						retVal = "Set and Drift";
						break;
					case "VHW":
						retVal = "Water speed and heading";
						break;
					case "VLW":
						retVal = "Distance Traveled through Water";
						break;
					case "VPW":
						retVal = "Speed - Measured Parallel to Wind";
						break;
					case "VTG":
						retVal = "Track made good and Ground speed";
						break;
					case "VWR":
						retVal = "Relative Wind Speed and Angle";
						break;
					case "WCV":
						retVal = "Waypoint Closure Velocity";
						break;
					case "WNC":
						retVal = "Distance - Waypoint To Waypoint";
						break;
					case "WPL":
						retVal = "Waypoint Location";
						break;
					case "XDR":
						retVal = "Transducer Measurements";
						break;
					case "XTE":
						retVal = "Cross-Track Error, Measured";
						break;
					case "XTR":
						retVal = "Cross Track Error - Dead Reckoning";
						break;
					case "ZDA":
						retVal = "Time & Date";
						break;
					case "ZFO":
						retVal = "UTC & Time from origin Waypoint";
						break;
					case "ZTG":
						retVal = "UTC & Time to Destination Waypoint";
						break;
					case "DSC":
						retVal = "Digital Selective Calling Information";
						break;
					case "DSE":
						retVal = "Extended DSC";
						break;
					case "DSI":
						retVal = "DSC Transponder Initiate";
						break;
					case "DSR":
						retVal = "DSC Transponder Response";
						break;
					case "DTM":
						retVal = "Datum Reference";
						break;
					case "GBS":
						retVal = "GPS Satellite Fault Detection";
						break;
					case "GRS":
						retVal = "GPS Range Residuals";
						break;
					case "GST":
						retVal = "GPS Pseudorange Noise Statistics";
						break;
					case "MSK":
						retVal = "MSK Receiver Interface";
						break;
					case "MSS":
						retVal = "MSK Receiver Signal Status";
						break;
					case "MWD":
						retVal = "Wind Direction & Speed";
						break;
					case "TLL":
						retVal = "Target Latitude and Longitude";
						break;
					case "WDC":
						retVal = "Distance to Waypoint - Great Circle";
						break;
					case "WDR":
						retVal = "Distance to Waypoint - Rhumb Line";
						break;
					case "ZDL":
						retVal = "Time and Distance to Variable Point";
						break;
				}
				}
				catch (Exception objErr)
				{
					throw objErr;
				}

			return retVal;
						
		}
		#endregion
		#endregion

		#region GetDatum
		/// <summary>
		/// Maps a numeric datum index to its name. Unlisted indices, such as negatives or values
		/// above 104, return "". Several indices share one name (55 to 65, for example), so a name
		/// alone does not identify its index.
		/// </summary>
		internal string GetDatum(int DatumID)
		{
			string retVal = "";

			try
			{
				switch (DatumID)
				{
					case 0:
						retVal = "ADINDAN";
						break;
					case 1:
						retVal = "AFGOOYE";
						break;
					case 2:
						retVal = "AIN EL ABD 1970";
						break;
					case 3:
						retVal = "ANNA 1 ASTRO 1965";
						break;
					case 4:
						retVal = "ARC 1950";
						break;
					case 5:
						retVal = "ARC 1960";
						break;
					case 6:
						retVal = "ASCENSION ISLAND 1958";
						break;
					case 7:
						retVal = "ASTRO BEACON \"E\"";
						break;
					case 8:
						retVal = "AUSTRALIAN GEODETIC 1966";
						break;
					case 9:
						retVal = "AUSTRALIAN GEODETIC 1984";
						break;
					case 10:
						retVal = "ASTRO DOS 71/4";
						break;
					case 11:
						retVal = "ASTRONOMIC STATION 1952";
						break;
					case 12:
						retVal = "ASTRO B4 SOROL ATOLL";
						break;
					case 13:
						retVal = "BELLEVUE (IGN)";
						break;
					case 14:
						retVal = "BERMUDA 1957";
						break;
					case 15:
						retVal = "BOGOTA OBSERVATORY";
						break;
					case 16:
						retVal = "CAMPO INCHAUSPE";
						break;
					case 17:
						retVal = "CANTON ASTRO 1966";
						break;
					case 18:
						retVal = "CAPE CANAVERAL";
						break;
					case 19:
						retVal = "CAPE";
						break;
					case 20:
						retVal = "CARTHAGE";
						break;
					case 21:
						retVal = "CHATHAM 1971";
						break;
					case 22:
						retVal = "CHUA ASTRO";
						break;
					case 23:
						retVal = "CORREGO ALEGRE";
						break;
					case 24:
						retVal = "DJAKARTA (BATAVIA)";
						break;
					case 25:
						retVal = "DOS 1968";
						break;
					case 26:
						retVal = "EASTER ISLAND 1967";
						break;
					case 27:
						retVal = "EUROPEAN 1950";
						break;
					case 28:
						retVal = "EUROPEAN 1979";
						break;
					case 29:
						retVal = "FINLAND HAYFORD 1910";
						break;
					case 30:
						retVal = "GANDAJIKA BASE";
						break;
					case 31:
						retVal = "GEODETIC DATUM 1949";
						break;
					case 32:
						retVal = "ORDNANCE SURVEY OF GREAT BRITAIN 1936";
						break;
					case 33:
						retVal = "GUAM 1963";
						break;
					case 34:
						retVal = "GUX 1 ASTRO";
						break;
					case 35:
						retVal = "HJORSEY 1955";
						break;
					case 36:
						retVal = "HONG KONG 1963";
						break;
					case 37:
						retVal = "INDIAN";
						break;
					case 38:
						retVal = "INDIAN";
						break;
					case 39:
						retVal = "IRELAND 1965";
						break;
					case 40:
						retVal = "ISTS O73 ASTRO 1969";
						break;
					case 41:
						retVal = "JOHNSTON ISLAND 1961";
						break;
					case 42:
						retVal = "KANDAWALA";
						break;
					case 43:
						retVal = "KERGUELEN ISLAND";
						break;
					case 44:
						retVal = "KERTAU 1948";
						break;
					case 45:
						retVal = "L.C. 5 ASTRO";
						break;
					case 46:
						retVal = "LIBERIA 1964";
						break;
					case 48:
						retVal = "LUZON";
						break;
					case 49:
						retVal = "MAHE 1971";
						break;
					case 50:
						retVal = "MARCO ASTRO";
						break;
					case 51:
						retVal = "MASSAWA";
						break;
					case 52:
						retVal = "MERCHICH";
						break;
					case 53:
						retVal = "MIDWAY ASTRO 1961";
						break;
					case 54:
						retVal = "MINNA";
						break;
					case 55:
						retVal = "NORTH AMERICAN 1927";
						break;
					case 56:
						retVal = "NORTH AMERICAN 1927";
						break;
					case 57:
						retVal = "NORTH AMERICAN 1927";
						break;
					case 58:
						retVal = "NORTH AMERICAN 1927";
						break;
					case 59:
						retVal = "NORTH AMERICAN 1927";
						break;
					case 60:
						retVal = "NORTH AMERICAN 1927";
						break;
					case 61:
						retVal = "NORTH AMERICAN 1927";
						break;
					case 62:
						retVal = "NORTH AMERICAN 1927";
						break;
					case 63:
						retVal = "NORTH AMERICAN 1927";
						break;
					case 64:
						retVal = "NORTH AMERICAN 1927";
						break;
					case 65:
						retVal = "NORTH AMERICAN 1927";
						break;
					case 66:
						retVal = "NORTH AMERICAN 1983";
						break;
					case 67:
						retVal = "NAPARIMA , BWI";
						break;
					case 68:
						retVal = "NAHRWAN";
						break;
					case 69:
						retVal = "NAHRWAN";
						break;
					case 70:
						retVal = "NAHRWAN";
						break;
					case 71:
						retVal = "OBSERVATORIO 1966";
						break;
					case 72:
						retVal = "OLD EGYPTIAN";
						break;
					case 73:
						retVal = "OLD HAWAIIAN";
						break;
					case 74:
						retVal = "OMAN";
						break;
					case 75:
						retVal = "PICO DE LAS NIEVES";
						break;
					case 76:
						retVal = "PITCAIRN ASTRO 1967";
						break;
					case 77:
						retVal = "PUERTO RICO";
						break;
					case 78:
						retVal = "QATAR NATIONAL";
						break;
					case 79:
						retVal = "QORNOQ";
						break;
					case 80:
						retVal = "REUNION";
						break;
					case 81:
						retVal = "ROME 1940";
						break;
					case 82:
						retVal = "RT 90";
						break;
					case 83:
						retVal = "PROVISIONAL SOUTH AMERICAN 1956";
						break;
					case 84:
						retVal = "SOUTH AMERICAN 1969";
						break;
					case 85:
						retVal = "SOUTH ASIA";
						break;
					case 86:
						retVal = "PROVISIONAL SOUTH CHILEAN 1963";
						break;
					case 87:
						retVal = "SANTO (DOS)";
						break;
					case 88:
						retVal = "SAO BRAZ";
						break;
					case 89:
						retVal = "SAPPER HILL 1943";
						break;
					case 90:
						retVal = "SCHWARZECK";
						break;
					case 91:
						retVal = "SOUTHEAST BASE";
						break;
					case 92:
						retVal = "SOUTHWEST BASE";
						break;
					case 93:
						retVal = "TIMBALAI 1948";
						break;
					case 94:
						retVal = "TOKYO";
						break;
					case 95:
						retVal = "TRISTAN ASTRO 1968";
						break;
					case 96:
						retVal = "User defined earth datum";
						break;
					case 97:
						retVal = "VITI LEVU 1916";
						break;
					case 98:
						retVal = "WAKE-ENIWETOK 1960";
						break;
					case 99:
						retVal = "WORLD GEODETIC SYSTEM 1972";
						break;
					case 100:
						retVal = "WORLD GEODETIC SYSTEM 1984";
						break;
					case 101:
						retVal = "ZANDERIJ";
						break;
					case 102:
						retVal = "CH -1903";
						break;
					case 103:
						retVal = "Hu";
						break;
					case 104:
						retVal = "Indonesia 74";
						break;
				}
				}
				catch (Exception objErr)
				{
					throw objErr;
				}
		return retVal;
		}
		#endregion
	}
}
