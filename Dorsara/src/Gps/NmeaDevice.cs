using System;
using System.IO;
using Dorsara.Xml;
using Dorsara.Gps.Nmea;
using Dorsara.Diagnostics;
using Dorsara.Security;


namespace Dorsara.Gps
{
    /// <summary>
    /// Represents a national marine electronics association (NMEA) device.
    /// </summary>
    public class NmeaDevice : IDisposable
    {
        // Error message constants
        private const string ERR_MSG_LIC_NONEXISTENT = "The licence for this product is invalid or missing.";
        private const string ERR_MSG_LIC_EXPIRED = "The licence for this product has expired.";
        private const double TRIAL_EXPIRY_DAYS = 30;
        private const string ERR_PORT_RANGE = "The value for port must be between 1 and 256 must be specified.";
        private const string ERR_BAUD_RANGE = "The value for speed must be one of the following: 1200, 4800, 9600, 19200, 57600 or 115200.";

        private readonly SerialLink ComPort = null;

        /// <summary>
        /// Constructor for NmeaDevice.
        /// </summary>
        public NmeaDevice()
        {
            try
            {
                m_licenceStatus = LicenceStatus.licenceValid;

                // The link is created and wired here once and is readonly, so every later open and
                // close reuses this same instance and handler.
                ComPort = new SerialLink();
                ComPort.OnRxSentence += new SerialLink.OnRxSentenceEventHandler(ComPort_OnRxSentence);

                TraceLog.WriteHeader(); // Write the trace file header
            }
            catch (Exception e)
            {
                TraceLog.WriteError(e);

                // Rethrowing with "throw e" resets the stack trace to this line, so the trace log
                // entry is the only record of where the failure began.
                throw e;
            }
        }

        #region "Variables"

        private LicenceStatus m_licenceStatus = LicenceStatus.licenceValid;

        private const string PRODUCT_NAME = "GPS Library .Net";
        private const string PRODUCT_VERSION = "3.2";

        private int m_port = (int)Port.COM1;
        private int m_speed = (int)BaudRate.Baud4800;
        private string m_strCaptureFile = "";
        private string m_strCaptureFileFilter = "";

        #endregion
        #region "Properties"

        /// <summary>
        /// Type of communications port to use.
        /// </summary>
        /// <value>The communication port.</value>
        [Obsolete("Property depreciated. Use the OpenPort() and ClosePort() methods to set a communication port.")]
        public Port CommunicationsPort
        {
            get
            {
                // The port number is cast straight to the enum with no range check, so a value set
                // through OpenPort that has no named member still comes back as a bare number.
                return (Port)m_port;
            }
            set
            {
                m_port = (int)value;
            }
        }

        /// <summary>
        /// Gets or sets the speed of the serial port.
        /// </summary>
        /// <value>The speed of the serial port.

        /// </value>
        [Obsolete("Property depreciated. Use the OpenPort() and ClosePort() methods to set a communication port.")]
        public BaudRate BaudRate
        {
            get
            {
                // The stored speed is always one of the six accepted rates when set through
                // OpenPort, but this setter accepts any enum value without checking.
                return (BaudRate)m_speed;
            }
            set
            {
                m_speed = (int)value;
            }
        }

        /// <summary>
        /// Gets or sets the name of the file to capture messages to.
        /// </summary>
        /// <value>The name of the file to capture messages to.</value>
        public string CaptureFile
        {
            get
            {
                return m_strCaptureFile;
            }

            set
            {
                m_strCaptureFile = value;
            }
        }
        
        /// <summary>
        /// Gets or sets a filter list of message types that will be captured.
        /// </summary>
        /// <value>The capture file filter.

        /// <example>RMC,GGA</example>
        /// </value>
        public string CaptureFileFilter
        {
            get
            {
                return m_strCaptureFileFilter;
            }
            set
            {
                m_strCaptureFileFilter = value;
            }
        }

        #endregion

        #region "Methods"


        #region "Public"

        #region "IDisposable Support"
            
        /// <summary>
        /// Releases all resources used by the Nmea.NmeaDevice instance.
        /// </summary>
        public void Dispose()
        {
                Dispose(true);
        }
        #endregion

        #region "Events"

        /// <summary>
        /// Occurs when a sentence is received.
        /// </summary>
        public event EventHandler<ReceiveSentenceEventArgs> ReceiveSentence;

        /// <summary>
        /// Occurs when an error is generated by the NmeaDevice.
        /// </summary>
        public event EventHandler<ExceptionOccurredEventArgs> ExceptionOccurred;

        #endregion

