using System;
using System.Drawing;
using System.Diagnostics;
using System.Globalization;

using Dorsara.Diagnostics;
using Dorsara.Gps;
using Dorsara.Gps.Nmea;


namespace Dorsara.Gps
{
	public class MagellanDevice : DeviceBase, IDisposable
	{

		// Constant
		private const string MAGELLAN_MANUFACTURER_ID = "MGN"; //Magellan's manufacturer ID

		#region Unit Protocol Constants
		/// <summary>
		/// The value is in seconds and is passed to the buffer's Remove.
		/// </summary>
		private const int BUFFER_READ_TIMEOUT = 2; // 2 second buffer.Remove() timeout
        #endregion

        #region Error Constants
        private const string ERR_MSG_3000 = "Error Transferring Waypoints.";
        private const string ERR_MSG_3001 = "Error Transferring Routes.";
        private const string ERR_MSG_3002 = "Protocol Not Supported.";
        private const string ERR_MSG_3003 = "Error Transferring Position Data.";
        private const string ERR_MSG_3004 = "Error Transferring Date and Time Information.";
        private const string ERR_MSG_3005 = "Error Transferring Almanac Data.";
        private const string ERR_MSG_3006 = "Error Transferring Proximity Waypoint Data.";
        private const string ERR_MSG_3007 = "Error Transferring Track Log Data.";
        private const string ERR_MSG_3008 = "Error Transferring Product Data.";
        private const string ERR_MSG_3010 = "USB Not Supported on this Device.";
        private const string ERR_MSG_3011 = "Cannot initiate a transfer whilst a transfer is already in progress.";
        private const string ERR_MSG_3012 = "Device not Responding.";
        private const string ERR_PORT_RANGE = "The value for port must be between 1 and 256 must be specified.";
        private const string ERR_BAUD_RANGE = "The value for speed must be one of the following: 1200, 4800, 9600, 19200, 57600 or 115200.";
        #endregion

        #region Message Constants
        private const string MSG_PROPERTY_NOT_SUPPORTED = "The Property is not supported in by this device.";
		private const string MSG_METHOD_NOT_SUPPORTED = "The Method is not supported in by this device.";
		private const string MSG_METHOD_NOT_SUPPORTED_IN_PE = "The Method is not supported by this version of the product.";
		#endregion

		#region Event

		/// <summary>
		/// Magellan specific event handler for progress event.
		/// </summary>
		public override event EventHandler<ProgressEventArgs> Progress;

		#endregion

		#region Attribute Variables
		/// <summary>
		/// Serial Communications port object.
		/// </summary>
		private Dorsara.Gps.Nmea.SerialLink comPort;
		/// <summary>
		/// These are the defaults until OpenPort sets them: 4800 bps on port 1.
		/// </summary>
		private int m_speed = 4800;
		private int m_port = 1;

		/// <summary>
		/// String buffer to hold sentenses read from the port
		/// </summary>
        private Dorsara.Buffers.StringFifo m_buffer = new Dorsara.Buffers.StringFifo();

        /// <summary>
        /// Device activity indicator.
        /// </summary>
		private bool m_transferActive = false;
        private string m_captureFile = "";
        private string m_captureFileFilter = "MGN";

		/// <summary>
		/// device/product information cache.
		/// </summary>
		private ProductInfo m_prodInfo = null;

        /// <summary>
        /// This is a starting estimate for the waypoint progress bar until a download has counted
        /// the real number.
        /// </summary>
        private int m_waypointTotal = 75;
        /// <summary>
        /// This is the estimate used to size trackpoint progress.
        /// </summary>
        private int m_trackpointTotal = 300;

        #endregion

        #region Property Methods

        /// <summary>
        /// Path of the device capure log file
        /// </summary>
        /// <value></value>
        public string CaptureFile
        {
            get => m_captureFile; set => m_captureFile = value;
        }

        /// <summary>
        /// Nmea senences to be captured. Using a colon sepmeme it the same as each 
        /// line in the Nmea, less the '$' and '*' enclosures and check-sum value.
        /// eg: "MGNWPL" would record only waypoint sentences.
        /// </summary>
        /// <value></value>
        private string CaptureFileFilter
        {
            get => m_captureFileFilter; set => m_captureFileFilter = value;
        }

        #endregion


        #region Private methods

        /// <summary>
        /// Appends NMEA sentences to a file. 
        /// </summary>
        /// <param name="p_objSentence">NMEA sentence.</param>
        /// <param name="p_strFilter">A pipe delimited list of sentences to record.</param>
        private void WriteToCaptureFile(Nmea.Sentence p_objSentence, string p_strFilter)
        {
            System.IO.StreamWriter objFile = null;
            string strMessage = "";

            try
            {
                // An empty capture path disables capturing.
                if (m_captureFile.Length > 0)
                {
                    // The file is opened in append mode and closed again for each sentence. Any
                    // failure surfaces as CaptureFileException.
                    objFile = new System.IO.StreamWriter(m_captureFile, true);
                    if (p_strFilter.Length > 0)
                    {
                        // The filter matches when the sentence TypeId appears anywhere in it, as a
                        // substring.
                        if (p_strFilter.IndexOf(p_objSentence.TypeId) >= 0)
                        {
                            strMessage = p_objSentence.ToString();
                            objFile.Write(strMessage);
                        }
                    }
                    else
                    {
                        strMessage = p_objSentence.ToString();
                        objFile.Write(strMessage);
                    }
                }
            }
            catch (Exception ex)
            {
                throw new CaptureFileException(ex.Message, ex);
            }
            finally
            {
                // Closed whether or not the write worked.
                if (objFile != null)
                {
                    objFile.Close();
                }
            }

        }

        #region Async Protocol Commands

        private void CommandAlmanac()
        {

            Nmea.Sentence objSentence;
            objSentence = new Nmea.Sentence("$PMGNCMD,ALMANAC*");
            TransmitData(objSentence);

        } // CommnandAlmanac

        private void CommandEnd()
        {

            Nmea.Sentence objSentence;
            objSentence = new Nmea.Sentence("$PMGNCMD,END*");
            TransmitData(objSentence);

        } // CommnandEnd

        private void CommandFix()
        {

            Nmea.Sentence objSentence;
            objSentence = new Nmea.Sentence("$PMGNCMD,FIX*");
            TransmitData(objSentence);

        }

        private void CommandHandOff()
        {

            Nmea.Sentence objSentence;
            objSentence = new Nmea.Sentence("$PMGNCMD,HANDOFF*");
            TransmitData(objSentence);

        } // CommnandHandOff

        private void CommandOn()
        {

            Nmea.Sentence objSentence;
            objSentence = new Nmea.Sentence("$PMGNCMD,HANDON*");
            TransmitData(objSentence);

        } // CommandOn

        private void CommandRoute()
        {

            Nmea.Sentence objSentence;
            objSentence = new Nmea.Sentence("$PMGNCMD,ROUTE*");
            TransmitData(objSentence);

        } // CommnandRoute

        private void CommandTrack()
        {

            Nmea.Sentence objSentence;
            objSentence = new Nmea.Sentence("$PMGNCMD,TRACK,2*");
            TransmitData(objSentence);

        } // CommnandTrack

        private void CommandUnable()
        {

            Nmea.Sentence objSentence;
            objSentence = new Nmea.Sentence("$PMGNCMD,UNABLE*");
            TransmitData(objSentence);

        } // CommnandUnable

        private void CommandVersion()
        {

            Nmea.Sentence objSentence;
            objSentence = new Nmea.Sentence("$PMGNCMD,VERSION,2*");
            TransmitData(objSentence);

        } // CommnandVersion

        private void CommandWaypoint()
        {

            Nmea.Sentence objSentence;
            objSentence = new Nmea.Sentence("$PMGNCMD,WAYPOINT*");
            TransmitData(objSentence);

        } // CommnandWaypoint

        private void CommandTOn()
        {

            Nmea.Sentence objSentence;
            objSentence = new Nmea.Sentence("$PMGNCMD,TON*");
            TransmitData(objSentence);

        } // CommnandTOn

        private void CommandTOff()
        {

            Nmea.Sentence objSentence;
            objSentence = new Nmea.Sentence("$PMGNCMD,TOFF*");
            TransmitData(objSentence);

        } // CommnandTOff

        private void CommandNmeaOn()
        {
            Nmea.Sentence objSentence;
            objSentence = new Nmea.Sentence("$PMGNCMD,NMEAON*");
            TransmitData(objSentence);
        }

        private void CommandNmeaOff()
        {
            Nmea.Sentence objSentence;
            objSentence = new Nmea.Sentence("$PMGNCMD,NMEAOFF*");
            TransmitData(objSentence);
        }

        private void CommandBaud(BaudRate Speed)
        {

            Nmea.Sentence objSentence;

            System.Text.StringBuilder cmdFormater = new System.Text.StringBuilder();
            cmdFormater.Append("$PMGNCMD,");
            // The speed is sent as its decimal bps value.
            cmdFormater.Append(((int)Speed).ToString(CultureInfo.InvariantCulture));
            cmdFormater.Append("*");
            objSentence = new Nmea.Sentence(cmdFormater.ToString());

            TransmitData(objSentence);

        } // CommnandBaud

        private void CommandDeleteWaypoints()
        {

            Nmea.Sentence objSentence;
            objSentence = new Nmea.Sentence("$PMGNCMD,DELETE,WAYPOINTS*");
            TransmitData(objSentence);

        } // CommnandDeleteWaypoints

        private void CommandDeleteRoutes()
        {

            Nmea.Sentence objSentence;
            objSentence = new Nmea.Sentence("$PMGNCMD,DELETE,ROUTES*");
            TransmitData(objSentence);

        } // CommnandDeleteRoutes

