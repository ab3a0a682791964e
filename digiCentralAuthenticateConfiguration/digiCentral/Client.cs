using System;
using System.Net;
using System.Net.Sockets;
using digiCentralAuthenticateConfiguration.Properties;
using Valnenix.System;

namespace digiCentral
{
	internal class Client : IDisposable
	{

		private TcpClient client = null;
		private int defaultRequestTimeout;
		public int RequestTimeout { get; set; }
		private byte[] received;
		private int insertPos;
		private DateTime timeout;

		public string Hostname { get; set; }
		public int PortNumber { get; set; }
		public ProxyOptions UseProxy { get; set; }
		public string ProxyServer { get; set; }
		public int ProxyPortNumber { get; set; }
		public string ProxyUsername { get; set; }
		public string ProxyPassword { get; set; }

		public void Connect(string hostname, int portNumber)
		{
			// Get the standard request timeout value
			defaultRequestTimeout = digiCentralAuthenticateConfiguration.Properties.Settings.Default.digiCentralTimeout;
			RequestTimeout = defaultRequestTimeout;

			Hostname = hostname;
			PortNumber = portNumber;

			try
			{
				switch (UseProxy)
				{
					case ProxyOptions.SOCKS4:
						{
							ConnectSOCKS4();
							break;
						}
					case ProxyOptions.SOCKS5:
						{
							ConnectSOCKS5();
							break;
						}
					default:
						{
							IPAddress ip;
							if (IPAddress.TryParse(hostname, out ip))
							{
								client = new TcpClient(ip.AddressFamily);
								client.Connect(ip, portNumber);
							}
							else
							{
								IPAddress[] ips = Dns.GetHostAddresses(hostname);
								client = new TcpClient();
								client.Connect(ips, portNumber);
							}
							break;
						}
				}
			}
			catch (Exception ex)
			{
				throw new ConnectionFailureException(ex);
			}
		}

		private void ConnectSOCKS4()
		{
			IPAddress ip;
			if (IPAddress.TryParse(ProxyServer, out ip))
			{
				client = new TcpClient(ip.AddressFamily);
				client.Connect(ip, ProxyPortNumber);
			}
			else
			{
				IPAddress[] ips = Dns.GetHostAddresses(ProxyServer);
				client = new TcpClient();
				client.Connect(ips, ProxyPortNumber);
			}

			// Send SOCKS4 request
			ByteArray arr;
			{
				if (IPAddress.TryParse(Hostname, out ip))
				{
					arr = new ByteArray(8);
					arr[0] = 0x04;
					arr[1] = 0x01;  // connect to a TCP/IP port
					arr.SetRange(2, ByteArray.FromUInt16((ushort)PortNumber));  // port number to connect to
					arr.SetRange(4, ip.GetAddressBytes());  // IP of remote host
					arr.Append(ByteArray.FromIA5String(ProxyUsername));
					arr.Append(new byte[1]);
				}
				else
				{
					arr = new ByteArray(8);
					arr[0] = 0x04;
					arr[1] = 0x01;  // connect to a TCP/IP port
					arr.SetRange(2, ByteArray.FromUInt16((ushort)PortNumber));  // port number to connect to
					arr.SetRange(4, new byte[] { 0, 0, 0, 1 });  // this IP address means use the hostname
					arr.Append(ByteArray.FromIA5String(ProxyUsername));
					arr.Append(new byte[1]);
					arr.Append(ByteArray.FromIA5String(Hostname));
					arr.Append(new byte[1]);
				}
			}
			Send(arr.ToBytes(), 8);

			// Process response
			if (received[1] != 0x5A)
			{
				throw new ProxyConnectionFailureException(string.Format(Resources.ProxyConnectionFailed, received[1]));
			}
		}

