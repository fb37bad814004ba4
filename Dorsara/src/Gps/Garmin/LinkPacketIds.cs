using System;

namespace Dorsara.Gps.Garmin 
{
	/// <summary>
	/// Identifies the packet ids for the application layer based upon
	/// the link protocol.
	/// </summary>
    internal class LinkPacketIds
	{
		private const byte Unsupported			= 0;

        #region G000 Packets
        private byte ackByte = 0x06;
        private byte nakByte = 0x15;
        private byte dataAvailable = 0x02;
        private byte startSession = 0x05;
        private byte sessionStarted = 0x06;
        #endregion

        #region System Control Packets
        private byte protocolArray = 0xFD;
        private byte productRqst = 0xFE;
        private byte productData = 0xFF;
        private byte extProductData = 0xF8;
        #endregion

        #region Application Layer ID's
        private byte commandData = Unsupported;
        private byte xferCmplt = Unsupported;
        private byte dateTimeData = Unsupported;
        private byte positionData = Unsupported;
        private byte prxWptData = Unsupported;
        private byte records = Unsupported;
        private byte rteHdr = Unsupported;
        private byte rteWptData = Unsupported;
        private byte almanacData = Unsupported;
        private byte trkData = Unsupported;
        private byte wptData = Unsupported;
        private byte pvtData = Unsupported;
        private byte rteLinkData = Unsupported;
        private byte trkHdr = Unsupported;
        private byte flightBookRecord = Unsupported;
        private byte lap = Unsupported;
        private byte wptCat = Unsupported;

        #endregion

		/// <summary>
		/// Identifies the packet id's
		/// </summary>
		/// <param name="linkProtocol">the link protocol to be used</param>
        public LinkPacketIds(string linkProtocol)
		{
			switch (linkProtocol)
			{
				case "L000":
					// G000 link protocol		
					break;
				case "L001":
					// L001 link protocol
                    commandData = 10;
                    xferCmplt = 12;
                    dateTimeData = 14;
                    positionData = 17;
                    prxWptData = 19;
                    records = 27;
                    rteHdr = 29;
                    rteWptData = 30;
                    almanacData = 31;
                    trkData = 34;
                    wptData = 35;
                    pvtData = 51;
                    rteLinkData = 98;
                    trkHdr = 99;
                    flightBookRecord = 134;
                    lap = 149;
                    wptCat = 152;

					break;
				case "L002":
					// L002 link protocol
                    almanacData = 4;
                    commandData = 11;
                    xferCmplt = 12;
                    dateTimeData = 20;
                    positionData = 24;
                    prxWptData = 27;
                    records = 35;
                    rteHdr = 37;
                    rteWptData = 39;
                    wptData = 43;
					break;

				default:
					throw new ApplicationException(String.Format(System.Globalization.CultureInfo.CurrentCulture, "Link protocol \"{0}\" is not supported.", linkProtocol));
			}
		}


		/// <summary>
		/// Checks the id to assure that it states a supported id
		/// </summary>
		/// <param name="id">The id to be checked</param>
		/// <returns>a byte</returns>
		private static byte CheckId(byte id)
		{
			if (id == Unsupported)
				throw new ApplicationException("A packet id not supported by this device was attempted to be used.");

			return id;
		}

    #region Public Properties

		/// <summary>
		/// Gets the ackByte
		/// </summary>
		public byte AckByte
		{
			get
			{
				return CheckId(this.ackByte);
			}
		}

		/// <summary>
		/// Gets the nakByte
		/// </summary>
		public byte NakByte
		{
			get
			{
				return CheckId(this.nakByte);
			}
		}

		/// <summary>
		/// Gets the dataAvailable
		/// </summary>
		public byte DataAvailable
		{
			get
			{
				return CheckId(this.dataAvailable);
			}
		}

		/// <summary>
		/// Gets the startSession
		/// </summary>
		public byte StartSession
		{
			get
			{
				return CheckId(this.startSession);
			}
		}