        private void CommandDeleteTracks()
        {

            Nmea.Sentence objSentence;
            objSentence = new Nmea.Sentence("$PMGNCMD,DELETE,TRACKS*");
            TransmitData(objSentence);

        } // CommnandDeleteTracks

        private void CommandDeleteFixes()
        {

            Nmea.Sentence objSentence;
            objSentence = new Nmea.Sentence("$PMGNCMD,DELETE,FIX*");
            TransmitData(objSentence);

        } // CommnandDeleteFixes

        private void CommandDeleteAll()
        {

            Nmea.Sentence objSentence;
            objSentence = new Nmea.Sentence("$PMGNCMD,DELETE,ALL*");
            TransmitData(objSentence);

        } // CommnandDeleteAll

		#endregion

        #endregion

		#region Device Properties

		#region CommunicationsPort

		/// <summary>
		/// Gets or sets the serial communications port. 
		/// </summary>
		[Obsolete("Property depreciated. Use the OpenPort() and ClosePort() methods to set a communication port.")]
		public override Port CommunicationsPort
		{
			
			get 
			{
				return (Port)m_port;
			}

			set 
			{
				m_port = (int)value;	
			}

		} // CommunicationPort

		#endregion

		#region BaudRate

		/// <summary>
		/// Gets or sets the data transfer speed. 
		/// </summary>
		[Obsolete("Property depreciated. Use the OpenPort() and ClosePort() methods to set a communication port.")]
		public override BaudRate BaudRate
		{
			
			get 
			{
				return (BaudRate)m_speed;
			}

			set 
			{
				m_speed = (int)value;
			}

		} // BaudRate

		#endregion 
		#endregion

		#region DeviceMethods

		/// <summary>
		/// Opens the comunications port using the default speed (4800).
		/// </summary>
		/// <param name="port">COM1:, COM2 ... COM8</param>
		public override void OpenPort(int port)
		{

			// A single-argument call uses 4800 bps.
			OpenPort(port, (int)BaudRate.BAUD_4800);
			
		} // OpenPort

		/// <summary>
		/// Opens the comunications port.
		/// </summary>
		/// <param name="port">COM1:, COM2 ... COM256</param>
		/// <param name="speed">1200, 4800, 9600, 19200, 57600 or 115200 bps</param>
		public override void OpenPort(int port, int speed)
		{
			//Verify input parameters
			if (port < 1 ||	port > 256)
			{
				throw new System.ArgumentOutOfRangeException(ERR_PORT_RANGE);
			}

            switch (speed) 
            {
				case (int)BaudRate.BAUD_1200:
                case (int)BaudRate.BAUD_4800:
                case (int)BaudRate.BAUD_9600:
                case (int)BaudRate.BAUD_19200:
                case (int)BaudRate.BAUD_57600:
                case (int)BaudRate.BAUD_115200:
                    m_speed = speed;
                    break;

                default:
                    throw new System.ArgumentOutOfRangeException(ERR_BAUD_RANGE);

            }

			// The port is kept only once the speed is accepted.
			m_port = port;

		} // OpenPort

		/// <summary>
		/// Opens the comunications port using the default port (COM1:) and the default speed (4800).
		/// </summary>
		public override void OpenPort()
		{

			OpenPort((int)Port.COM1, (int)BaudRate.BAUD_4800);

		} // OpenDefaultPort

		/// <summary>
		/// Closes the comunications port.
		/// </summary>
		public override void ClosePort()
		{
		}

		#endregion

		#region Constructor/Destructor
		/// <summary>
		/// Default constructor.
		/// </summary>
		public MagellanDevice()
		{

			try
			{
				// initialize the serial port
				comPort = new Dorsara.Gps.Nmea.SerialLink();
				// Every received sentence passes through ComPort_OnRxSentence before it can reach
				// the read buffer.
				comPort.OnRxSentence += ComPort_OnRxSentence;

				// write header info to log
				TraceLog.WriteHeader();

                // ProductInfo starts empty, so symbol lookups use its default SymbolSet until
                // GetProductInfo runs.
                m_prodInfo = new ProductInfo();
			}
			catch (System.Exception ex)
			{
				TraceLog.WriteError(ex);
				throw ex;
			}

		} // constructor

		#endregion

		#region Transfer Methods

		/// <summary>
		/// Retrieves waypoint collection from the connected unit.
		/// </summary>
		/// <returns>Waypoint collection object.</returns>
		public override WaypointCollection GetWaypoints()
		{
			return GetWaypoints(1, 0);
		}
		
		/// <summary>
		/// Retrieves waypoint collection from the connected unit.
		/// </summary>
		/// <param name="PercentageDivisor">A value represeting the percentage denominator.</param>
		/// <param name="PercentageOffset">A value represetning the precentage numerator.</param>
		/// <returns>Waypoint collection object.</returns>
		/// <remarks>This internal function is used to transfer routes. Routes are custom and only contain waypoint names and icon details.</remarks>
		private WaypointCollection GetWaypoints(int PercentageDivisor, int PercentageOffset)
		{		

			// Declare vars
			WaypointCollection objColl = new WaypointCollection();
			Waypoint objWaypoint = null;
			bool blnEnd = false;
			int intCounter = 0;
			
			// Every transfer refuses to start while m_transferActive is set, from PortOpen to
			// PortClose.
			if (m_transferActive) 
			{
				throw new DataTransferException(ERR_MSG_3011);
			}

			//Try/catch guard.
			try
			{
				// Sanity check.
				if (PercentageDivisor == 0)
				{
					// The final progress step does integer division by the divisor, so zero is
					// replaced with 1 before any use.
					PercentageDivisor = 1;
				}
				
				//Open the port and clear the buffer.
				PortOpen();
				// Stale sentences are cleared so the loop reads only replies to this request.
				m_buffer.Clear();

				// Initiate data flow.
				CommandWaypoint();
		
				// While end of sequence sentence has not been found, continue to seek.
				while (!blnEnd)
				{
					//Create new instance of sentence.
					var objRxSentence = ReceiveData();
					
					// Determine the sentence type.
                    switch (objRxSentence.TypeId)
                    {
                        // Waypoint Sentence
                        case "PMGNWPL":
                            intCounter++;
                            var objWplSentence = new Nmea.SentencePmgnWpl(objRxSentence.ToString());
                            objWaypoint = new Waypoint();
                            objWaypoint.Latitude = objWplSentence.Latitude;
                            objWaypoint.Longitude = objWplSentence.Longitude;
                            objWaypoint.Identifier = objWplSentence.Name;
                            objWaypoint.Icon = objWplSentence.Icon;
                            objWaypoint.Comment = objWplSentence.Comment;

                            switch (objWplSentence.AltitudeUnits.ToUpper(CultureInfo.InvariantCulture))
                            {
                                case "M":
                                    objWaypoint.Altitude = Convert.ToSingle(objWplSentence.Altitude, CultureInfo.InvariantCulture);
                                    break;

                                case "F":
                                    objWaypoint.Altitude = FeetToMeters(Convert.ToSingle(objWplSentence.Altitude, CultureInfo.InvariantCulture));
                                    break;
                            }
                            break;

                        // Command Sentence
                        case "PMGNCMD":
                            var objCmdSentence = new Nmea.SentencePmgnCmd(objRxSentence.ToString());
                            switch (objCmdSentence.Command.ToUpper(CultureInfo.InvariantCulture))
                            {
                                case "END":     // End Sentence Found
                                    objWaypoint = null;
                                    blnEnd = true;
                                    break;
                            }
                            break;

                            // Any Other Sentence
                            // Ignore
                    }

					// Add a newly created waypoint to the WaypointCollection object.
					if (objWaypoint != null)
					{
						objColl.Add(objWaypoint);
						objWaypoint = null;
					}
			
					// Fire Progress Event.
					if (Progress != null)
					{
						// Progress scales by the divisor and adds the offset, then Limit keeps it
						// within 0 to 100. With the default m_waypointTotal of 75, a count of 30,
						// divisor 2 and offset 50: 100/75*30 = 40, /2 = 20, +50 = 70.
						Progress(this, new ProgressEventArgs(Limit((int)(100d / m_waypointTotal * intCounter / PercentageDivisor) + PercentageOffset, 0, 100)));
					}
					
					//Ensures the windows handles are free so the UI doesn't hang.
					System.Windows.Forms.Application.DoEvents();

				} // while loop.
				
				// Update observed waypoint given.
				m_waypointTotal = intCounter;

				//Fire Progress Event if outwith the NOT 100 % Divisor.  
				if (Progress != null)
				{
					// At the end this reports the top of this call's share of the bar. Divisor 1,
					// offset 0 gives 100; divisor 2, offset 50 gives 50 + 50 = 100.
					Progress(this, new ProgressEventArgs(Limit(100 / PercentageDivisor + PercentageOffset, 0, 100)));
				}
			}
			catch (Exception ex)
			{
				// Log for debugging.
				Dorsara.Diagnostics.TraceLog.WriteError(ex);

				// Throw the message and inner exception.
				throw new DataTransferException(ex.Message, ex);
			}
			finally
			{				
				
				// Always close the port.
				PortClose();
				
				//Fire Progress Event.
				if (Progress != null && PercentageDivisor == 1)
				{
					// The bar is reset only when called stand-alone (divisor 1). When GetRoutes
					// calls with divisor 2, its own progress is left alone.
					Progress(this, new ProgressEventArgs(0));
				}
			}

			return objColl;

		} // GetWaypoints
		