		private void ConnectSOCKS5()
		{
			IPAddress ip;
			if (IPAddress.TryParse(ProxyServer, out ip))
			{
				client = new TcpClient(ip.AddressFamily);
				client.Connect(ip, ProxyPortNumber);
			}
			else
			{
				IPAddress[] ips = Dns.GetHostAddresses(ProxyServer);
				client = new TcpClient();
				client.Connect(ips, ProxyPortNumber);
			}

			// Send SOCKS5 request
			ByteArray arr;
			arr = new ByteArray(new byte[] { 0x05, 0x02, 0x00, 0x02 });
			Send(arr.ToBytes(), 2);

			// Process response
			if (received[1] == 0xFF)
			{
				throw new ProxyConnectionFailureException(Resources.ProxyAuthenticateFailed);
			}
			if (received[1] != 0x00)
			{
				if (received[1] == 0x02)
				{
					arr = new ByteArray(3 + ProxyUsername.Length + ProxyPassword.Length);
					arr[0] = 0x01;  // subnegotiation version
					arr[1] = (byte)ProxyUsername.Length;  // username length
					arr.SetRange(2, ByteArray.FromIA5String(ProxyUsername));
					arr[2 + ProxyUsername.Length] = (byte)ProxyPassword.Length;  // password length
					arr.SetRange(3 + ProxyUsername.Length, ByteArray.FromIA5String(ProxyPassword));
					Send(arr.ToBytes(), 2);

					// Process response
					if (received[1] != 0x00)
					{
						throw new ProxyConnectionFailureException(Resources.ProxyUsernamePasswordRejected);
					}
				}
				else
				{
					throw new ProxyConnectionFailureException(Resources.ProxyAuthenticateFailed);
				}
			}

			// connection request
			if (IPAddress.TryParse(Hostname, out ip))  // hostname is IP address
			{
				arr = new ByteArray(10);
				arr.SetRange(0, new byte[] { 0x05, 0x01, 0x00, 0x01 });  // request, un-used, hostname is IP address
				arr.SetRange(4, ip.GetAddressBytes());  // IP of remote host
				arr.SetRange(8, ByteArray.FromUInt16((ushort)PortNumber));  // TCP/IP port number of remote host
			}
			else
			{
				arr = new ByteArray(7 + Hostname.Length);
				arr.SetRange(0, new byte[] { 0x05, 0x01, 0x00, 0x03 });  // request, un-used, hostname is domain name
				arr[4] = (byte)Hostname.Length;
				arr.SetRange(5, ByteArray.FromIA5String(Hostname));  // hostname of remote host
				arr.SetRange(5 + Hostname.Length, ByteArray.FromUInt16((ushort)PortNumber));  // TCP/IP port number of remote host
			}
			Send(arr.ToBytes(), 4);

			// Process response
			if (received[1] != 0x00)
			{
				throw new ProxyConnectionFailureException(string.Format(Resources.ProxyConnectionFailed, received[1]));
			}
			switch (received[3])
			{
				case 0x01:  // IP version 4 (4 byte IP address + 2 byte port number)
					Receive(6);
					break;
				case 0x03:  // domain name (1 byte length + hostname + 2 byte port number)
					Receive(1);
					Receive(received[0] + 2);
					break;
				default:  // IP version 6 (16 byte IP address + 2 byte port number)
					Receive(18);
					break;
			}

		}

		public void Disconnect()
		{
			if (client != null)
			{
				if (client.Connected)
				{
					client.GetStream().Close();
				}
				client.Close();
			}
		}

		public void Dispose()
		{
			Disconnect();
		}

		public void AskAcknowledge()
		{
			Send(Instructions.Acknowledge.Ask, new byte[0]);
		}

		public void SetCardHost(byte[] data)
		{
			Send(0x44, data);
		}

		public void SetCardHostError(byte[] data)
		{
			Send(Instructions.Card.Available, data);
		}

