/*
 * Maps each packet type to its id number for one device link protocol. The constructor picks the
 * table from the protocol name. Ids shared by all protocols are preset in field initializers; the
 * rest start at 0, and only L001 and L002 fill them in. Each property passes its id through
 * CheckId, so asking for a packet the chosen protocol lacks throws instead of returning 0.
 */
using System.Globalization;

namespace Dorsara.Gps.Garmin.Usb
{
    internal class LinkPacketIds
    {
        /// <summary>
        /// Zero marks an id that the protocol does not define, and CheckId rejects it.
        /// </summary>
        const byte Unsupported = 0;

        #region Unique packets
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
        #endregion Unique packets

        #region Nearly universal packets
        /// <summary>
        /// These are preset for every protocol, including L000, and the constructor never changes
        /// them.
        /// </summary>
        private byte ackByte = 0x06;
        private byte nakByte = 0x15;
        private byte dataAvailable = 0x02;
        private byte startSession = 0x05;
        private byte sessionStarted = 0x06;
        private byte protocolArray = 0xfd;
        private byte productRqst = 0xfe;
        private byte productData = 0xff;
        private byte extProductData = 0xf8;
        #endregion Nearly universal packets

        /// <summary>
        /// "L001" and "L002" fill in their own ids and "L000" keeps only the shared ones. Any other
        /// name, including null, throws an ApplicationException that names it.
        /// </summary>
        public LinkPacketIds(string linkProtocol)
        {
            switch (linkProtocol)
            {
                // L001 sets every protocol-specific id, so none of its getters throws.
                case "L001":
                    #region Garmin Link Protocol L001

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

                    #endregion Garmin Link Protocol L001
                    break;
                // L002 sets only ten ids, so TrkData, PvtData, RteLinkData, TrkHdr,
                // FlightBookRecord, Lap and WptCat stay 0 and their getters throw.
                case "L002":
                    #region Garmin Link Protocol L002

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

                    #endregion Garmin Link Protocol L002
                    break;
                case "L000":
                    break;
                default:
                    throw new System.ApplicationException(string.Format(CultureInfo.CurrentCulture, "Link protocol \"{0}\" is not supported.", linkProtocol));

            }
        }

        #region Unique packets
        #region Private methods

        /// <summary>
        /// Shared guard for every property getter: it returns the id unchanged unless the id is 0.
        /// </summary>
        private static byte CheckId(byte id)
        {
            if (id == Unsupported)
            {
                throw new System.ApplicationException("A packet id not supported by this device was attempted to be used.");
            }
            return id;
        }
        #endregion Private methods

        /// <summary>
        /// The shared ids always pass the check because their preset values are nonzero.
        /// </summary>
        public byte AckByte
        {
            get
            {
                return CheckId(ackByte);
            }
        }

        public byte NakByte
        {
            get
            {
                return CheckId(nakByte);
            }
        }

        public byte DataAvailable
        {
            get
            {
                return CheckId(dataAvailable);
            }
        }

        public byte StartSession
        {
            get
            {
                return CheckId(startSession);
            }
        }

        public byte SessionStarted
        {
            get
            {
                return CheckId(sessionStarted);
            }
        }

        public byte ProtocolArray
        {
            get
            {
                return CheckId(protocolArray);
            }
        }

        public byte ProductRqst
        {
            get
            {
                return CheckId(productRqst);
            }
        }

        public byte ProductData
        {
            get
            {
                return CheckId(productData);
            }
        }

        public byte ExtProductData
        {
            get
            {
                return CheckId(extProductData);
            }
        }

        /// <summary>
        /// From here on the ids depend on the protocol, and under L000 each of these getters
        /// throws.
        /// </summary>
        public byte CommandData
        {
            get
            {
                return CheckId(commandData);
            }
        }

        public byte XferCmplt
        {
            get
            {
                return CheckId(xferCmplt);
            }
        }

        public byte DateTimeData
        {
            get
            {
                return CheckId(dateTimeData);
            }
        }

        public byte PositionData
        {
            get
            {
                return CheckId(positionData);
            }
        }

        public byte PrxWptData
        {
            get
            {
                return CheckId(prxWptData);
            }
        }

        public byte Records
        {
            get
            {
                return CheckId(records);
            }
        }

        public byte RteHdr
        {
            get
            {
                return CheckId(rteHdr);
            }
        }

        public byte RteWptData
        {
            get
            {
                return CheckId(rteWptData);
            }
        }

        public byte AlmanacData
        {
            get
            {
                return CheckId(almanacData);
            }
        }

        /// <summary>
        /// Throws under both L000 and L002, which leave this id at 0.
        /// </summary>
        public byte TrkData
        {
            get
            {
                return CheckId(trkData);
            }
        }

        public byte WptData
        {
            get
            {
                return CheckId(wptData);
            }
        }

        public byte PvtData
        {
            get
            {
                return CheckId(pvtData);
            }
        }

        public byte RteLinkData
        {
            get
            {
                return CheckId(rteLinkData);
            }
        }

        public byte TrkHdr
        {
            get
            {
                return CheckId(trkHdr);
            }
        }

        /// <summary>
        /// Defined only under L001, like Lap and WptCat below.
        /// </summary>
        public byte FlightBookRecord
        {
            get
            {
                return CheckId(flightBookRecord);
            }
        }

        public byte Lap
        {
            get
            {
                return CheckId(lap);
            }
        }

        public byte WptCat
        {
            get
            {
                return CheckId(wptCat);
            }
        }
        #endregion Unique packets
    }
}