		/// <summary>
		/// Retrieves almanac collection from the connected unit.
		/// </summary>
		/// <returns>Almanac collection object.</returns>
		public override AlmanacCollection GetAlmanacs()
		{		

			// Declare vars
			AlmanacCollection objColl = new AlmanacCollection();
			Almanac objAlmanac = null;
			bool blnEnd = false;
			int intTotalMessages = 0;
			int intCounter = 0;
			double dblBaseCount = 0;
			
			if (m_transferActive) 
			{
				throw new DataTransferException(ERR_MSG_3011);
			}

			//Try/catch guard.
			try
			{
				// Open the port and clear the buffer.
				PortOpen();
				m_buffer.Clear();

				// Initiate data flow.
				CommandAlmanac();
		
				// While end of sequence sentence has not been found, continue to seek.
				while (!blnEnd)
				{
					// The counter counts every sentence read, not only almanac sentences.
					intCounter++;
					
					//Create new instance of sentence.
					Nmea.Sentence objRxSentence = ReceiveData();

					// Determine the sentence type.
					switch (objRxSentence.TypeId)
					{
						case "PMGNALM":		// Almanac Sentence
							Nmea.SentencePmgnAlm objAlmSentence = new Nmea.SentencePmgnAlm(objRxSentence.ToString());
							intTotalMessages = objAlmSentence.TotalMessages;
							objAlmanac = new Almanac();
							objAlmanac.SatelliteId = (short)objAlmSentence.SatelliteId;
							objAlmanac.WeekNumber = (short)objAlmSentence.WeekNumber;
							objAlmanac.Eccentricity = objAlmSentence.Eccentricity;
							objAlmanac.Health = (short)objAlmSentence.Health;
							objAlmanac.ReferenceTime = objAlmSentence.ReferenceTime;
							objAlmanac.Inclination = objAlmSentence.InclinationAngle;
							objAlmanac.RightAscensionRate = objAlmSentence.RightAscensionRate;
							objAlmanac.SqrRootSemiMajorAxis = objAlmSentence.RootOfSemiMajorAxis;
							objAlmanac.Perigee = objAlmSentence.Perigee;
							objAlmanac.MeanAnomaly = objAlmSentence.MeanAnomaly;
							objAlmanac.ClockCorrectionAF0 = objAlmSentence.ClockCorrectionF0;
							objAlmanac.ClockCorrectionAF1 = objAlmSentence.ClockCorrectionF1;

							// The almanac stream can end on its last numbered message (number
							// equals total) as well as on an END command.
							if (objAlmSentence.MessageNumber == objAlmSentence.TotalMessages)
							{
								blnEnd = true;
							}
							break;

						case "PMGNCMD":		// Command Sentence
							Nmea.SentencePmgnCmd objCmdSentence = new Nmea.SentencePmgnCmd(objRxSentence.ToString());
							switch (objCmdSentence.Command.ToUpper(CultureInfo.InvariantCulture))
							{
								case "END":     // End Sentence Found
									objAlmanac = null;
									blnEnd = true;
									break;
							}
							break;
					}

					// Add a newly created almanac to the AlmanacCollection object.
					if (objAlmanac != null) 
					{
						objColl.Add(objAlmanac);
						objAlmanac = null;
					}
			
					// Fire Progress Event.
					if (Progress != null)
					{
						// Progress is a share of the total message count reported by the almanac
						// sentences. With 31 messages, iteration 10 gives 100/31*10 = 32.
						dblBaseCount = 100d / intTotalMessages * intCounter;
						Progress(this, new ProgressEventArgs(Limit((int)dblBaseCount, 0, 100)));
					}
					
					//Ensures the windows handles are free so the UI doesn't hang.
					System.Windows.Forms.Application.DoEvents();

				} // while loop.
			}
			catch (Exception ex)
			{
				// Log for debugging.
				Dorsara.Diagnostics.TraceLog.WriteError(ex);

				// Throw the message and inner exception.
				throw new DataTransferException(ex.Message, ex);
			}
			finally
			{				
				// Always close the port.
				PortClose();
				
				//Fire Progress Event.
				if (Progress != null)
				{
					Progress(this, new ProgressEventArgs(0));
				}
			}

			return objColl;

		} // GetAlmanacs
		
		/// <summary>
		/// Retrieves trackpoint collection from the connected unit.
		/// </summary>
		/// <returns>Trackpoint collection object.</returns>
		public override TracklogCollection GetTracklogs()
		{		

			// Declare Vars
			TracklogCollection objTckColl = new TracklogCollection();
			Tracklog objTracklog = new Tracklog();
			TrackpointCollection objTrkColl = null;
			Trackpoint objTrackpoint = null;
			int intCounter = 0;
			bool blnEnd = false;
			double dblTotal = 0;
			string strCurrentTrack = null;

			if (m_transferActive) 
			{

				throw new DataTransferException(ERR_MSG_3011);
			}

			// Try/catch guard.
			try
			{
				// Open the port and clear the buffer.
				PortOpen();
				m_buffer.Clear();

				// Initiate data flow.
				CommandTrack();

				// While end of sequence sentence has not been found, continue to seek.
				while (!blnEnd) 
				{

					//Create new instance of sentence.
					Nmea.Sentence objRxSentence = ReceiveData();

					// Determine the sentence type.
					switch (objRxSentence.TypeId)
					{
						case "PMGNTRK":		// Track Sentence
							intCounter++;
							Nmea.SentencePmgnTrk objTRKSentence = new Nmea.SentencePmgnTrk(objRxSentence.ToString());

							// A change of track name closes the current Tracklog and starts a new
							// one. Consecutive trackpoints with the same name go into the same
							// log.
							if ((strCurrentTrack == null) || (strCurrentTrack != objTRKSentence.Name))
							{
								strCurrentTrack = objTRKSentence.Name;
								if (objTrkColl != null)
								{
									objTracklog.Trackpoints = objTrkColl;
									objTckColl.Add(objTracklog);
								}
								objTracklog = new Tracklog();
								objTrkColl = new TrackpointCollection();
								objTracklog.Identifier = strCurrentTrack;
							}

							objTrackpoint = new Trackpoint();
							objTrackpoint.Latitude = objTRKSentence.Latitude;
							objTrackpoint.Longitude = objTRKSentence.Longitude;
							// The fix time joins the date part of UtcDate with the time-of-day
							// part of UtcTime.
							objTrackpoint.FixDateTime = objTRKSentence.UtcDate.Date + objTRKSentence.UtcTime.TimeOfDay;
                            switch (objTRKSentence.AltitudeUnits.ToUpper(CultureInfo.InvariantCulture))
							{
								case "M":
                                    objTrackpoint.Altitude = Convert.ToSingle(objTRKSentence.Altitude, CultureInfo.InvariantCulture);
									break;
								case "F":
                                    objTrackpoint.Altitude = FeetToMeters(Convert.ToSingle(objTRKSentence.Altitude, CultureInfo.InvariantCulture));
									break;
							}
							break;
						case "PMGNCMD":		// Command Sentence
							Nmea.SentencePmgnCmd objCmdSentence = new Nmea.SentencePmgnCmd(objRxSentence.ToString());
							switch (objCmdSentence.Command.ToUpper(CultureInfo.InvariantCulture))
							{
								case "END":     // End Sentence Found
									objTrackpoint = null;
									blnEnd = true;
									break;
							}
							break;
					}

					// Add a newly created trackpoint to the TrackpointCollection object.
					if (objTrackpoint != null)
					{
						objTrkColl.Add(objTrackpoint);
						objTrackpoint = null;
					}
			
					// Fire Progress Event.
					if (Progress != null)
					{
						// Progress is measured against the estimate m_trackpointTotal, 300 by
						// default. For example, 150 points gives 50.
						dblTotal = 100d / m_trackpointTotal * intCounter;
						Progress(this, new ProgressEventArgs(Limit((int)dblTotal, 0, 100)));
					}
					
					//Ensures the windows handles are free so the UI doesn't hang.
					System.Windows.Forms.Application.DoEvents();

				} // While !Ended.
				
				// The last track is never closed by a name change, so it is added here. It is
				// added even when no trackpoint arrived.
				if (objTrkColl != null) 
				{
					objTracklog.Trackpoints = objTrkColl;
				}
				objTckColl.Add(objTracklog);
			}
			catch (Exception ex)
			{

				// Log for debugging.
				Dorsara.Diagnostics.TraceLog.WriteError(ex);

				// Throw the message and inner exception.
				throw new DataTransferException(ex.Message, ex);

			}
			finally
			{
				// Always close the port.
				PortClose();

				// Fire final of progress Event.
				if (Progress != null)
				{
					Progress(this, new ProgressEventArgs(0));
				}
			}

			return objTckColl;

		} // GetTracklogs
		