		public void SetProxyServer(ProxyOptions useProxy, string hostname, int portNumber, string username, string password)
		{
			UseProxy = useProxy;
			ProxyServer = hostname;
			ProxyPortNumber = portNumber;
			ProxyUsername = username;
			ProxyPassword = password;
		}

		public event DataEventHandler DataSent;

		protected virtual void OnDataSent(DataEventArgs e)
		{
			DataEventHandler handler = DataSent;
			if (handler != null)
			{
				handler(this, e);
			}
		}

		public event DataEventHandler DataReceived;

		protected virtual void OnDataReceived(DataEventArgs e)
		{
			DataEventHandler handler = DataReceived;
			if (handler != null)
			{
				handler(this, e);
			}
		}

		public event ProgressEventHandler Progress;

		protected virtual void OnProgress(ProgressEventArgs e)
		{
			ProgressEventHandler handler = Progress;
			if (handler != null)
			{
				handler(this, e);
			}
		}

		public Socket Socket
		{
			get
			{
				try
				{
					return client.Client;
				}
				catch
				{
					return null;
				}
			}
		}

		private void Send(byte instruction, byte[] data)
		{
			byte[] arrLength = ByteArray.FromUInt16((ushort)data.Length);
			byte[] buffer = new byte[data.Length + 4 + 1];

			// create buffer
			buffer[0] = Packet.Header;
			buffer[1] = instruction;
			arrLength.CopyTo(buffer, 2);
			data.CopyTo(buffer, 4);
			buffer[buffer.Length - 1] = Packet.GetChecksum(buffer);

			// send the request and get the response
			client.GetStream().Write(buffer, 0, buffer.Length);
			OnDataSent(new DataEventArgs(buffer));
			System.Threading.Thread.Sleep(1);
			WaitForResponse();
		}

		private void Send(byte[] data, int receiveLength)
		{
			client.GetStream().Write(data, 0, data.Length);
			OnDataSent(new DataEventArgs(data));
			Receive(receiveLength);
		}

		private void Receive(int receiveLength)
		{
			NetworkStream ns = client.GetStream();
			byte[] buffer = new byte[receiveLength];
			DateTime responseTimeout = DateTime.Now.AddSeconds(digiCentralAuthenticateConfiguration.Properties.Settings.Default.ProxyTimeout);

			// Timeout outstanding if there is not enough acknowledgment info from the server
			int pointer = 0;
			while (true)
			{
				while (ns.DataAvailable)
				{
					buffer[pointer] = (byte)ns.ReadByte();
					pointer++;
					if (pointer == receiveLength)
					{
						break;
					}
					System.Threading.Thread.Sleep(1);
				}
				if (pointer == receiveLength)
				{
					break;
				}
				else if (DateTime.Now > responseTimeout)
				{
					throw new ProxyConnectionFailureException(Resources.ProxyNoResponse);
				}
				System.Threading.Thread.Sleep(1);
			}

			// Entire response has been received
			received = buffer;
			OnDataReceived(new DataEventArgs(received));
		}

		private void WaitForResponse()
		{

			// initialise
			insertPos = 0;
			received = new byte[4096];
			timeout = DateTime.Now.AddSeconds(RequestTimeout);

			// Timeout outstanding if there is no acknowledgment info from the server
			while (true)
			{
				try
				{
					if (client.GetStream().DataAvailable)
					{
						break;
					}
				}
				catch (Exception ex)
				{
					throw new SendFailureException(ex);
				}
				if (DateTime.Now > timeout)
				{
					throw new AcknowledgeTimeoutException();
				}
				System.Threading.Thread.Sleep(1);
			}

			// Wait for the response, if there is one
			ReadResponse();
		}

		private bool LocateHeader()
		{
			// Wait for the 2 byte header and message type byte, using up to the entire timeout period
			while (true)
			{
				if (client.GetStream().DataAvailable)
				{
					if ((byte)client.GetStream().ReadByte() == Packet.Header)
					{
						received[insertPos] = Packet.Header;
						insertPos += 1;
						return true;
					}
				}
				if (DateTime.Now > timeout)
				{
					throw new AcknowledgeTimeoutException();
				}
				System.Threading.Thread.Sleep(1);
			}
		}

