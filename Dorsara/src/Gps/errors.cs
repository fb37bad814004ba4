using System;

namespace Dorsara.Gps
{
	/// <summary>
	/// Wraps failures raised while storing or counting collection data, so a caller sees a library
	/// type and not the underlying collection error.
	/// </summary>
	internal class InvalidDataException : ExceptionBase
	{
		public InvalidDataException(string Message) : base(Message)
		{
		}
		public InvalidDataException(string Message, Exception e) : base(Message, e)
		{
		}
	}

	internal class HttpTransferException : ExceptionBase
	{
		public HttpTransferException(string Message) : base(Message)
		{
		}
		public HttpTransferException(string Message, Exception e) : base(Message, e)
		{
		}
	}


	internal class DataTransferException : ExceptionBase
	{
		public DataTransferException(string Message) : base(Message)
		{
		}
		public DataTransferException(string Message, Exception e) : base(Message, e)
		{
		}
	}

	internal class DleException : ExceptionBase
	{
		public DleException(string Message) : base(Message)
		{
		}
		public DleException(string Message, Exception e) : base(Message, e)
		{
		}
	}


	/// <summary>
	/// An exception indicating that a packet checksum does not match the checksum for the actual packet
	/// data.
	/// </summary>
	internal class ChecksumException : ExceptionBase
	{
		public ChecksumException(string Message) : base(Message)
		{
		}
		public ChecksumException(string Message, Exception e) : base(Message, e)
		{
		}
	}


	/// <summary>
	/// An exception indicating that a packet size is larger than expected.
	/// </summary>
	internal class PacketSizeException : ExceptionBase
	{
		public PacketSizeException(string Message) : base(Message)
		{
		}
		public PacketSizeException(string Message, Exception e) : base(Message, e)
		{
		}
	}


	/// <summary>
	/// An exception indicating a port access error.
	/// </summary>
	internal class PortException : ExceptionBase
	{
		public PortException(string Message) : base(Message)
		{
		}
		public PortException(string Message, Exception e) : base(Message, e)
		{
		}
	}


	/// <summary>
	/// An exception indicating a timed out link.
	/// </summary>
	internal class LinkTimeOutException : ExceptionBase
	{
		public LinkTimeOutException(string Message) : base(Message)
		{
		}
		public LinkTimeOutException(string Message, Exception e) : base(Message, e)
		{
		}
	}


	/// <summary>
	/// An exception indicating a device Transport exception.
	/// </summary>
	internal class USBTransportException : ExceptionBase
	{
		public USBTransportException(string Message) : base(Message)
		{
		}
		public USBTransportException(string Message, Exception e) : base(Message, e)
		{
		}
		/// <summary>
		/// Used when a failure happens on the receive thread. The inner exception holds the real
		/// cause and the message is always the same.
		/// </summary>
		internal USBTransportException(Exception e) : base("Receive Thread Exception", e)
		{
		}
	}

	/// <summary>
	/// An exception indicating an invalid sentence has occured.
	/// </summary>
	internal class InvalidSentence : ExceptionBase
	{
		public InvalidSentence(string Message) : base(Message)
		{
		}
		public InvalidSentence(string Message, Exception e) : base(Message, e)
		{
		}
	}

	/// <summary>
	/// An exception indicating an error creating a new waypoint.
	/// </summary>
	internal class CreateWaypointException : ExceptionBase
	{
		public CreateWaypointException(string Message) : base(Message)
		{
		}
		public CreateWaypointException(string Message, Exception e) : base(Message, e)
		{
		}
	}

	/// <summary>
	/// An exception indicating an invalid filename.
	/// </summary>
	internal class InvalidFileName : ExceptionBase
	{
		public InvalidFileName(string Message) : base(Message)
		{
		}
		public InvalidFileName(string Message, Exception e) : base(Message, e)
		{
		}
	}

	internal class CreateSentenceException : ExceptionBase
	{
		public CreateSentenceException(string Message) : base(Message)
		{
		}
		public CreateSentenceException(string Message, Exception e) : base(Message, e)
		{
		}
	}

	/// <summary>
	/// An exception indicating an error in the capture file processing.
	/// </summary>
	internal class CaptureFileException : ExceptionBase
	{
		public CaptureFileException(string Message) : base(Message)
		{
		}
		public CaptureFileException(string Message, Exception e) : base(Message, e)
		{
		}
	}

	/// <summary>
	/// An error occurred transferring data to/from the GPS receiver.
	/// </summary>
	internal class UsbLinkException : ExceptionBase
	{
		public UsbLinkException(string Message) : base(Message)
		{
		}
		public UsbLinkException(string Message, Exception e) : base(Message, e)
		{
		}
	}

	/// <summary>
	/// An error occurred transferring data to/from the GPS receiver.  The time allowed elapsed before
	/// the command was executed.
	/// </summary>
	internal class UsbLinkTimeoutException : ExceptionBase
	{
		public UsbLinkTimeoutException(string Message) : base(Message)
		{
		}
		public UsbLinkTimeoutException(string Message, Exception e) : base(Message, e)
		{
		}
	}
}
