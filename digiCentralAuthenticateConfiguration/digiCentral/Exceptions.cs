/*
 * Defines the errors of the digiCentral link: one base type and seven subclasses, so catching
 * DigiCentralException catches all of them. Five of them take a fixed message from the resources,
 * while ProxyConnectionFailure and UnauthorisedDevice carry the caller's text.
 */
using System;
using digiCentralAuthenticateConfiguration.Properties;

namespace digiCentral
{
	public class DigiCentralException : ApplicationException
	{
		public DigiCentralException()
		{
		}
		public DigiCentralException(string message) : base(message)
		{
		}
		public DigiCentralException(string message, Exception innerException) : base(message, innerException)
		{
		}
	}

	public class AcknowledgeTimeoutException : DigiCentralException
	{
		public AcknowledgeTimeoutException() : base(Resources.AcknowledgeTimeout)
		{
		}
	}

	public class ChecksumFailureException : DigiCentralException
	{
		public ChecksumFailureException() : base(Resources.ChecksumFailure)
		{
		}
	}

	public class CompanyCardDetailsIncorrectException : DigiCentralException
	{
		public CompanyCardDetailsIncorrectException() : base(Resources.CompanyCardDetailsIncorrect)
		{
		}
	}

	public class ConnectionFailureException : DigiCentralException
	{
		/// <summary>
		/// Client.Connect wraps whatever its connection attempt throws in this type, so a proxy
		/// refusal arrives as its inner exception.
		/// </summary>
		public ConnectionFailureException(Exception innerException) : base(Resources.digiCentralConnectionFailed, innerException)
		{
		}
	}

	public class ProxyConnectionFailureException : DigiCentralException
	{
		public ProxyConnectionFailureException(string message) : base(message)
		{
		}
	}

	public class SendFailureException : DigiCentralException
	{
		public SendFailureException(Exception innerException) : base(Resources.SendFailure, innerException)
		{
		}
	}

	/// <summary>
	/// Client raises it when an error reply's content starts with 0xD3 or 0xD1 followed by 0x00,
	/// using the server's text as the message.
	/// </summary>
	public class UnauthorisedDeviceException : DigiCentralException
	{
		public UnauthorisedDeviceException(string message) : base(message)
		{
		}
	}
}