        /// <summary>
        /// Sends a Sentence to the serial device.
        /// </summary>
        /// <param name="sentence">The sentence to send to the serial device.<p class="note">Use the classes in the Dorsara.Gps.Nmea namespace for a &lt;code&gt;Sentence&lt;/code&gt; object.</p></param>
        public void Send(Sentence sentence)
        {
            try
            {
                // The sentence text becomes one byte per character through StringToByte, so any
                // character above 255 loses its high bits.
                ComPort.Send(StringToByte(sentence.ToString()));
            }
            catch (Exception e)
            {
                TraceLog.WriteError(e);

                // Every send failure, including a closed port, reaches callers as a
                // DataTransferException that wraps the original.
                throw new DataTransferException(e.Message, e);
            }
        }

        /// <summary>
        /// Stops reading from the serial port and closes the port.
        /// </summary>
        public void Stop()
        {
            try
            {
                // Closing is skipped when the link is not online, so Stop can be called repeatedly
                // and from Dispose without error.
                if (ComPort.Online == true)
                {
                    ComPort.Close();
                }
            }
            catch (Exception e)
            {
                TraceLog.WriteError(e);

                throw new PortException(e.Message, e);
            }
        }

        /// <summary>
        /// Opens the communications port to the GPS receiver.
        /// </summary>
        /// <param name="port">Port identifier (1 - 256).</param>
        /// <exception cref="ArgumentOutOfRangeException">Argument must be between 1 and 256.</exception>
        public void OpenPort(int port)
        {
            // Opening without a speed uses 4800 baud.
            OpenPort(port, (int)BaudRate.Baud4800);
        }

        /// <summary>
        /// Opens a communications port to the GPS receiver.
        /// </summary>
        /// <param name="port">Port identifier (1 - 256).</param>
        /// <param name="speed">Port to open at baud rate of 1200, 4800, 9600, 19200, 57600 or 115200.</param>
        /// <exception cref="ArgumentOutOfRangeException">Argument must be between 1 and 256.</exception>
        /// <exception cref="ArgumentOutOfRangeException">Argument must be 1200, 4800, 9600, 19200, 57600 or 115200.</exception>
        public void OpenPort(int port, int speed)
        {
            // Port numbers outside 1 to 256 throw before any field changes.
            if ((port <= 0) || (port > 256))
            {
                throw new System.ArgumentOutOfRangeException(ERR_PORT_RANGE);
            }

            // Only the six listed rates are accepted, and a rate such as 38400 throws.
            switch (speed)
            {
                case (int)BaudRate.Baud1200:
                case (int)BaudRate.Baud4800:
                case (int)BaudRate.Baud9600:
                case (int)BaudRate.Baud19200:
                case (int)BaudRate.Baud57600:
                case (int)BaudRate.Baud115200:
                    m_speed = speed;    // Save the speed
                    break;
                default:    // Otherwise raise an error
                    throw new System.ArgumentOutOfRangeException(ERR_BAUD_RANGE);
            }
            // The port is saved only once the speed is accepted, so a bad speed changes nothing.
            m_port = port; // Save the port
        }

        /// <summary>
        /// Opens the first available communications port to the GPS receiver at a speed of 4800 baud.
        /// </summary>
        public void OpenPort()
        {
            // This overload always uses port 1 at 4800 baud and does not search for an available
            // port.
            OpenPort((int)Port.COM1, (int)BaudRate.Baud4800);
        }         
        
        /// <summary>
        /// Closes the communications port to the GPS receiver.
        /// </summary>
        public void ClosePort()
        {
        }

        /// <summary>
        /// Starts reading data from the serial port.
        /// </summary>
        public void Start()
        {
            // Close runs first so a link already open is reopened with the current port and speed
            // instead of failing on a second open.
            try
            {
                // Always close first
                ComPort.Close();

                // Set as required
                ComPort.Port = m_port;
                ComPort.BaudRate = m_speed;

                // Then open
                ComPort.Open();
            }
            catch (Exception e)
            {
                TraceLog.WriteError(e);

                throw new PortException(e.Message, e);
            }
        }

        #endregion

        #region "Internal"