		/// <summary>
		/// Retrieves route collection from the connected unit.
		/// </summary>
		/// <returns>Route collection object</returns>
		public override RouteCollection GetRoutes()
		{	

			// Declare vars
			RouteCollection objColl = new RouteCollection();
			Route objRoute = null;
			bool blnEnd = false;
			int intCounter = 0;
			int intTotalMessages = 0;
			int intMessageNumber = 0;
			int intRouteNumber = 0;
			string strRouteIdentifier = "";
			int intRoutePoints = 0;
			double dblTotal = 0;
			double dblPercentBase = 50; //Divides the progress bar in two.
			Dorsara.Gps.Nmea.SentencePmgnRte[] objRoutePoints = new Dorsara.Gps.Nmea.SentencePmgnRte[0];
			
			if (m_transferActive) 
			{
				throw new DataTransferException(ERR_MSG_3011);
			}
			
			//Try/catch guard.
			try
			{
				// Open the port and clear the buffer.
				PortOpen();
				m_buffer.Clear();

				// Initiate data flow.
				CommandRoute();
		
				// While end of sequence sentence has not been found, continue to seek.
				while (!blnEnd) 
				{
					// Create a new sentence.
					Nmea.Sentence objRxSentence = ReceiveData();

					// Determine the sentence type.
					switch (objRxSentence.TypeId)
					{
						case "PMGNRTE":		// Route Sentence
							Nmea.SentencePmgnRte objRTESentence = new Nmea.SentencePmgnRte(objRxSentence.ToString());
							// The array grows by one slot for each route sentence received.
							objRoutePoints = ReDimPreservePMGNRTE(objRoutePoints, objRoutePoints.Length + 1);
							objRoutePoints[objRoutePoints.Length - 1] = objRTESentence;
							intTotalMessages = objRTESentence.NumberOfMessages;
							intMessageNumber = objRTESentence.MessageNumber;
							break;

						case "PMGNCMD":		// Command Sentence
							Nmea.SentencePmgnCmd objCmdSentence = new Nmea.SentencePmgnCmd(objRxSentence.ToString());
							switch (objCmdSentence.Command.ToUpper(CultureInfo.InvariantCulture))
							{
								case "END":     // End Sentence Found
									objRoute = null;
									blnEnd = true;
									break;
							}
							break;
					}

					// Fire Progress Event.
					if (Progress != null)
					{
						// Reading the route sentences fills only the first half of the bar. With 4
						// messages, message 2 gives 100/4*2/2 = 25, and the last message gives 50.
						dblTotal = 100d / intTotalMessages * intMessageNumber / 2;
						Progress(this, new ProgressEventArgs(Limit((int)dblTotal, 0, 100)));
					}
					
					//Ensures the windows handles are free so the UI doesn't hang.
					System.Windows.Forms.Application.DoEvents();

					// Increment the counter.
					intCounter++;

				} // while not found the end of sequence.
				
				// If we have route sentences for processing.
				if (objRoutePoints.Length != 0)
				{

					//Fix the name and icons names in the "objRoutePoints" object.
					strRouteIdentifier = Dorsara.Gps.Nmea.SentencePmgnRte.FixRouteNameAndIcons(ref objRoutePoints);
			
					//Get the waypoints (with using a 50% deminisher and offset. The route transfer
					//is over, so its port is closed and GetWaypoints starts a transfer of its own.
					PortClose();
					WaypointCollection objWptColl = GetWaypoints(2, (int)dblPercentBase);
			
					//Create new Route objects using Waypoint objects in the collection.
					foreach (Dorsara.Gps.Nmea.SentencePmgnRte objPoint in objRoutePoints)
					{

						// Calculate the percentage that is to be read.
						intRoutePoints ++;

						// Determine the message type.
						switch (objPoint.MessageType.ToUpper(CultureInfo.InvariantCulture))
						{

							// Header information (route number, name, etc).
							case "C":

								// New route number. 
								// "while" hits it more than once. We ONLY want each route to be added to objColl ONCE.
								if (intRouteNumber != objPoint.RouteNumber)
								{

									// Store the route number.
									intRouteNumber = objPoint.RouteNumber;

									// Add the route object with its waypoints.
									if (objRoute != null)
									{
										objColl.Add(objRoute);
									}

									// Create new route object.
									objRoute = new Route();
									objRoute.Number = (short)objPoint.RouteNumber;
									objRoute.Identifier = strRouteIdentifier;

								}
								
								// Variables.
								foreach (Dorsara.Gps.Nmea.PmgnRteRoutePoint objRoutePoint in objPoint.RoutePoints)
								{
									// Empty name slots, such as the unused half of an odd-length
									// final pair, add no waypoint.
									if (objRoutePoint.Name.Length > 0) 
									{
										// A name with no matching downloaded waypoint still yields
										// a Waypoint that carries only that identifier.
										Waypoint objTheWaypoint = FindWaypoint(objWptColl, objRoutePoint.Name);
										// The route keeps the order of names in the sentences.
										objRoute.Waypoints.Add(objTheWaypoint);
									}
								}
								break;

							// Data information (PmgnRteRoutePoint sentences)
							case "M":
								// Do Nothing.
								break;
						}
			
						// Fire Progress Event.
						if (Progress != null)
						{
							// In this phase progress always reports 100 for each route point.
							dblTotal = 100d;
							Progress(this, new ProgressEventArgs(Limit((int)dblTotal, 0, 100)));
						}
					
						//Ensures the windows handles are free so the UI doesn't hang.
						System.Windows.Forms.Application.DoEvents();
				
					} // foreach route sentence.

				} // if no route names found.

				// Add the final route object unless Nothing.
				if (objRoute != null)
				{
					// The last route is never closed by a route number change, so it is added
					// here.
					objColl.Add(objRoute);
				}

				//Fire Progress Event.
				if (Progress != null)
				{
					// 100 is reported on success, and the finally block then resets the bar to 0.
					Progress(this, new ProgressEventArgs(100));
				}
			}
			catch (Exception ex)
			{
				// Log for debugging.
				Dorsara.Diagnostics.TraceLog.WriteError(ex);

				// Throw the message and inner exception.
				throw new DataTransferException(ex.Message, ex);
			}
			finally
			{				
				// Always close the port.
				PortClose();

				//Fire Progress Event.
				if (Progress != null)
				{
					Progress(this, new ProgressEventArgs(0));
				}

			}
			
			return objColl;

		} // GetRoutes

		/// <summary>
		/// Retrieves device information.
		/// </summary>
		/// <returns>DeviceInfo class object.</returns>
		public override ProductInfo GetProductInfo()
		{

			// Declare vars.
			bool blnEnd = false;

			if (m_transferActive) 
			{
				throw new DataTransferException(ERR_MSG_3011);
			}

			//Try/catch guard.
			try
			{

				// Open the port and clear the buffer.
				PortOpen();
				m_buffer.Clear();

				// Initiate data flow.
				CommandVersion();
				
				// Loop until done.
				while (!blnEnd)
				{
					//Create new instance of sentence.
					Sentence objRxSentence = ReceiveData();

					// Determine the sentence type.
					switch (objRxSentence.TypeId)
					{
						case "PMGNVER":	// Version Sentence
							Nmea.SentencePmgnVer objVerSentence = new Nmea.SentencePmgnVer(objRxSentence.ToString());

							// Set the instance variables from the NMEA sentence.
							m_prodInfo.ProductId = objVerSentence.ProductId;
							// These fields are overwritten on each call, and the other fields keep
							// earlier values.
							m_prodInfo.SoftwareVersion = objVerSentence.SoftwareVersion;
							// The product name is fixed to a generic value rather than taken from
							// the sentence.
							m_prodInfo.ProductName = "Magellan";		//Use generic so products not hardcoded
							m_prodInfo.ProductDescription = objVerSentence.ProductDescription;

							// The product id selects the symbol set used by GetSymbolId and
							// GetSymbolValue. Ids 19, 23, 24 and 25 fall through to set 0 along
							// with 37. Unlisted ids leave SymbolSet as it was.
							switch (m_prodInfo.ProductId)
							{
								case 19:
								case 23:
								case 24:
								case 25:

								case 37:
									m_prodInfo.SymbolSet = 0;
									break;
								case 18:
									m_prodInfo.SymbolSet = 1;
									break;
								case 5:
									m_prodInfo.SymbolSet = 2;
									break;
								case 7:
									m_prodInfo.SymbolSet = 3;
									break;
								case 30:
								case 33:
								case 35:
								case 36:
									m_prodInfo.SymbolSet = 4;
									break;
							}

							// Ends the loop.
							blnEnd = true;

							break;
					}

					//Ensures the windows handles are free so the UI doesn't hang.
					System.Windows.Forms.Application.DoEvents();

				} // While not end sequence.

			}
			catch (Exception ex)
			{
				// Log for debugging.
				Dorsara.Diagnostics.TraceLog.WriteError(ex);

				// Throw the message and inner exception.
				throw new DataTransferException(ex.Message, ex);
			}
			finally
			{				
				// Always close the port.
				PortClose();
			}

			// The same cached ProductInfo instance is returned and updated on every call.
			return m_prodInfo;

		} // GetProductInfo

		#region DeviceManagement

		/// <summary>
		/// Deletes all the waypoints resident in the unit.
		/// </summary>
		public void DeleteWaypoints()
		{
			if (m_transferActive) 
			{
				throw new DataTransferException(ERR_MSG_3011);
			}

			//Try/catch guard.
			try 
			{
				//Open the port 
				PortOpen();

				// Initiate data flow.
				CommandDeleteWaypoints();
			}
			catch (Exception ex)
			{
				// Log for debugging.
				Dorsara.Diagnostics.TraceLog.WriteError(ex);

				// Throw the message and inner exception.
				throw new DataTransferException(ex.Message, ex);
			}
			finally
			{				
				// Always close the port.
				PortClose();
			}

		}

		/// <summary>
		/// Deletes all the routes resident in the unit.
		/// </summary>
		public void DeleteRoutes()
		{

			if (m_transferActive) 
			{
				throw new DataTransferException(ERR_MSG_3011);
			}

			//Try/catch guard.
			try 
			{
				//Open the port 
				PortOpen();

				// Initiate data flow.
				CommandDeleteRoutes();
			}
			catch (Exception ex)
			{
				// Log for debugging.
				Dorsara.Diagnostics.TraceLog.WriteError(ex);

				// Throw the message and inner exception.
				throw new DataTransferException(ex.Message, ex);
			}
			finally
			{				
				// Always close the port.
				PortClose();
			}

		}

