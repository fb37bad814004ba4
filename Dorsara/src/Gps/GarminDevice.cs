using System;
using System.Globalization;

using Dorsara.Diagnostics;
using Dorsara.Gps.Garmin;


namespace Dorsara.Gps
{
	/// <summary>
	/// A Garmin receiver on a serial port, spoken to through the link protocol of Garmin's device
	/// interface specification: product data and the protocol array, and the A010 device commands
	/// that transfer waypoints and tracks.
	/// </summary>
	public class GarminDevice : DeviceBase
	{
		#region Unit Protocol Constants
		/// <summary>
		/// A010 device command "transfer tracks".
		/// </summary>
		private const short CMND_TRANSFER_TRK = 6;

		/// <summary>
		/// A010 device command "transfer waypoints".
		/// </summary>
		private const short CMND_TRANSFER_WPT = 7;

		/// <summary>
		/// The protocol that transfers waypoints; the data type after it in the protocol table is
		/// the waypoint record's.
		/// </summary>
		private const string WAYPOINT_PROTOCOL = "A100";
		#endregion

		#region Error Constants
		private const string ERR_MSG_3002 = "Protocol Not Supported.";
		#endregion

		#region Attribute Variables
		/// <summary>
		/// The serial link to the receiver.
		/// </summary>
		private Link m_link;

		/// <summary>
		/// Serial port number and speed: COM1 at 9600 bps, the receiver's own speed.
		/// </summary>
		private int m_port = (int)Port.COM1;
		private int m_speed = (int)BaudRate.Baud9600;

		/// <summary>
		/// device/product information cache; its protocol table names the record types.
		/// </summary>
		private ProductInfo m_prodInfo = null;
		#endregion

		#region Constructor
		/// <summary>
		/// Default constructor.
		/// </summary>
		public GarminDevice()
		{
			m_link = new Link();
			m_prodInfo = new ProductInfo();
		}
		#endregion

		#region Transfer Methods

		/// <summary>
		/// Retrieves device information: product id, software version (times 100), description
		/// and the protocol table, e.g. "P000 L001 A010 A100 D110 A301 D310 D301".
		/// </summary>
		/// <returns>ProductInfo class object.</returns>
		public override ProductInfo GetProductInfo()
		{
			try
			{
				PortOpen();
				RequestProductInfo();
			}
			catch (Exception ex)
			{
				// Log for debugging.
				TraceLog.WriteError(ex);

				// Throw the message and inner exception.
				throw new DataTransferException(ex.Message, ex);
			}
			finally
			{
				// Always close the port.
				PortClose();
			}
			return m_prodInfo;
		}

		/// <summary>
		/// Retrieves the waypoints held by the connected unit.
		/// </summary>
		/// <returns>Waypoint collection object.</returns>
		public override WaypointCollection GetWaypoints()
		{
			WaypointCollection objColl = new WaypointCollection();
			GpsPidData objData;
			string strType;

			try
			{
				PortOpen();
				if (m_prodInfo.ProtocolTable == null)
				{
					RequestProductInfo();
				}
				strType = DataTypes(WAYPOINT_PROTOCOL, 1)[0];

				SendCommand(CMND_TRANSFER_WPT);
				do
				{
					objData = m_link.ReceiveData();
					if (objData.Pid == ProcessId.WaypointData)
					{
						objColl.Add(ParseWaypoint(objData.ByteData, strType));
					}
				}
				while (objData.Pid != ProcessId.TransferComplete);
			}
			catch (Exception ex)
			{
				TraceLog.WriteError(ex);
				throw new DataTransferException(ex.Message, ex);
			}
			finally
			{
				PortClose();
			}
			return objColl;
		}