        /// <summary>
        /// This runs for each sentence from the serial link and raises ReceiveSentence on the
        /// link's calling thread. Every failure here, including one thrown by a subscriber's
        /// handler, is reported through ExceptionOccurred and never thrown, so with no subscriber
        /// the sentence is silently dropped.
        /// </summary>
        internal void ComPort_OnRxSentence(object source, OnRxSentenceEventArgs eargs)
        {
            string sNext = "";
            Sentence objSentence = null;
            try
            {
                sNext = eargs.RxSentence.ToString(System.Globalization.CultureInfo.InvariantCulture);

                // The last two characters, taken to be the line terminator, are cut off before
                // tracing, so a received string shorter than two characters throws and is reported
                // as an error.
                TraceLog.WriteMessage(sNext.Substring(0, sNext.Length - 2), System.Diagnostics.TraceLevel.Verbose, true);
                
                objSentence = new Sentence(eargs.RxSentence);
                // A constructor never returns null, so this test always passes.
                if (objSentence != null)
                {
                    // Each known type id is parsed into its own typed sentence and only those are
                    // written to the capture file, so unknown types still raise ReceiveSentence
                    // with the generic sentence but are never captured.
                    switch (objSentence.TypeId)
                    {
                        case "RMC":
                            {
                                SentenceRmc objVar = new SentenceRmc(sNext);
                                WriteToCaptureFile(objVar, m_strCaptureFileFilter);
                                // Decode the string received from the GPS receiver
                                if (ReceiveSentence != null)
                                {
                                    ReceiveSentence(this, new ReceiveSentenceEventArgs(objVar));
                                }
                                break;
                            }
                        case "RMB":
                            {
                                SentenceRmb objVar = new SentenceRmb(sNext);
                                WriteToCaptureFile(objVar, m_strCaptureFileFilter);
                                // Decode the string received from the GPS receiver
                                if (ReceiveSentence != null)
                                {
                                    ReceiveSentence(this, new ReceiveSentenceEventArgs(objVar));
                                }
                                break;
                            }
                        case "BOD":
                            {
                                SentenceBod objVar = new SentenceBod(sNext);
                                WriteToCaptureFile(objVar, m_strCaptureFileFilter);
                                // Decode the string received from the GPS receiver
                                if (ReceiveSentence != null)
                                {
                                    ReceiveSentence(this, new ReceiveSentenceEventArgs(objVar));
                                }
                                break;
                            }
                        case "GGA":
                            {
                                SentenceGga objVar = new SentenceGga(sNext);
                                WriteToCaptureFile(objVar, m_strCaptureFileFilter);
                                // Decode the string received from the GPS receiver
                                if (ReceiveSentence != null)
                                {
                                    ReceiveSentence(this, new ReceiveSentenceEventArgs(objVar));
                                }
                                break;
                            }
                        case "GLL":
                            {
                                SentenceGll objVar = new SentenceGll(sNext);
                                WriteToCaptureFile(objVar, m_strCaptureFileFilter);
                                // Decode the string received from the GPS receiver
                                if (ReceiveSentence != null)
                                {
                                    ReceiveSentence(this, new ReceiveSentenceEventArgs(objVar));
                                }
                                break;
                            }
                        case "GSA":
                            {
                                SentenceGsa objVar = new SentenceGsa(sNext);
                                WriteToCaptureFile(objVar, m_strCaptureFileFilter);
                                // Decode the string received from the GPS receiver
                                if (ReceiveSentence != null)
                                {
                                    ReceiveSentence(this, new ReceiveSentenceEventArgs(objVar));
                                }
                                break;
                            }
                        case "GSV":
                            {
                                SentenceGsv objVar = new SentenceGsv(sNext);
                                WriteToCaptureFile(objVar, m_strCaptureFileFilter);
                                // Decode the string received from the GPS receiver
                                if (ReceiveSentence != null)
                                {
                                    ReceiveSentence(this, new ReceiveSentenceEventArgs(objVar));
                                }
                                break;
                            }
                        case "WPL":
                            {
                                SentenceWpl objVar = new SentenceWpl(sNext);
                                WriteToCaptureFile(objVar, m_strCaptureFileFilter);
                                // Decode the string received from the GPS receiver
                                if (ReceiveSentence != null)
                                {
                                    ReceiveSentence(this, new ReceiveSentenceEventArgs(objVar));
                                }
                                break;
                            }
                        case "PGRMC":
                            {
                                SentencePgRmc objVar = new SentencePgRmc(sNext);
                                WriteToCaptureFile(objVar, m_strCaptureFileFilter);
                                // Decode the string received from the GPS receiver
                                if (ReceiveSentence != null)
                                {
                                    ReceiveSentence(this, new ReceiveSentenceEventArgs(objVar));
                                }
                                break;
                            }
                        case "PGRME":
                            {
                                SentencePgRme objVar = new SentencePgRme(sNext);
                                WriteToCaptureFile(objVar, m_strCaptureFileFilter);
                                // Decode the string received from the GPS receiver
                                if (ReceiveSentence != null)
                                {
                                    ReceiveSentence(this, new ReceiveSentenceEventArgs(objVar));
                                }
                                break;
                            }
                        case "PGRMM":
                            {
                                SentencePgRmm objVar = new SentencePgRmm(sNext);
                                WriteToCaptureFile(objVar, m_strCaptureFileFilter);
                                // Decode the string received from the GPS receiver
                                if (ReceiveSentence != null)
                                {
                                    ReceiveSentence(this, new ReceiveSentenceEventArgs(objVar));
                                }
                                break;
                            }
                        case "PGRMZ":
                            {
                                SentencePgRmz objVar = new SentencePgRmz(sNext);
                                WriteToCaptureFile(objVar, m_strCaptureFileFilter);
                                // Decode the string received from the GPS receiver
                                if (ReceiveSentence != null)
                                {
                                    ReceiveSentence(this, new ReceiveSentenceEventArgs(objVar));
                                }
                                break;
                            }
                        case "PSLIB":
                            {
                                SentencePsLib objVar = new SentencePsLib(sNext);
                                WriteToCaptureFile(objVar, m_strCaptureFileFilter);
                                // Decode the string received from the GPS receiver
                                if (ReceiveSentence != null)
                                {
                                    ReceiveSentence(this, new ReceiveSentenceEventArgs(objVar));
                                }
                                break;
                            }
                        // Unrecognised sentence types reach subscribers as the base Sentence with
                        // no typed fields.
                        default:
                            {
                                if (ReceiveSentence != null)
                                {
                                    ReceiveSentence(this, new ReceiveSentenceEventArgs(objSentence));
                                }
                                break;
                            }
                    }
                }
            }
            catch (Exception e)
            {
                if (ExceptionOccurred != null)
                {
                    ExceptionOccurred(this, new ExceptionOccurredEventArgs(e));
                }
            }
        }

