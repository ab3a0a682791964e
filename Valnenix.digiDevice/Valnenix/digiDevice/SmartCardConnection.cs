/*
 * Answers device protocol commands from a local smart card reader. ExecuteCommand reads the
 * instruction byte of each request and maps every supported instruction to a SmartCard call,
 * opening the card connection on first use.
 */
using System;
using System.Threading;
using Valnenix.System;

namespace Valnenix.digiDevice
{
	internal class SmartCardConnection : ConnectionBase
	{
		#region Variables

		private SmartCard smartCard;

		#endregion

		#region Constructors

		public SmartCardConnection(string connectionPath)
			: base(connectionPath)
		{
			this.smartCard = new SmartCard(connectionPath);
		}

		#endregion

		#region Public Methods

		public override bool Connect()
		{
			// No link is opened here; the card is connected lazily by the Command and Reset
			// instructions.
			this.Disconnect();
			return true;
		}

		public override void Disconnect()
		{
			base.Disconnect();
			this.smartCard.Disconnect();
		}

		public override byte[] ExecuteCommand(byte[] data)
		{
			this.LastCommandTime = DateTime.Now;
			// Byte 1 of the request is the instruction. Unrecognized instructions fall through and
			// return null.
			var command = data[1];

			switch (command)
			{
				case Protocol.Instructions.Acknowledge.Ask:
					if (!this.smartCard.IsAvailable())
					{
						// Each failed availability check costs a one-second pause before
						// AcknowledgeTimeoutException is thrown.
						Thread.Sleep(1000);
						throw new AcknowledgeTimeoutException();
					}
					return new byte[0];
				case Protocol.Instructions.Card.IsCardInserted:
					return new byte[] { (byte)(Bit)this.smartCard.IsCardInserted() };
				case Protocol.Instructions.Card.Command:
					if (!this.smartCard.IsConnected())
					{
						this.smartCard.Connect();
					}
					// Command requests carry a 16-bit length in bytes 2–3, with the card command
					// starting at byte 4.
					int commandLength = ByteArray.ToUInt16(data, 2);
					return this.smartCard.Transmit(ByteArray.Subbyte(data, 4, commandLength));
				case Protocol.Instructions.Card.Reset:
					if (!this.smartCard.IsConnected())
					{
						this.smartCard.Connect();
					}
					// Reset answers with the card's status and does not reconnect an already
					// connected card.
					return this.smartCard.Status();
			}

			return null;
		}

		#endregion

		#region Public Properties	

		public override int DefaultRequestTimeout
		{
			get
			{
				return 1;
			}
		}

		#endregion
	}
}