		/// <summary>
		/// Retrieves the tracklogs held by the connected unit; each track header starts a tracklog.
		/// </summary>
		/// <returns>Tracklog collection object.</returns>
		public override TracklogCollection GetTracklogs()
		{
			TracklogCollection objTckColl = new TracklogCollection();
			Tracklog objTracklog = null;
			GpsPidData objData;
			string strPointType;

			try
			{
				PortOpen();
				if (m_prodInfo.ProtocolTable == null)
				{
					RequestProductInfo();
				}
				// A300 sends points only (one data type), A301 and A302 a header and points.
				if (m_prodInfo.ProtocolTable.IndexOf("A300", StringComparison.Ordinal) >= 0)
				{
					strPointType = DataTypes("A300", 1)[0];
				}
				else
				{
					strPointType = DataTypes(m_prodInfo.ProtocolTable.IndexOf("A302", StringComparison.Ordinal) >= 0 ? "A302" : "A301", 2)[1];
				}

				SendCommand(CMND_TRANSFER_TRK);
				do
				{
					objData = m_link.ReceiveData();
					switch (objData.Pid)
					{
						case ProcessId.TrackHeader:
							// D310: display (bool), colour, then the NUL-terminated name.
							objTracklog = new Tracklog();
							objTracklog.Display = objData.ByteData[0] != 0;
							objTracklog.Colour = objData.ByteData[1];
							objTracklog.Index = (short)objTckColl.Count;
							int intPosition = 2;
							objTracklog.Identifier = ReadString(objData.ByteData, ref intPosition);
							objTckColl.Add(objTracklog);
							break;
						case ProcessId.TrackData:
							if (objTracklog == null)
							{
								objTracklog = new Tracklog();
								objTckColl.Add(objTracklog);
							}
							objTracklog.Trackpoints.Add(ParseTrackpoint(objData.ByteData, strPointType));
							break;
					}
				}
				while (objData.Pid != ProcessId.TransferComplete);
			}
			catch (Exception ex)
			{
				TraceLog.WriteError(ex);
				throw new DataTransferException(ex.Message, ex);
			}
			finally
			{
				PortClose();
			}
			return objTckColl;
		}

		#endregion

		#region Private Methods

		/// <summary>
		/// Sends the product request and reads the product data (255) and the protocol array (253)
		/// into the cached ProductInfo; the port must be open.
		/// </summary>
		private void RequestProductInfo()
		{
			GpsPidData objData;
			string strTable = "";

			objData.Pid = ProcessId.ProductRequest;
			objData.ByteData = null;
			m_link.TransmitData(objData);
			do
			{
				objData = m_link.ReceiveData();
				switch (objData.Pid)
				{
					case ProcessId.ProductData:
						// s16 product id, s16 software version times 100, then NUL-terminated text.
						int intPosition = 4;
						m_prodInfo.ProductId = ByteToShort(objData.ByteData, 0);
						m_prodInfo.SoftwareVersion = ByteToShort(objData.ByteData, 2).ToString(CultureInfo.InvariantCulture);
						m_prodInfo.ProductName = "Garmin";		//Use generic so products not hardcoded
						m_prodInfo.ProductDescription = ReadString(objData.ByteData, ref intPosition);
						break;
					case ProcessId.ProtocolArray:
						// Triples of a tag letter and a u16 number, e.g. 'A', 100 is "A100".
						for (int i = 0; i + 2 < objData.ByteData.Length; i += 3)
						{
							strTable += (strTable.Length > 0 ? " " : "") + (char)objData.ByteData[i]
								+ ((ushort)ByteToShort(objData.ByteData, i + 1)).ToString("000", CultureInfo.InvariantCulture);
						}
						break;
				}
			}
			while (objData.Pid != ProcessId.ProtocolArray);

			m_prodInfo.ProtocolTable = strTable;
			m_prodInfo.ProtocolCapability = true;
			m_link.Protocol = strTable.IndexOf("L002", StringComparison.Ordinal) >= 0 ? LinkProtocol.L002 : LinkProtocol.L001;
		}

		/// <summary>
		/// The data types that follow a protocol in the protocol table, e.g. "D310", "D301" after
		/// "A301".
		/// </summary>
		private string[] DataTypes(string protocol, int count)
		{
			string[] strTags = m_prodInfo.ProtocolTable.Split(' ');
			int intIndex = Array.IndexOf(strTags, protocol);

			if (intIndex < 0 || intIndex + count >= strTags.Length)
			{
				throw new DataTransferException(ERR_MSG_3002 + " (" + protocol + ")");
			}
			string[] strTypes = new string[count];
			Array.Copy(strTags, intIndex + 1, strTypes, 0, count);
			return strTypes;
		}

		/// <summary>
		/// Sends an A010 device command.
		/// </summary>
		private void SendCommand(short command)
		{
			GpsPidData objData;

			objData.Pid = ProcessId.CommandData;
			objData.ByteData = ShortToByte(command);
			m_link.TransmitData(objData);
		}