        #endregion

        #region "Private"

        /// <summary>
        /// The file is opened in append mode and closed for each sentence, so an empty CaptureFile
        /// turns capture off and the file can be read while capture runs.
        /// </summary>
        private void WriteToCaptureFile(Sentence p_objSentence, string p_strFilter)
        {
            StreamWriter objStreamWriter = null;
            string sData = "";

            try
            {
                if (m_strCaptureFile.Length > 0)
                {
                    objStreamWriter = new StreamWriter(m_strCaptureFile, true);
                    if (p_strFilter.Length > 0)
                    {
                        // The filter is a plain substring search, so with "RMC,GGA" a type id "GG"
                        // or "MC" also matches, and the filter has no separator rules of its own.
                        if (p_strFilter.IndexOf(p_objSentence.TypeId) >= 0)
                        {
                            sData = p_objSentence.ToString();
                            objStreamWriter.Write(sData);
                        }
                    }
                    else
                    {
                        sData = p_objSentence.ToString();
                        objStreamWriter.Write(sData);
                    }
                }
            }
            catch (Exception)
            {
                // Closing port or thread termination issues can cause 
                // this operation to error which is handled in the calling procedure. 
                throw;
            }
            finally
            {
                // Closed even when a write throws.
                if (objStreamWriter != null)
                {
                    objStreamWriter.Close();
                }
            }
        }

        /// <summary>
        /// Dispose closes the port through Stop, so a failure while closing comes out of Dispose as
        /// a PortException.
        /// </summary>
        private void Dispose(bool disposing)
        {
            // If disposing equals true, dispose all managed and unmanaged resources.
            if (disposing)
            {
                // Release the communications port.
                Stop();

                // Suppress finalization.
                GC.SuppressFinalize(this);
            }

        }

        /// <summary>
        /// Each character is cast to one byte, so only characters up to 255 come through unchanged.
        /// An empty string returns null rather than an empty array.
        /// </summary>
        private static byte[] StringToByte(string sData)
        {
            int iNext = 0;
            int iLen = 0;
            byte[] sByte = null;
            string sNext = "";

            try
            {
                iLen = sData.Length;
                if (iLen > 0)
                {
                    sByte = new byte[iLen];
                    for (iNext = 0; iNext < sByte.Length; iNext++)
                    {
                        sNext = sData.Substring(iNext, 1);
                        sByte[iNext] = (byte)sNext.ToCharArray()[0];
                    }
                }
            }
            catch (Exception)
            {
                // Closing port or thread termination issues can cause 
                // this operation to error which is handled in the calling procedure. 
                throw;
            }

            return sByte;
        }

        #endregion
        #endregion
    }
}