		/// <summary>
		/// Deletes all the tracks resident in the unit.
		/// </summary>
		public void DeleteTracks()
		{

			if (m_transferActive) 
			{
				throw new DataTransferException(ERR_MSG_3011);
			}

			//Try/catch guard.
			try 
			{
				//Open the port 
				PortOpen();

				// Initiate data flow.
				CommandDeleteTracks();
			}
			catch (Exception ex)
			{
				// Log for debugging.
				Dorsara.Diagnostics.TraceLog.WriteError(ex);

				// Throw the message and inner exception.
				throw new DataTransferException(ex.Message, ex);
			}
			finally
			{				
				// Always close the port.
				PortClose();
			}

		}

		/// <summary>
		/// Deletes all the fixes resident in the unit.
		/// </summary>
		public void DeleteFixes()
		{

			if (m_transferActive) 
			{
				throw new DataTransferException(ERR_MSG_3011);
			}

			//Try/catch guard.
			try 
			{
				//Open the port 
				PortOpen();

				// Initiate data flow.
				CommandDeleteFixes();
			}
			catch (Exception ex)
			{
				// Log for debugging.
				Dorsara.Diagnostics.TraceLog.WriteError(ex);

				// Throw the message and inner exception.
				throw new DataTransferException(ex.Message, ex);
			}
			finally
			{				
				// Always close the port.
				PortClose();
			}

		}

		/// <summary>
		/// Deletes all items (waypoints, routes, and tracks) resident in the unit.
		/// </summary>
		public void DeleteAll()
		{

			if (m_transferActive) 
			{
				throw new DataTransferException(ERR_MSG_3011);
			}

			//Try/catch guard.
			try 
			{
				//Open the port 
				PortOpen();

				// Initiate data flow.
				CommandDeleteAll();
			}
			catch (Exception ex)
			{
				// Log for debugging.
				Dorsara.Diagnostics.TraceLog.WriteError(ex);

				// Throw the message and inner exception.
				throw new DataTransferException(ex.Message, ex);
			}
			finally
			{				
				// Always close the port.
				PortClose();
			}

		} // DeleteAll

		#endregion

		#region Sending Data

		/// <summary>
		/// Transfers waypoint collection to the connected unit.
		/// </summary>
		/// <param name="waypoints">Waypoint collection object.</param>
		/// <returns>True if no error otherwise false.</returns>
		public override bool SetWaypoints(WaypointCollection waypoints)
		{
		
			// Declare vars.
			bool blnCompleted = false;
			int intCounter = 0;
			int intTotalWaypoints = 0;

			//Try/catch guard.
			try 
			{
				// Open the port 
				PortOpen();

				// Count the waypoints
				intTotalWaypoints = waypoints.Count;

				// For each waypoint in the collection.
				foreach (Waypoint objWpt in waypoints)
				{
					intCounter ++ ;
					
					// WARNING: Always order the variables as in the sentence.
					Nmea.SentencePmgnWpl objWplSentence = new Nmea.SentencePmgnWpl();
					objWplSentence.Latitude = objWpt.Latitude;
					objWplSentence.Longitude = objWpt.Longitude;
					objWplSentence.Altitude = objWpt.Altitude;
					// Altitude values are stored in metres, so the unit is always sent as "M".
					objWplSentence.AltitudeUnits = "M";			// Altitude is now in Metres.
					objWplSentence.Comment = CharacterSetTrim(objWpt.Comment);
					if (objWpt.Icon.Length > 0) 
					{
						// Only the first character of the icon is sent, or the first two on symbol
						// set 4, whose codes run on from "z" to "aa" .. "ap".
						objWplSentence.Icon = objWpt.Icon.Substring(0, Math.Min(objWpt.Icon.Length, m_prodInfo.SymbolSet == 4 ? 2 : 1));
					}
					else
					{
						// An empty icon is sent as an empty field.
						objWplSentence.Icon = "";
					}

					// Waypoint names are upper-cased, reduced to the accepted character set and
					// cut to six characters.
					objWplSentence.Name = CharacterSetTrim(objWpt.Identifier, 6);

					// Make sure the sentence in intact and is valid. 
					// All fields will be verified
					Nmea.SentencePmgnWpl objTestSentence = new Nmea.SentencePmgnWpl(objWplSentence.ToString());

					// Construct the command then transmit it.
					TransmitData(objWplSentence);

					// Fire Progress Event.
					if (Progress != null)
					{
						// Progress is the share sent so far. For example, 3 of 12 waypoints gives
						// 25.
						Progress(this, new ProgressEventArgs(Limit((int)(100d / intTotalWaypoints * intCounter), 0, 100)));
					}

				} // next waypoint.

				// Verify we (the host) have sent all the waypoints.
				if (Progress != null)
				{
					Progress(this, new ProgressEventArgs(100));
				}

				// Fire end sequnce product command sentence.
				CommandEnd();

				// Return that all went well.
				blnCompleted = true;

			}
			catch (Exception ex)
			{
				// Log for debugging.
				Dorsara.Diagnostics.TraceLog.WriteError(ex);

				// Throw the message and inner exception.
				throw new DataTransferException(ex.Message, ex);
			}
			finally
			{
				
				// Always close the port.
				PortClose();

				// Progress Events
				if (Progress != null)
				{
					Progress(this, new ProgressEventArgs(0));
				}

			}

			// Success is true. Every failure is rethrown as DataTransferException rather than
			// returned as false.
			return blnCompleted;

		} // SetWaypoints

		/// <summary>
		/// Transfers a waypoint one waypoint to the connected unit.
		/// </summary>
		/// <param name="waypoint">Waypoint object.</param>
		/// <returns>True if no error otherwise false.</returns>
		public override bool SetWaypoint(Waypoint waypoint)
		{
			WaypointCollection objColl = new WaypointCollection();
			objColl.Add(waypoint);
			// A single waypoint goes through the collection path, so it gets the same checks and
			// END.
			return SetWaypoints(objColl);
		}

		/// <summary>
		/// Transfers one route to the connected unit.
		/// </summary>
		/// <param name="route">Route object.</param>
		/// <returns>True if no error otherwise false.</returns>
		public override bool SetRoute(Route route)
		{
			RouteCollection objColl = new RouteCollection();
			objColl.Add(route);
			// A single route goes through the collection path, so its waypoints are uploaded
			// first.
			return SetRoutes(objColl);
		}


		/// <summary>
		/// Transfers route collection to the connected unit.
		/// </summary>
		/// <param name="routes">Route collection object.</param>
		/// <returns>True if no error otherwise false.</returns>
		public override bool SetRoutes(RouteCollection routes)
		{
			// Declare vars
			int intTotalSentences = 0;
			bool blnEndPair;

			//Try/catch guard.
			try
			{
			
				//Process route by route.
				foreach (Route objRte in routes)
				{

					// Determine how many sentences we have to send and store in a collection
					int intTotalWaypoints = objRte.Waypoints.Count;
					
					// Determine if we have an odd number of waypoints.
					if (intTotalWaypoints % 2 == 1)
					{
						// We have an odd amount of waypoints (1,3,5, etc).
						intTotalSentences = (intTotalWaypoints + 1) / 2;
						blnEndPair = true;
					}
					else 
					{
						// We have an even amount of waypoints (2,4,6, etc)
						intTotalSentences = intTotalWaypoints / 2;
						blnEndPair = false;
					}

					// Make sure the waypoints are there.
					SetWaypoints(objRte.Waypoints);

					// Open the port and clear the buffer.
					PortOpen();

					// Loop through each of the reqired sentences, idenifying from total waypoints.
					// Use modulas to send append the last point or pair of points depending on the whether
					// we have a odd or even number of points.
					for (int intSentenceCounter = 1; intSentenceCounter <= intTotalSentences; intSentenceCounter++)
					{
					
						// Create and define first part of the sentence.
						Nmea.SentencePmgnRte objSentence = new Nmea.SentencePmgnRte();
						objSentence.MessageNumber = intSentenceCounter;
						objSentence.NumberOfMessages = intTotalSentences;
						objSentence.RouteNumber = objRte.Number;
						objSentence.RouteName = CharacterSetTrim(objRte.Identifier, 6);
						// The header type is sent in lower case. The reading side compares in
						// upper case.
						objSentence.MessageType = "c";

						// Determine if we are processing the last sentence.
						bool blnEndSentence;
						// Only the last sentence of a route with an odd waypoint count carries a
						// single point.
						if (((intSentenceCounter == intTotalSentences) & blnEndPair) == true)
						{
							blnEndSentence = true;
						}
						else
						{
							blnEndSentence = false;
						}

						// Declare the array.
						string[] strNames;
						if (blnEndSentence) 
						{
							// Create 2).
							strNames = new string[2];
						}
						else
						{
							// Create 4).
							strNames = new string[4];
						}

						// Calculate the starting point.
						int intArrayIndex = (intSentenceCounter * 2) - 2;

						// Define the names and icons.
						strNames[0] = CharacterSetTrim(objRte.Waypoints[intArrayIndex].Identifier, 6);
						strNames[1] = objRte.Waypoints[intArrayIndex].Icon;
						if (!blnEndSentence)
						{
							strNames[2] = CharacterSetTrim(objRte.Waypoints[intArrayIndex + 1].Identifier, 6);
							strNames[3] = objRte.Waypoints[intArrayIndex + 1].Icon;
						}

						// Assign route points.
						foreach (string strName in strNames)
						{
							Nmea.PmgnRteRoutePoint objPoint = new Nmea.PmgnRteRoutePoint();
							// Each name and icon string becomes its own route point, in the order
							// name, icon, name, icon.
							objPoint.Name = strName;
							objSentence.RoutePoints.Add(objPoint);
						}

						// Construct the command then transmit it.
						TransmitData(objSentence);
					}

					// Send the end.
					CommandEnd();
				}
			}
			catch (Exception ex)
			{
				// Log for debugging.
				Dorsara.Diagnostics.TraceLog.WriteError(ex);

				// Throw the message and inner exception.
				throw new DataTransferException(ex.Message, ex);

			}
			finally
			{
				// Always close the port.
				PortClose();

				// Fire Progress Event.
				if (Progress != null)
				{
					Progress(this, new ProgressEventArgs(0));
				}
			}

			// Return true to indicate all OK.
			return true;

		} // SetRoutes

