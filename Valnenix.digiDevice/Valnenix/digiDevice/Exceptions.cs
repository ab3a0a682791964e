using System;
using Valnenix.digiDevice.Properties;

namespace Valnenix.digiDevice
{
	#region digiDeviceException

	/// <summary>
	/// Base exception of digiDevice library.
	/// </summary>
	public class DigiDeviceException : Exception
	{
		#region Constructors

		/// <summary>
		/// Initializes a new instance of the DigiDeviceException class with its message string set to String.Empty, its HRESULT set to COR_E_EXCEPTION, and its inner exception as a null reference.
		/// </summary>
		public DigiDeviceException() : base() { }

		/// <summary>
		/// Initializes a new instance of the DigiDeviceException class with its HRESULT set to COR_E_EXCEPTION.
		/// </summary>
		/// <param name="message">A message that describes the DigiDeviceException object.</param>
		public DigiDeviceException(string message) : base(message) { }

		/// <summary>
		/// Initializes a new instance of the DigiDeviceException class with the specified inner exception, the specified exception, and its HRESULT set to COR_E_EXCEPTION.
		/// </summary>
		/// <param name="message">A message that describes the DigiDeviceException object.</param>
		/// <param name="innerException">The exception that is the cause of the current DigiDeviceException.</param>
		public DigiDeviceException(string message, Exception innerException) : base(message, innerException) { }

		#endregion
	}

	/// <summary>
	/// Exception for comman Acknowledge Timeout error.
	/// </summary>
	public class AcknowledgeTimeoutException : DigiDeviceException
	{
		#region Constructors

		/// <summary>
		/// Initializes a new instance of the AcknowledgeTimeoutException class.
		/// </summary>
		public AcknowledgeTimeoutException() : base(Resources.AcknowledgeTimeout) { }
		#endregion
	}

	/// <summary>
	/// Exception for comman ChecksumFailure error.
	/// </summary>
	public class ChecksumFailureException : DigiDeviceException
	{
		#region Constructors

		/// <summary>
		/// Initializes a new instance of the ChecksumFailureException class.
		/// </summary>
		public ChecksumFailureException() : base(Resources.ChecksumFailure) { }
		#endregion
	}

	/// <summary>
	/// Exception for command not recognised error.
	/// </summary>
	public class CommandNotRecognisedException : DigiDeviceException
	{
		#region Constructors

		/// <summary>
		/// Initializes a new instance of the CommandNotRecognisedException class.
		/// </summary>
		public CommandNotRecognisedException() : base(Resources.CommandNotRecognised) { }
		#endregion
	}

	/// <summary>
	/// Exception for command reply not recognised error.
	/// </summary>
	public class CommandReplyNotRecognisedException : DigiDeviceException
	{
		#region Constructors

		/// <summary>
		/// Initializes a new instance of the CommandReplyNotRecognisedException class.
		/// </summary>
		public CommandReplyNotRecognisedException() : base(Resources.CommandReplyNotRecognised) { }
		#endregion
	}

	/// <summary>
	/// Exception for method failure caused device connect issues.
	/// </summary>
	public class ConnectFailureException : DigiDeviceException
	{
		#region Constructors

		/// <summary>
		/// Initializes a new instance of the ConnectFailureException class.
		/// </summary>
		/// <param name="innerException">The exception that is the cause of the current ConnectFailureException.</param>
		public ConnectFailureException(Exception innerException) : base(Resources.ConnectFailure, innerException) { }

		#endregion
	}


	/// <summary>
	/// Exception for methods failure caused by closed connection.
	/// </summary>
	public class ConnectionClosedException : DigiDeviceException
	{
		#region Constructors

		/// <summary>
		/// Initializes a new instance of the ConnectionClosedException class.
		/// </summary>
		public ConnectionClosedException() : base(Resources.ConnectionClosed) { }

		#endregion
	}

	/// <summary>
	/// Exception for file size exceeded error.
	/// </summary>
	public class FileSizeExceededException : DigiDeviceException
	{
		#region Constructors

		/// <summary>
		/// Initializes a new instance of the FileSizeExceededException class.
		/// </summary>
		public FileSizeExceededException() : base(Resources.FileSizeExceeded) { }

		#endregion
	}

	/// <summary>
	/// Exception for unknown file system error.
	/// </summary>
	public class FileSystemUnknownException : DigiDeviceException
	{
		#region Constructors

		/// <summary>
		/// Initializes a new instance of the FileSystemUnknownException class.
		/// </summary>
		public FileSystemUnknownException() : base(Resources.FileSystemUnknown) { }
		#endregion
	}