		private bool LocateLength()
		{
			// Wait for the length field (total 4 bytes), using up to the entire time remaining
			while (true)
			{
				if (client.GetStream().DataAvailable)
				{
					int n = client.GetStream().Read(received, insertPos, received.Length - insertPos);
					insertPos += n;
				}
				if (insertPos >= 4)
				{
					return true;
				}
				if (DateTime.Now > timeout)
				{
					throw new AcknowledgeTimeoutException();
				}
				System.Threading.Thread.Sleep(1);
			}
		}

		private void ProcessReceived()
		{
			// Verify checksum
			OnDataReceived(new DataEventArgs(received));
			if (!Packet.CheckChecksum(received))
			{
				throw new ChecksumFailureException();
			}

			// Received acknowledgment response
			if (received[1] / 16 == Instructions.Groups.Acknowledge)
			{
				ReceiveAcknowledge();
			}
		}

		private void ReadResponse()
		{

			// Wait for the 2 byte header and message type byte, using up to the entire timeout period
			if (!LocateHeader())
			{
				// Timed out before receiving a response
				// Don't throw a time out exception because don't always expect a response to a get status command
				return;
			}

			// Wait for the length field (total 4 bytes), using up to the entire time remaining
			if (!LocateLength())
			{
				// Timed out before receiving a response
				// Don't throw a time out exception because don't always expect a response to a get status command
				return;
			}

			// Wait for the rest of the message, using up to the entire time remaining
			int totLength = 4 + (ByteArray.ToInt16(received, 2) & 0xFFFF) + 1;
			if (totLength > received.Length)
			{
				System.Array.Resize(ref received, totLength);
			}
			while (true)
			{
				if (client.GetStream().DataAvailable)
				{
					int n = client.GetStream().Read(received, insertPos, received.Length - insertPos);
					insertPos += n;
				}
				if (insertPos >= totLength)
				{
					System.Array.Resize(ref received, totLength);
					break;
				}
				if (DateTime.Now > timeout)
				{
					throw new AcknowledgeTimeoutException();
				}
				System.Threading.Thread.Sleep(1);
			}

			// Got the whole response
			ProcessReceived();
		}

		private void ReceiveAcknowledge()
		{
			switch (received[1])
			{
				case Instructions.Acknowledge.Error:
					ReceiveError();
					break;
				case Instructions.Acknowledge.Failure:
					throw new DigiCentralException(Resources.CommandNotRecognised);  // recognition unaccepted
				// Successful acknowledgement, data block has been transferred
				case Instructions.Acknowledge.OK:
				default:
					int contentLen = ByteArray.ToInt16(received, 2) & 0xFFFF;
					if (contentLen > 0)
					{
						Array.Copy(received, 4, received, 0, contentLen);
						Array.Resize(ref received, contentLen);
					}
					else
					{

						received = new byte[0];
					}
					break;
			}
		}

		private void ReceiveError()
		{
			int contentLen = ByteArray.ToInt16(received, 2) & 0xFFFF;

			if (contentLen == 0x002)
			{
				throw new DigiCentralException(string.Format(Resources.GeneralError, ByteArray.ToHexString(received, 4, 2)));
			}
			else if (contentLen > 0x002)
			{
				if ((received[4] == 0xD3 || received[4] == 0xD1) && received[5] == 0x00)
				{
					throw new UnauthorisedDeviceException(ByteArray.ToIA5String(received, 6, contentLen - 0x002));
				}

				throw new DigiCentralException(ByteArray.ToIA5String(received, 6, contentLen - 0x002));
			}
			else
			{
				throw new DigiCentralException(string.Format(Resources.GeneralError, 0));
			}
		}
	}
}