		/// <summary>
		/// Gets the sessionStarted
		/// </summary>
		public byte SessionStarted
		{
			get
			{
				return CheckId(this.sessionStarted);
			}
		}

		/// <summary>
		/// Gets the protocolArray
		/// </summary>
		public byte ProtocolArray
		{
			get
			{
				return CheckId(protocolArray);
			}
		}

		/// <summary>
		/// Gets the productRqst
		/// </summary>
		public byte ProductRqst
		{
			get
			{
				return CheckId(this.productRqst);
			}
		}

		/// <summary>
		/// Gets the productData
		/// </summary>
		public byte ProductData
		{
			get
			{
				return CheckId(this.productData);
			}
		}

		/// <summary>
		/// Gets the extProductData
		/// </summary>
		public byte ExtProductData
		{
			get
			{
				return CheckId(this.extProductData);
			}
		}

		/// <summary>
		/// Gets the commandData
		/// </summary>
		public byte CommandData
		{
			get
			{
				return CheckId(this.commandData);
			}
		}

		/// <summary>
		/// Gets the transferComplete
		/// </summary>
		public byte XferCmplt
		{
			get
			{
				return CheckId(this.xferCmplt);
			}
		}

		/// <summary>
		/// Gets the dateTimeData
		/// </summary>
		public byte DateTimeData
		{
			get
			{
				return CheckId(this.dateTimeData);
			}
		}

		/// <summary>
		/// Gets the positionData
		/// </summary>
		public byte PositionData
		{
			get
			{
				return CheckId(this.positionData);
			}
		}

		/// <summary>
		/// Gets the proxWptData
		/// </summary>
		public byte PrxWptData
		{
			get
			{
				return CheckId(this.prxWptData);
			}
		}

		/// <summary>
		/// Gets the records
		/// </summary>
		public byte Records
		{
			get
			{
				return CheckId(this.records);
			}
		}	
		
		/// <summary>
		/// Gets the rteHdr
		/// </summary>
		public byte RteHdr
		{
			get
			{
				return CheckId(this.rteHdr);
			}
		}
		
		/// <summary>
		/// Gets the rteWptData
		/// </summary>
		public byte RteWptData
		{
			get
			{
				return CheckId(this.rteWptData);
			}
		}
		
		/// <summary>
		/// Gets the almanacData
		/// </summary>
		public byte AlmanacData
		{
			get
			{
				return CheckId(this.almanacData);
			}
		}

		/// <summary>
		/// Gets the trkData
		/// </summary>
		public byte TrkData
		{
			get
			{
				return CheckId(this.trkData);
			}
		}

		/// <summary>
		/// Gets the wptData
		/// </summary>
		public byte WptData
		{
			get
			{
				return CheckId(this.wptData);
			}
		}

		/// <summary>
		/// Gets the pvtData
		/// </summary>
		public byte PvtData
		{
			get
			{
				return CheckId(this.pvtData);
			}
		}
		
		/// <summary>
		/// Gets the rteLink
		/// </summary>
		public byte RteLinkData
		{
			get
			{
				return CheckId(this.rteLinkData);
			}
		}
		
		/// <summary>
		/// Gets the trkHdr
		/// </summary>
		public byte TrkHdr
		{
			get
			{
				return CheckId(this.trkHdr);
			}
		}

		/// <summary>
		/// Gets the flightBookRecord
		/// </summary>
		public byte FlightBookRecord
		{
			get
			{
				return CheckId(this.flightBookRecord);
			}
		}

		/// <summary>
		/// Gets the lap
		/// </summary>
		public byte Lap
		{
			get
			{
				return CheckId(this.lap);
			}
		}


		/// <summary>
		/// Gets the wptCat
		/// </summary>
		public byte WptCat
		{
			get
			{
				return CheckId(this.wptCat);
			}
		}


        #endregion Public Properties

    }
}