	/// <summary>
	/// Exception for firmware file error.
	/// </summary>
	public class FirmwareFileException : DigiDeviceException
	{
		#region Constructors

		/// <summary>
		/// Initializes a new instance of the FirmwareFileException class.
		/// </summary>
		public FirmwareFileException(string message) : base(message) { }
		#endregion
	}

	/// <summary>
	/// Exception for memory full error.
	/// </summary>
	public class MemoryFullException : DigiDeviceException
	{
		#region Constructors

		/// <summary>
		/// Initializes a new instance of the MemoryFullException class.
		/// </summary>
		public MemoryFullException() : base(Resources.MemoryFull) { }

		/// <summary>
		/// Initializes a new instance of the MemoryFullException class.
		/// </summary>
		public MemoryFullException(int freeBlocks, long fileSize) : base(String.Format(Resources.MemoryNearlyFull, freeBlocks, fileSize / Protocol.Memory.BlockSize + 1)) { }

		#endregion
	}

	/// <summary>
	/// Exception for send failure error.
	/// </summary>
	public class SendFailureException : DigiDeviceException
	{
		#region Constructors

		/// <summary>
		/// Initializes a new instance of the SendFailureException class.
		/// </summary>
		public SendFailureException(Exception innerException) : base(Resources.SendFailure, innerException) {
		}
		#endregion
	}

	/// <summary>
	/// Exception for WIFI scan timeout error.
	/// </summary>
	public class WifiScanTimeoutException : DigiDeviceException
	{
		#region Constructors

		/// <summary>
		/// Initializes a new instance of the WifiScanTimeoutException class.
		/// </summary>
		public WifiScanTimeoutException() : base(Resources.WiFiScanTimeout) { }
		#endregion
	}

	#endregion

	#region SmartCardException

	/// <summary>
	/// Base exception for smart card related errors.
	/// </summary>
	public class SmartCardException : Exception
	{
		#region Constructors

		/// <summary>
		/// Initializes a new instance of the SmartCardException class with its message string set to String.Empty, its HRESULT set to COR_E_EXCEPTION, and its inner exception as a null reference.
		/// </summary>
		public SmartCardException() : base() { }

		#endregion

		#region Constructors

		/// <summary>
		/// Initializes a new instance of the SmartCardException class with its HRESULT set to COR_E_EXCEPTION.
		/// </summary>
		/// <param name="message">A message that describes the SmartCardException object.</param>
		public SmartCardException(string message) : base(message) { }
		#endregion

		#region Constructors

		/// <summary>
		/// Initializes a new instance of the SmartCardException class with the specified inner exception, the specified exception, and its HRESULT set to COR_E_EXCEPTION.
		/// </summary>
		/// <param name="message">A message that describes the SmartCardException object.</param>
		/// <param name="innerException">The exception that is the cause of the current SmartCardException.</param>
		public SmartCardException(string message, Exception innerException) : base(message, innerException) { }

		#endregion
	}

	/// <summary>
	/// Exception for reader not found error.
	/// </summary>
	public class ReaderNotFoundException : SmartCardException
	{
		#region Constructors

		/// <summary>
		/// Initializes a new instance of the ReaderNotFoundException class.
		/// </summary>
		public ReaderNotFoundException() : base(Resources.ReaderNotFound) { }
		#endregion
	}

	/// <summary>
	/// Exception for card removed error.
	/// </summary>
	public class CardRemovedException : SmartCardException
	{
		#region Constructors

		/// <summary>
		/// Initializes a new instance of the CardRemovedException class.
		/// </summary>
		public CardRemovedException() : base(Resources.CardRemoved) { }
		#endregion
	}

	/// <summary>
	/// Exception for card reading error.
	/// </summary>
	public class CardReadingException : SmartCardException
	{
		#region Constructors

		/// <summary>
		/// Initializes a new instance of the CardReadingException class.
		/// </summary>
		public CardReadingException(string message) : base(message) { }
		#endregion
	}

	/// <summary>
	/// Exception for protocol mismatch error.
	/// </summary>
	public class ProtocolMismatchException : SmartCardException
	{
		#region Constructors

		/// <summary>
		/// Initializes a new instance of the ProtocolMismatchException class.
		/// </summary>
		public ProtocolMismatchException() : base(Resources.ProtocolMismatch) { }
		#endregion
	}

	/// <summary>
	/// Exception for unresponsive card error.
	/// </summary>
	public class UnresponsiveCardException : SmartCardException
	{
		#region Constructors

		/// <summary>
		/// Initializes a new instance of the UnresponsiveCardException class.
		/// </summary>
		public UnresponsiveCardException() : base(Resources.UnresponsiveCard) { }
		#endregion
	}

	#endregion
}