		/// <summary>
		/// Builds a waypoint from a D108, D109 or D110 record.
		/// </summary>
		private Waypoint ParseWaypoint(byte[] data, string type)
		{
			Waypoint objWaypoint = new Waypoint();
			int intPosition;

			// D109 and D110 lead with a data type byte and pack the colour and display in one byte.
			switch (type)
			{
				case "D108":
					objWaypoint.Class = data[0];
					objWaypoint.Colour = data[1];
					objWaypoint.Display = data[2];
					intPosition = 48;
					break;
				case "D109":
				case "D110":
					objWaypoint.PacketType = data[0];
					objWaypoint.Class = data[1];
					objWaypoint.Colour = data[2] & 0x1F;
					objWaypoint.Display = (byte)((data[2] >> 5) & 0x03);
					intPosition = type == "D109" ? 52 : 62;
					break;
				default:
					throw new DataTransferException(ERR_MSG_3002 + " (" + type + ")");
			}
			objWaypoint.Attributes = data[3];
			objWaypoint.Symbol = ByteToShort(data, 4);
			objWaypoint.Subclass = BitConverter.ToString(CopyByteArray(data, 6, 18));
			objWaypoint.Latitude = SemicircleToDegrees(ByteToInt(data, 24));
			objWaypoint.Longitude = SemicircleToDegrees(ByteToInt(data, 28));
			objWaypoint.Altitude = ByteToSingle(data, 32);
			objWaypoint.Depth = ByteToSingle(data, 36);
			objWaypoint.ProximityDistance = ByteToSingle(data, 40);
			if (type == "D110")
			{
				// D110 puts the temperature before the state and country codes.
				objWaypoint.Temperature = ByteToSingle(data, 44);
				objWaypoint.State = ByteToString(data, 48, 2);
				objWaypoint.Country = ByteToString(data, 50, 2);
				objWaypoint.TimeENRoute = ByteToInt(data, 52);
				objWaypoint.Timestamp = ByteToInt(data, 56);
				objWaypoint.Category = ByteToShort(data, 60);
			}
			else
			{
				objWaypoint.State = ByteToString(data, 44, 2);
				objWaypoint.Country = ByteToString(data, 46, 2);
				if (type == "D109")
				{
					objWaypoint.TimeENRoute = ByteToInt(data, 48);
				}
			}
			objWaypoint.Identifier = ReadString(data, ref intPosition);
			objWaypoint.Comment = ReadString(data, ref intPosition);
			objWaypoint.Facility = ReadString(data, ref intPosition);
			objWaypoint.City = ReadString(data, ref intPosition);
			objWaypoint.Address = ReadString(data, ref intPosition);
			objWaypoint.Crossroad = ReadString(data, ref intPosition);
			return objWaypoint;
		}

		/// <summary>
		/// Builds a trackpoint from a D300 (position, time, new track) or D301 (position, time,
		/// altitude, depth, new track) record.
		/// </summary>
		private Trackpoint ParseTrackpoint(byte[] data, string type)
		{
			Trackpoint objTrackpoint = new Trackpoint();

			objTrackpoint.Latitude = SemicircleToDegrees(ByteToInt(data, 0));
			objTrackpoint.Longitude = SemicircleToDegrees(ByteToInt(data, 4));
			// Seconds since 1989-12-31 00:00 UTC.
			objTrackpoint.Time = ByteToInt(data, 8);
			objTrackpoint.FixDateTime = new DateTime(1989, 12, 31, 0, 0, 0, DateTimeKind.Utc).AddSeconds((uint)objTrackpoint.Time);
			switch (type)
			{
				case "D300":
					objTrackpoint.NewTrack = data[12] != 0;
					break;
				case "D301":
					objTrackpoint.Altitude = ByteToSingle(data, 12);
					objTrackpoint.Depth = ByteToSingle(data, 16);
					objTrackpoint.NewTrack = data[20] != 0;
					break;
				default:
					throw new DataTransferException(ERR_MSG_3002 + " (" + type + ")");
			}
			return objTrackpoint;
		}

		/// <summary>
		/// Reads the NUL-terminated string at position and moves position past its NUL; past the
		/// end of the record it gives "".
		/// </summary>
		private string ReadString(byte[] data, ref int position)
		{
			int intEnd = position;

			while (intEnd < data.Length && data[intEnd] != 0)
			{
				intEnd++;
			}
			string strValue = intEnd > position ? ByteToString(data, position, intEnd - position) : "";
			position = intEnd + 1;
			return strValue;
		}

		/// <summary>
		/// Opens the serial port used to communicate with the connected GPS.
		/// </summary>
		private void PortOpen()
		{
			m_link.PortOpen(m_port, m_speed);
			// Bytes left from an earlier transfer are not this one's.
			m_link.ClearBuffer();
		}

		/// <summary>
		/// Closes the serial port used to communicate with the connected GPS.
		/// </summary>
		private void PortClose()
		{
			m_link.PortClose();
		}

		#endregion
	}
}
