using System;
using Valnenix.Files;
using Valnenix.System;

namespace Valnenix.digiDevice
{
	/// <summary>
	/// Event data for a device change notification.
	/// </summary>
	public class DeviceChangeEventArgs : EventArgs
	{
		#region Constructors

		/// <summary>
		/// Initializes a new instance of the DeviceChangeEventArgs class.
		/// </summary>
		/// <param name="direction">The direction of the change.</param>
		/// <param name="deviceType">The type of the device.</param>
		public DeviceChangeEventArgs(int direction, uint deviceType)
		{
			this.Direction = direction;
			this.DeviceType = deviceType;
		}

		#endregion

		#region Public Properties		

		/// <summary>
		/// Gets or sets the direction of the change.
		/// </summary>
		public int Direction { get; set; }

		/// <summary>
		/// Gets or sets the type of the device.
		/// </summary>
		public uint DeviceType { get; set; }

		#endregion
	}

    /// <summary>
    /// Event data for a low battery notification.
    /// </summary>
    public class BatteryLowEventArgs : EventArgs
    {
        #region Constructors

        /// <summary>
        /// Initializes a new instance of the BatteryLowEventArgs class.
        /// </summary>
        /// <param name="device">The device with low battery.</param>
        public BatteryLowEventArgs(Device device)
        {
            this.Device = device;
        }

        #endregion

        #region Public Properties	

        /// <summary>
        /// Gets a device object.
        /// </summary>
        public Device Device { get; private set; }

        #endregion
    }

	/// <summary>
	/// Event data for the CardReaderConnection event
	/// </summary>
	public class CardReaderConnectionEventArgs : EventArgs
	{
		#region Constructors

		/// <summary>
		/// Initializes a new instance of the CardReaderConnectionEventArgs class.
		/// </summary>
		/// <param name="cardReader">The CardReader object of the event.</param>
		public CardReaderConnectionEventArgs(CardReader cardReader)
		{
			this.CardReader = cardReader;
		}

		#endregion

		#region Public Properties	
		/// <summary>
		/// Gets a CardReader object.
		/// </summary>
		public CardReader CardReader { get; private set; }

		#endregion
	}

	/// <summary>
	/// Event data for the ReadProgress event
	/// </summary>
	public class CardReadProgressEventArgs : EventArgs
	{
		#region Constructors

		/// <summary>
		/// Initializes a new instance of the CardReadProgressEventArgs class.
		/// </summary>
		/// <param name="status">The current process.</param>
		/// <param name="minimum">The progress' minimum.</param>
		/// <param name="maximum">The progress' maximum.</param>
		/// <param name="value">The progress' value.</param>
		public CardReadProgressEventArgs(string status, int minimum, int maximum, int value)
		{
			this.Status = status;
			this.Minimum = minimum;
			this.Maximum = maximum;
			this.Value = value;
		}

		#endregion

		#region Public Properties		

		/// <summary>
		/// Gets the current process.
		/// </summary>
		public string Status { get; internal set; }

		/// <summary>
		/// Gets the progress' minimum.
		/// </summary>
		public int Minimum { get; private set; }

		/// <summary>
		/// Gets the progress' maximum.
		/// </summary>
		public int Maximum { get; internal set; }

		/// <summary>
		/// Gets the progress' value.
		/// </summary>
		public int Value { get; internal set; }

		#endregion
	}

	/// <summary>
	/// Event data for the DataAcknowledge, DataReceive and DataSend events
	/// </summary>
	public class DataEventArgs : EventArgs
	{
		#region Constructors

		/// <summary>
		/// Initializes a new instance of the DataEventArgs class.
		/// </summary>
		/// <param name="data">The data of the event.</param>
		public DataEventArgs(byte[] data)
		{
			this.Data = data;
		}

		#endregion

		#region Public Properties		

		/// <summary>
		/// Gets the data of packet.
		/// </summary>
		public byte[] Data { get; private set; }

		#endregion
	}

	/// <summary>
	/// Event data for the DeviceConnection event
	/// </summary>
	public class DeviceConnectionEventArgs : EventArgs
	{
		#region Constructors

		/// <summary>
		/// Initializes a new instance of the DeviceConnectionEventArgs class.
		/// </summary>
		/// <param name="device">The connected device.</param>
		public DeviceConnectionEventArgs(Device device)
		{
			this.Device = device;
		}

		#endregion

		#region Public Properties		

		/// <summary>
		/// Gets a Device object.
		/// </summary>
		public Device Device { get; private set; }

		#endregion
	}

	/// <summary>
	/// Event data for the FileReadProgress event
	/// </summary>
	public class FileProgressEventArgs : EventArgs
	{
		#region Constructors

		/// <summary>
		/// Initializes a new instance of the FileProgressEventArgs class.
		/// </summary>
		/// <param name="minimum">The progress' minimum.</param>
		/// <param name="maximum">The progress' maximum.</param>
		/// <param name="value">The progress' value.</param>
		public FileProgressEventArgs(int minimum, int maximum, int value)
		{
			this.Minimum = minimum;
			this.Maximum = maximum;
			this.Value = value;
		}

		#endregion

		#region Public Properties		

		/// <summary>
		/// Gets the progress' maximum.
		/// </summary>
		public int Maximum { get; private set; }

		/// <summary>
		/// Gets the progress' minimum.
		/// </summary>
		public int Minimum { get; private set; }

		/// <summary>
		/// Gets the progress' value.
		/// </summary>
		public int Value { get; private set; }

		#endregion
	}

}