		/// <summary>
		/// Transfers track log collection to the connected unit.
		/// </summary>
		/// <param name="tracklog">Track log collection object.</param>
		/// <returns>True if no error otherwise false.</returns>
		public override bool SetTrackLog(Tracklog tracklog)
		{
			// Without a split flag the log is sent as it is.
			return SetTrackLog(tracklog, false);
		}

		/// <summary>
		/// Transfers track log collection to the connected unit.
		/// </summary>
		/// <param name="tracklog">Track log collection object.</param>
		/// <returns>True if no error otherwise false.</returns>
		public override bool SetTrackLog(Tracklog tracklog, bool splitTracklog)
		{

			// Declare vars.
			int intCounter = 0;
			int intTotal = 0;
			bool blnCompleted = false;

			//Try/catch guard.
			try 
			{
				// Open the port 
				PortOpen();
				// Progress is measured against the trackpoint count. An empty log sends only END.
				intTotal = tracklog.Trackpoints.Count;
		
				foreach(Trackpoint objTrk in tracklog.Trackpoints)
				{

					// Increase the counter.
					intCounter ++;

					// Create a new sentence.
					Nmea.SentencePmgnTrk objSentence = new Nmea.SentencePmgnTrk();

					// WARNING: Always order the variables as in the sentence.
					objSentence.Latitude = objTrk.Latitude;
					objSentence.Longitude = objTrk.Longitude;
					objSentence.Altitude = objTrk.Altitude;
					objSentence.AltitudeUnits = "M";			// Altitude is always in metres.
					// The time and date fields both come from FixDateTime converted to UTC.
					objSentence.UtcTime = objTrk.FixDateTime.ToUniversalTime();
					objSentence.Name = CharacterSetTrim(objTrk.Name);
					objSentence.UtcDate = objTrk.FixDateTime.ToUniversalTime();
					// Make sure the sentence is intact and is valid. 
					// All fields will be verified.
					Nmea.SentencePmgnTrk objTestSentence = new Nmea.SentencePmgnTrk(objSentence.ToString());

					// Construct the command then transmit it.
					TransmitData(objSentence);

					// Fire Progress Event.
					if (Progress != null)
					{
						Progress(this, new ProgressEventArgs(Limit((int)(100d / intTotal * intCounter), 0, 100)));
					}

				} // next.

				// Verify we (the host) have sent all the waypoints.
				if (Progress != null)
				{
					Progress(this, new ProgressEventArgs(100));
				}

				// Fire end sequnce product command sentence.
				CommandEnd();

				// Return that all went well.
				blnCompleted = true;

			}
			catch (Exception ex)
			{
				// Log for debugging.
				Dorsara.Diagnostics.TraceLog.WriteError(ex);

				// Throw the message and inner exception.
				throw new DataTransferException(ex.Message, ex);
			}
			finally
			{
				
				// Always close the port.
				PortClose();

				// Progress Events
				if (Progress != null)
				{
					Progress(this, new ProgressEventArgs(0));
				}

			}

			return blnCompleted;

		} // SetTracklog

		#endregion

		#endregion

        #region Internal Methods

        private Dorsara.Gps.Nmea.SentencePmgnRte[] ReDimPreservePMGNRTE(Dorsara.Gps.Nmea.SentencePmgnRte[] Array, int NewDimension)
		{
			// A size of zero or less is rejected.
			if (NewDimension <= 0 || NewDimension == 0)
			{
				throw new ArgumentException(ERR_MSG_3011);
			}

			Dorsara.Gps.Nmea.SentencePmgnRte [] arrayReDim = new Dorsara.Gps.Nmea.SentencePmgnRte[NewDimension];
			if (Array != null)
			{
				// Existing entries keep their positions, and the new slots are null.
				System.Array.Copy(Array, 0, arrayReDim, 0, Array.Length);
			}

			return arrayReDim;

		} // ReDimPreservePMGNRTE

		private Waypoint FindWaypoint(WaypointCollection Waypoints, string Identifier)
		{	
			Waypoint wpt = Waypoints.Find(Identifier);
			// As per original implementation, return a new Waypoint rather than NULL if no match found
			if (wpt != null)
			{
				return wpt;
			}
			else
			{
				// The placeholder holds the name only, with no position.
				return new Waypoint{ Identifier = Identifier };
			}
		
		} // FindWaypoint

		/// <summary>
		/// Trims the supplied string leaving only characters hex value 20 (space) to 60 (`), commas excluded.
		/// </summary>
		/// <param name="Data">Data to be cleaned. Excludes a comma!</param>
		/// <returns>Cleaned string.</returns>
		/// <remarks>Returns full string.Trimmed.</remarks>
		private string CharacterSetTrim(string Data)
		{
			// A length of 0 means no truncation.
			return CharacterSetTrim(Data, 0);
		}

		/// <summary>
		/// Trims the supplied string leaving only characters hex value 20 (space) to 60 (`), commas excluded.
		/// </summary>
		/// <param name="Data">Data to be cleaned. Excludes a comma!</param>
		/// <param name="Length">length to be cut into the string after cleaned.</param>
		/// <returns>Cleaned string.</returns>
		private string CharacterSetTrim(string Data, int Length)
		{

			int intCharCode = 0;
			string strCleanedString = "";
			
			// Process if there is something to do.
			if (Data.Length > 0)
			{

				// Ensure we are upper case.
				Data = Data.ToUpper(CultureInfo.InvariantCulture);

				// Enumerate the string one character at at time.
				for (var i = 1; i <= Data.Length; i++)
				{
					// Asc gives the character code. Only space (0x20) through backtick (0x60) is
					// kept, which is why the text is upper-cased first; otherwise letters would be
					// dropped.
					intCharCode = Microsoft.VisualBasic.Strings.Asc(Data.Substring(i - 1, 1));

                    // Keep only characters in the supported range.
                    if ((intCharCode >= 0x20) && (intCharCode <= 0x60))
                    {
                        strCleanedString = strCleanedString + Data.Substring(i - 1, 1);
                    }
                }
			}

            // The device does not accept commas, so strip them.
            strCleanedString = strCleanedString.Replace(",", "");

            // Trim down to the supplied length.
        	if ((Length > 0) && (strCleanedString.Length > 6))
			{
				strCleanedString = strCleanedString.Substring(0, Length);
			}

			return strCleanedString;

		} // CharacterSetTrim

		#endregion

		#region Serial Port and Nmea Methods

		/// <summary>
		/// Sends data to as send out off the serial comPort.
		/// </summary>
		/// <param name="Sentence">Valid Nmea senstence.</param>
		private void TransmitData(Nmea.Sentence Sentence)
		{

			try
			{
				// Write the output to the trace.
				TraceLog.WriteMessage("Transmit Data : " + Sentence.ToString(), TraceLevel.Verbose, true);

				// Add delimiters (CrLF).
				string strSentence = Sentence.ToString() + "\r\n";

				// Fire off serial data.
				comPort.Send(StringToByte(strSentence));
			}
			catch (Exception ex)
			{
				// Pass it on if we have to!	
				throw ex;
			}
		}
		
		/// <summary>
		/// Waits for data to appear in input buffer extracts a string and converts it to a NMEA valid, 
		/// known to the program, Stentence object.
		/// </summary>
		/// <returns>Returns the found Sentence or Nothing.</returns>
		private Nmea.Sentence ReceiveData()
		{

			Nmea.Sentence objReturnSentence = null;
			// Remove waits up to BUFFER_READ_TIMEOUT seconds. Null means nothing arrived in time
			// and is reported as the device not responding. An empty string returns null.
			string strRemove = m_buffer.Remove(BUFFER_READ_TIMEOUT);			

			// Sanity check.
			if (strRemove != null)
			{
				if (strRemove.Length > 0)
				{
					// This is the return.
					objReturnSentence = new Nmea.Sentence(strRemove);
				}
			}
			else
			{
				throw new System.ApplicationException(ERR_MSG_3012);
			}
			return objReturnSentence;

		} // ReceiveData

		/// <summary>
		/// Closes the serial port used to communicate with the connect GPS.
		/// </summary>
		private void PortClose()
		{
			// Ends the transfer that PortOpen started.
			m_transferActive = false;
			try
			{
				// Close is called only when the link reports being online, so calling this twice
				// is harmless.
				if (comPort.Online)
				{
					comPort.Close() ;
				}
			} 
			catch (Exception Ex)
			{
				throw Ex;
			}
		} // PortClose

		/// <summary>
        /// Opens the serial port used to communicate with the connect GPS.
        /// </summary>
		private void PortOpen()
		{

			try
			{
				// A transfer runs from here until PortClose, so none other can start meanwhile.
				m_transferActive = true;

				//Disallow if the port is NONE!
				if (m_port == 0)
				{
					// Port 0 is refused before any serial call.
					throw new PortException(ERR_MSG_3010);
				}

				//make sure the port is closed.
				comPort.Close();
				
				// Select the port we are using.
				comPort.Port = m_port;

				// Select the speed we are using.
				comPort.BaudRate = m_speed;

				// Open the port, ignore any locking
				const int MAX_RETRY = 3;
				int retryCount = 0; 
				// Open is tried up to 3 times with 100 ms between attempts. The third failure is
				// rethrown.
				while (retryCount < MAX_RETRY)
				{
					try
					{
						comPort.Open();
						break;
					}
					catch (Exception ex)
					{
						retryCount++;
						if (retryCount == MAX_RETRY)
						{
							// Rethrow exception caught if gone past limit
							throw ex;
						}
						// If not at max retry, wait which by retrying as USB or com port may not be ready
						System.Threading.Thread.Sleep(100);
					}
				}


				// put the device into a state to accept captured data
				CommandHandOff();
				// NMEAOFF keeps position output out of the read buffer during the transfer.
				CommandNmeaOff();
				CommandTOn();

				// Setup complete so take the first sentence from the buffer.
				ReceiveData();

			}
			catch
			{
				throw;
			}
	
		} // PortOpen

		#endregion

		#region Dispose

		/// <summary>
		/// Called from the GarbageCollector to ensure this class is closed correctly and freed from memory.
		/// </summary>
		/// <remarks>This method closed the opened port correctly. And de-allocates memory.</remarks>
		public void Dispose()
		{
			Dispose(true);
		} // finalize

		/// <summary>
		/// Called from the GarbageCollector to ensure this class is closed correctly and freed from memory.
		/// </summary>
		/// <param name="disposing"></param>
		/// <remarks>This method closed the opened port correctly. And de-allocates memory.</remarks>
		private void Dispose(bool disposing)
		{
			if (disposing) 
			{
				// Close the port and tell the GarbageCollector we have just about finished.
				PortClose();
				// Once disposed, the object needs no finalizer run.
				System.GC.SuppressFinalize(this);
			}

		} // dispose

		#endregion

		#region Magellan Symbol Conversions
		/// <summary>
		/// Converts a Magellan icon string to a SymbolId enum value based on the productId set for the device.
		/// </summary>
		/// <param name="symbolValue">A single character used as the icon.</param>
		/// <returns>SymbolId enum value.</returns>
		/// <remarks>This method is used for handling conversion of icons to the correct supported symbol id and verify icon set.</remarks>
		private SymbolId GetSymbolId(string symbolValue)
		{
			// An unmatched icon or symbol set yields Unknown.
			SymbolId symbolId = SymbolId.Unknown;

			//Define symbol set 
			var symbolSet = m_prodInfo.SymbolSet;

			// Check defined symbols
			switch (symbolSet)
			{
				case 0:
					// Icon codes are matched in lower case. Set 4 continues past "z" with
					// two-letter codes "aa" to "ap".
					switch (symbolValue.ToLower())
					{
						case "a":
							symbolId = SymbolId.CircleFilled;
							break;
						case "b":
							symbolId = SymbolId.Box;
							break;
						case "c":
							symbolId = SymbolId.BuoyRed;
							break;
						case "d":
							symbolId = SymbolId.BuoyGreen;
							break;
						case "e":
							symbolId = SymbolId.Anchor;
							break;
						case "f":
							symbolId = SymbolId.Rocks;
							break;
						case "g":
							symbolId = SymbolId.DaymarkGreen;
							break;
						case "h":
							symbolId = SymbolId.DaymarkRed;
							break;
						case "i":
							symbolId = SymbolId.Bell;
							break;
						case "j":
							symbolId = SymbolId.Danger;
							break;
						case "k":
							symbolId = SymbolId.DiverDown;
							break;
						case "l":
							symbolId = SymbolId.Fish;
							break;
						case "m":
							symbolId = SymbolId.House;
							break;
						case "n":
							symbolId = SymbolId.Mark;
							break;
						case "o":
							symbolId = SymbolId.Car;
							break;
						case "p":
							symbolId = SymbolId.Tent;
							break;
						case "q":
							symbolId = SymbolId.Boat;
							break;
						case "r":
							symbolId = SymbolId.Food;
							break;
						case "s":
							symbolId = SymbolId.Fuel;
							break;
						case "t":
							symbolId = SymbolId.Tree;
							break;
					}
					break;
				case 1:
					switch (symbolValue.ToLower())
					{
						case "a":
							symbolId = SymbolId.CircleFilled;
							break;
						case "b":
							symbolId = SymbolId.Fish;
							break;
						case "c":
							symbolId = SymbolId.Buoy;
							break;
						case "d":
							symbolId = SymbolId.Light;
							break;
						case "e":
							symbolId = SymbolId.Anchor;
							break;
						case "f":
							symbolId = SymbolId.Flag;
							break;
						case "g":
							symbolId = SymbolId.DaymarkRed;
							break;
						case "h":
							symbolId = SymbolId.DaymarkGreen;
							break;
						case "i":
							symbolId = SymbolId.Wreck;
							break;
						case "j":
							symbolId = SymbolId.House;
							break;
						case "k":
							symbolId = SymbolId.Boat;
							break;
						case "l":
							symbolId = SymbolId.Fuel;
							break;
						case "m":
							symbolId = SymbolId.Danger;
							break;
						case "n":
							symbolId = SymbolId.DiverDown;
							break;
						case "o":
							symbolId = SymbolId.Food;
							break;
						case "p":
							symbolId = SymbolId.W;
							break;
						case "q":
							symbolId = SymbolId.L;
							break;
						case "r":
							symbolId = SymbolId.R;
							break;
					}
					break;
				case 2:
					switch (symbolValue.ToLower())
					{
						case "a":
							symbolId = SymbolId.CircleFilled;
							break;
						case "b":
							symbolId = SymbolId.FlagRight;
							break;
						case "c":
							symbolId = SymbolId.FlagLeft;
							break;
						case "d":
							symbolId = SymbolId.Diamond;
							break;
						case "e":
							symbolId = SymbolId.Square;
							break;
						case "f":
							symbolId = SymbolId.SquareFilled;
							break;
						case "g":
							symbolId = SymbolId.Anchor;
							break;
						case "h":
							symbolId = SymbolId.Banner;
							break;
						case "i":
							symbolId = SymbolId.Fish;
							break;
						case "j":
							symbolId = SymbolId.Crosshair;
							break;
					}
					break;
                case 3:
					switch (symbolValue.ToLower())
					{
						case "a":
							symbolId = SymbolId.CircleFilled;
							break;
						case "b":
							symbolId = SymbolId.FlagRight;
							break;
						case "c":
							symbolId = SymbolId.FlagLeft;
							break;
						case "d":
							symbolId = SymbolId.Diamond;
							break;
						case "e":
							symbolId = SymbolId.Square;
							break;
						case "f":
							symbolId = SymbolId.SquareFilled;
							break;
						case "g":
							symbolId = SymbolId.Anchor;
							break;
						case "h":
							symbolId = SymbolId.Banner;
							break;
						case "i":
							symbolId = SymbolId.Fish;
							break;
						case "j":
							symbolId = SymbolId.Crosshair;
							break;
						case "k":
							symbolId = SymbolId.Car;
							break;
						case "l":
							symbolId = SymbolId.House;
							break;
						case "m":
							symbolId = SymbolId.WineGlass;
							break;
						case "n":
							symbolId = SymbolId.Mountain;
							break;
						case "o":
							symbolId = SymbolId.Sign;
							break;
						case "p":
							symbolId = SymbolId.Tree;
							break;
						case "q":
							symbolId = SymbolId.Water;
							break;
						case "r":
							symbolId = SymbolId.Airplane;
							break;
						case "s":
							symbolId = SymbolId.DeersHead;
							break;
					}
					break;
				case 4:
					switch (symbolValue.ToLower())
					{
						case "a":
							symbolId = SymbolId.SquareCrossed;
							break;

						case "b":
							symbolId = SymbolId.Box;
							break;

						case "c":
							symbolId = SymbolId.House;
							break;
					
						case "d":
							symbolId = SymbolId.Aerial;
							break;
					
						case "e":
							symbolId = SymbolId.Airport;
							break;
					
						case "f":
							symbolId = SymbolId.AmusementPark;
							break;
					
						case "g":
							symbolId = SymbolId.Atm;
							break;
					
						case "h":
							symbolId = SymbolId.AutoRepair;
							break;
					
						case "i":
							symbolId = SymbolId.Boating;
							break;
					
						case "j":
							symbolId = SymbolId.Camping;
							break;
					
						case "k":
							symbolId = SymbolId.ExitRamp;
							break;
					
						case "l":
							symbolId = SymbolId.FirstAid;
							break;
					
						case "m":
							symbolId = SymbolId.NavAid;
							break;
					
						case "n":
							symbolId = SymbolId.Buoy;
							break;
					
						case "o":
							symbolId = SymbolId.Fuel;
							break;
					
						case "p":
							symbolId = SymbolId.Garden;
							break;
					
						case "q":
							symbolId = SymbolId.Golf;
							break;
					
						case "r":
							symbolId = SymbolId.Hotel;
							break;
					
						case "s":
							symbolId = SymbolId.HuntingFishing;
							break;
					
						case "t":
							symbolId = SymbolId.LargeCity;
							break;
					
						case "u":
							symbolId = SymbolId.Lighthouse;
							break;
					
						case "v":
							symbolId = SymbolId.MajorCity;
							break;
					
						case "w":
							symbolId = SymbolId.Marina;
							break;
					
						case "x":
							symbolId = SymbolId.MediumCity;
							break;
					
						case "y":
							symbolId = SymbolId.Museum;
							break;
					
						case "z":
							symbolId = SymbolId.Obstruction;
							break;
					
						case "aa":
							symbolId = SymbolId.Park;
							break;
					
						case "ab":
							symbolId = SymbolId.Resort;
							break;
					
						case "ac":
							symbolId = SymbolId.Restaurant;
							break;
					
						case "ad":
							symbolId = SymbolId.Rock;
							break;
					
						case "ae":
							symbolId = SymbolId.Scuba;
							break;

						case "af":
							symbolId = SymbolId.RvService;
							break;
					
						case "ag":
							symbolId = SymbolId.Shooting;
							break;
					
						case "ah":
							symbolId = SymbolId.SightSeeing;
							break;
					
						case "ai":
							symbolId = SymbolId.SmallCity;
							break;
					
						case "aj":
							symbolId = SymbolId.Sounding;
							break;
					
						case "ak":
							symbolId = SymbolId.SportsArena;
							break;
					
						case "al":
							symbolId = SymbolId.TouristInfo;
							break;
					
						case "am":
							symbolId = SymbolId.TruckService;
							break;

						case "an":
							symbolId = SymbolId.Winery;
							break;
					
						case "ao":
							symbolId = SymbolId.Wreck;
							break;
					
						case "ap":
							symbolId = SymbolId.Zoo;
							break;
					}
					break;
			}
			return symbolId;
		}

		/// <summary>
		/// Converts a SymbolId enum value to a Magellan icon string based on the productId set for the device.
		/// </summary>
		/// <param name="symbolId">SymbolId enum value.</param>
		/// <returns>A single character used as the icon.</returns>
		private string GetSymbolValue(SymbolId symbolId)
		{
			// A symbol with no code in the current set yields an empty string.
			string result = "";
			switch (m_prodInfo.SymbolSet)
			{
				case 0:
					switch (symbolId)
					{
						case SymbolId.CircleFilled:
							result = "a";
							break;

						case SymbolId.Box:
							result = "b";
							break;

						case SymbolId.BuoyRed:
							result = "c";
							break;

						case SymbolId.BuoyGreen:
							result = "d";
							break;

						case SymbolId.Anchor:
							result = "e";
							break;

						case SymbolId.Rocks:
							result = "f";
							break;

						case SymbolId.DaymarkGreen:
							result = "g";
							break;

						case SymbolId.DaymarkRed:
							result = "h";
							break;

						case SymbolId.Bell:
							result = "i";
							break;

						case SymbolId.Danger:
							result = "j";
							break;

						case SymbolId.DiverDown:
							result = "k";
							break;

						case SymbolId.Fish:
							result = "l";
							break;

						case SymbolId.House:
							result = "m";
							break;

						case SymbolId.Mark:
							result = "n";
							break;

						case SymbolId.Car:
							result = "o";
							break;

						case SymbolId.Tent:
							result = "p";
							break;

						case SymbolId.Boat:
							result = "q";
							break;

						case SymbolId.Food:
							result = "r";
							break;

						case SymbolId.Fuel:
							result = "s";
							break;

						case SymbolId.Tree:
							result = "t";
							break;
					}
					break;

				case 1:
					switch (symbolId)
					{
						case SymbolId.CircleFilled:
							result = "a";
							break;

						case SymbolId.Fish:
							result = "b";
							break;

						case SymbolId.Buoy:
							result = "c";
							break;

						case SymbolId.Light:
							result = "d";
							break;

						case SymbolId.Anchor:
							result = "e";
							break;

						case SymbolId.Flag:
							result = "f";
							break;

						case SymbolId.DaymarkRed:
							result = "g";
							break;

						case SymbolId.DaymarkGreen:
							result = "h";
							break;

						case SymbolId.Wreck:
							result = "i";
							break;

						case SymbolId.House:
							result = "j";
							break;

						case SymbolId.Boat:
							result = "k";
							break;

						case SymbolId.Fuel:
							result = "l";
							break;

						case SymbolId.Danger:
							result = "m";
							break;

						case SymbolId.DiverDown:
							result = "n";
							break;

						case SymbolId.Food:
							result = "o";
							break;

						case SymbolId.W:
							result = "p";
							break;

						case SymbolId.L:
							result = "q";
							break;

						case SymbolId.R:
							result = "r";
							break;
					}
					break;

				case 2:
					switch (symbolId)
					{
						case SymbolId.CircleFilled:
							result = "a";
							break;

						case SymbolId.FlagRight:
							result = "b";
							break;

						case SymbolId.FlagLeft:
							result = "c";
							break;

						case SymbolId.Diamond:
							result = "d";
							break;

						case SymbolId.Square:
							result = "e";
							break;

						case SymbolId.SquareFilled:
							result = "f";
							break;

						case SymbolId.Anchor:
							result = "g";
							break;

						case SymbolId.Banner:
							result = "h";
							break;

						case SymbolId.Fish:
							result = "i";
							break;

						case SymbolId.Crosshair:
							result = "j";
							break;
					}
					break;

				case 3:
					switch (symbolId)
					{
						case SymbolId.CircleFilled:
							result = "a";
							break;

						case SymbolId.FlagRight:
							result = "b";
							break;

						case SymbolId.FlagLeft:
							result = "c";
							break;

						case SymbolId.Diamond:
							result = "d";
							break;

						case SymbolId.Square:
							result = "e";
							break;

						case SymbolId.SquareFilled:
							result = "f";
							break;

						case SymbolId.Anchor:
							result = "g";
							break;

						case SymbolId.Banner:
							result = "h";
							break;

						case SymbolId.Fish:
							result = "i";
							break;

						case SymbolId.Crosshair:
							result = "j";
							break;

						case SymbolId.Car:
							result = "k";
							break;

						case SymbolId.House:
							result = "l";
							break;

						case SymbolId.WineGlass:
							result = "m";
							break;

						case SymbolId.Mountain:
							result = "n";
							break;

						case SymbolId.Sign:
							result = "o";
							break;

						case SymbolId.Tree:
							result = "p";
							break;

						case SymbolId.Water:
							result = "q";
							break;

						case SymbolId.Airplane:
							result = "r";
							break;

						case SymbolId.DeersHead:
							result = "s";
							break;
					}
					break;

				case 4:
					switch (symbolId)
					{
						case SymbolId.SquareCrossed:
							result = "a";
							break;

						case SymbolId.Box:
							result = "b";
							break;

						case SymbolId.House:
							result = "c";
							break;

						case SymbolId.Aerial:
							result = "d";
							break;

						case SymbolId.Airport:
							result = "e";
							break;

						case SymbolId.AmusementPark:
							result = "f";
							break;

						case SymbolId.Atm:
							result = "g";
							break;

						case SymbolId.AutoRepair:
							result = "h";
							break;

						case SymbolId.Boating:
							result = "i";
							break;

						case SymbolId.Camping:
							result = "j";
							break;

						case SymbolId.ExitRamp:
							result = "k";
							break;

						case SymbolId.FirstAid:
							result = "l";
							break;

						case SymbolId.NavAid:
							result = "m";
							break;

						case SymbolId.Buoy:
							result = "n";
							break;

						case SymbolId.Fuel:
							result = "o";
							break;

						case SymbolId.Garden:
							result = "p";
							break;

						case SymbolId.Golf:
							result = "q";
							break;

						case SymbolId.Hotel:
							result = "r";
							break;

						case SymbolId.HuntingFishing:
							result = "s";
							break;

						case SymbolId.LargeCity:
							result = "t";
							break;

						case SymbolId.Lighthouse:
							result = "u";
							break;

						case SymbolId.MajorCity:
							result = "v";
							break;

						case SymbolId.Marina:
							result = "w";
							break;

						case SymbolId.MediumCity:
							result = "x";
							break;

						case SymbolId.Museum:
							result = "y";
							break;

						case SymbolId.Obstruction:
							result = "z";
							break;

						case SymbolId.Park:
							result = "aa";
							break;

						case SymbolId.Resort:
							result = "ab";
							break;

						case SymbolId.Restaurant:
							result = "ac";
							break;

						case SymbolId.Rock:
							result = "ad";
							break;

						case SymbolId.Scuba:
							result = "ae";
							break;

						case SymbolId.RvService:
							result = "af";
							break;

						case SymbolId.Shooting:
							result = "ag";
							break;

						case SymbolId.SightSeeing:
							result = "ah";
							break;

						case SymbolId.SmallCity:
							result = "ai";
							break;

						case SymbolId.Sounding:
							result = "aj";
							break;

						case SymbolId.SportsArena:
							result = "ak";
							break;

						case SymbolId.TouristInfo:
							result = "al";
							break;

						case SymbolId.TruckService:
							result = "am";
							break;

						case SymbolId.Winery:
							result = "an";
							break;

						case SymbolId.Wreck:
							result = "ao";
							break;

						case SymbolId.Zoo:
							result = "ap";
							break;
					}
					break;
			}
			return result;
		}

		#endregion


        #region Event Handlers

        /// <summary>
        /// This handler runs on each received sentence and feeds m_buffer, which ReceiveData
        /// drains.
        /// </summary>
        internal void ComPort_OnRxSentence(object source, Nmea.OnRxSentenceEventArgs eargs)
		{
			// Declare vars
			string sentence = "";
			Dorsara.Gps.Nmea.Sentence objNMEA = null;
		
			// Write the output to the trace.
            sentence = eargs.RxSentence.ToString(CultureInfo.InvariantCulture);
            // The last two characters, the line terminator, are dropped for the log entry only.
            TraceLog.WriteMessage("Receive Data  : " + sentence.Substring(0, sentence.Length - 2), TraceLevel.Verbose, true);

			// Create a new sentence.
            objNMEA = new Nmea.Sentence(eargs.RxSentence);

			// Verify the sentence type.
            if (sentence != null && (objNMEA.ManufacturerId == MAGELLAN_MANUFACTURER_ID))
            {
                // Remove the delimiting data and place onto ending of the buffer.
                m_buffer.Add(objNMEA.ToString());
            }
		
		} // ComPort_OnRxSentence



        #endregion
    }
}
