/*
 * Provides typed views over a device's raw configuration block, with one class per device model,
 * each reading and writing fields at fixed byte offsets. Every property works directly on the
 * array held by the base class, so a setter's change shows up at once in what ToBytes returns.
 * Nested structures such as download profiles are created lazily as small views that share the
 * same array and remember an offset. Their setters copy the matching slice from the assigned
 * object's array and drop the cached view. The two XML-serializable classes round-trip the whole
 * block as a hex string, and digiDLeexConfiguration reads 0xFF bytes as per-field defaults.
 */
using System;
using System.Xml;
using System.Xml.Serialization;
using System.Xml.Schema;
using Valnenix.System;

namespace Valnenix.digiDevice
{
	public class DeviceConfiguration
	{
		/// <summary>
		/// Shared backing block for every subclass property and every nested view; subclasses index
		/// it at fixed offsets without checking its length, so a block shorter than the highest
		/// offset used throws IndexOutOfRangeException on access.
		/// </summary>
		internal byte[] data;
		
		/// <summary>
		/// Stores the caller's array itself, so later property writes are visible through that
		/// array too.
		/// </summary>
		internal DeviceConfiguration(byte[] data)
		{
			this.data = data;
		}
		
		/// <summary>
		/// Returns the live backing array, not a snapshot, so edits made after this call still
		/// reach the returned bytes.
		/// </summary>
		public byte[] ToBytes()
		{
			return data;
		}
	}
	
	/// <summary>
	/// Layout uses one byte per setting at offsets 0 to 7 and 9 to 14; offset 8 is not exposed by
	/// this class.
	/// </summary>
	public class digifobproConfiguration : DeviceConfiguration
	{
		internal digifobproConfiguration(byte[] data)
			: base(data)
		{
		}
		
		/// <summary>
		/// Bit converts from and to the raw byte by cast, so the whole byte holds the flag rather
		/// than a single bit.
		/// </summary>
		public Bit EnablePrinter
		{
			get { return (Bit)data[0]; }
			set { data[0] = (byte)value; }
		}
		
		public Bit EnableSpecial
		{
			get { return (Bit)data[1]; }
			set { data[1] = (byte)value; }
		}
		
		public byte LCDContrast
		{
			get { return data[2]; }
			set { data[2] = value; }
		}
		
		public byte PowerSave
		{
			get { return data[3]; }
			set { data[3] = value; }
		}
		
		public byte ConnectModeTimeout
		{
			get { return data[4]; }
			set { data[4] = value; }
		}
		
		public Bit EnableFirmwareUpgrade
		{
			get { return (Bit)data[5]; }
			set { data[5] = (byte)value; }
		}
		
		public byte TimeZone
		{
			get { return data[6]; }
			set { data[6] = value; }
		}
		
		public Bit POAIsBreak
		{
			// The same byte-wide flag at offset 7 is repeated in the digipostpro and digifob
			// layouts.
			get { return ((Bit)data[7]); }
			set { data[7] = ((byte)value); }
		}
		
		public AutoDeleteMode AutoDeleteMode
		{
			get { return (AutoDeleteMode)data[9]; }
			set { data[9] = (byte)value; }
		}
		
		public ShowOptions ShowOptions
		{
			get { return (ShowOptions)data[10]; }
			set { data[10] = (byte)value; }
		}
		
		public ExtendedOptions ExtendedOptions
		{
			get { return (ExtendedOptions)data[11]; }
			set { data[11] = (byte)value; }
		}
		
		public Bit EnableTelematics
		{
			get { return (Bit)data[12]; }
			set { data[12] = (byte)value; }
		}
		
		public Bit EnableModem
		{
			get { return (Bit)data[13]; }
			set { data[13] = (byte)value; }
		}
		
		public SinceLastDefault SinceLastDefault
		{
			get { return (SinceLastDefault)data[14]; }
			set { data[14] = (byte)value; }
		}
	}
	
	/// <summary>
	/// Uses a wider layout than the first-generation fob: grouped bit fields and multi-byte
	/// profiles live at offsets 16 to 71, and single settings sit at 17, 21, 25, 27 and 72 to 74.
	/// </summary>
	public class digifobpro2Configuration : DeviceConfiguration
	{
		/// <summary>
		/// Cached views over slices of data; each is created on first get and cleared whenever its
		/// property is assigned.
		/// </summary>
		private MassStorageControl massStorageControl;
		private DownloadControl downloadControl;
		private StandardDownloadProfile standardDownloadProfile;
		private SpecialDownloadProfile specialDownloadProfile0;
		private SpecialDownloadProfile specialDownloadProfile1;
		private SpecialDownloadProfile specialDownloadProfile2;
		private DateRange dateRange;
		
		internal digifobpro2Configuration(byte[] data)
			: base(data)
		{
		}
		
		public MassStorageControl MassStorageControl
		{
			get
			{
				// The view keeps a reference to the current array at offset 16, so flag changes
				// made through it land directly in this configuration.
				if (massStorageControl == null)
					massStorageControl = new MassStorageControl(ref data, 16);
				return massStorageControl;
			}
			set
			{
				// Clearing the cache forces the next get to build a fresh view rather than return
				// the one for the replaced contents.
				massStorageControl = null;
				// The assigned view's ToBytes returns its whole backing array, so the byte is read
				// from offset 16 of that array, which assumes the source uses the same layout.
				Array.Copy(value.ToBytes(), 16, data, 16, 1);
			}
		}
		
		public AutoDeleteMode AutoDeleteMode
		{
			get { return (AutoDeleteMode)data[17]; }
			set { data[17] = (byte)value; }
		}
		
		public NamingConvention NamingConvention
		{
			get
			{
				try
				{
					// NamingConventions is indexed by the stored byte; any exception from the
					// lookup, such as an index out of range, falls back to entry 0.
					return new NamingConventions()[data[21]];
				}
				catch
				{
					return new NamingConventions()[0];
				}
			}
			set
			{
				// Stores the convention's Index, which is truncated to a byte, so the getter can
				// look it up again.
				data[21] = (byte)value.Index;
			}
		}
		
		public DownloadControl DownloadControl
		{
			get
			{
				if (downloadControl == null)
					downloadControl = new DownloadControl(ref data, 24);
				return downloadControl;
			}
			set
			{
				downloadControl = null;
				// Only the single flag byte at offset 24 is copied; offset 25 holds a separate
				// setting.
				Array.Copy(value.ToBytes(), 24, data, 24, 1);
			}
		}
		
		public SinceLastDefaults SinceLastDefault
		{
			get { return (SinceLastDefaults)data[25]; }
			set { data[25] = (byte)value; }
		}
		
		public DownloadSpeed DownloadSpeed
		{
			get { return (DownloadSpeed)data[27]; }
			set { data[27] = (byte)value; }
		}
		
		public StandardDownloadProfile StandardDownloadProfile
		{
			get
			{
				if (standardDownloadProfile == null)
					standardDownloadProfile = new StandardDownloadProfile(ref data, 32);
				return standardDownloadProfile;
			}
			set
			{
				standardDownloadProfile = null;
				// Copies six bytes, offsets 32 to 37, which covers the Trep02 byte at 33 and the
				// four TREP bytes at 34 to 37.
				Array.Copy(value.ToBytes(), 32, data, 32, 6);
			}
		}
		
		public SpecialDownloadProfile SpecialDownloadProfile0
		{
			get
			{
				if (specialDownloadProfile0 == null)
					specialDownloadProfile0 = new SpecialDownloadProfile(ref data, 40);
				return specialDownloadProfile0;
			}
			set
			{
				specialDownloadProfile0 = null;
				// Each special profile occupies six bytes in an eight-byte slot: 40, 48 and 56 for
				// profiles 0, 1 and 2.
				Array.Copy(value.ToBytes(), 40, data, 40, 6);
			}
		}
		
		public SpecialDownloadProfile SpecialDownloadProfile1
		{
			get
			{
				if (specialDownloadProfile1 == null)
					specialDownloadProfile1 = new SpecialDownloadProfile(ref data, 48);
				return specialDownloadProfile1;
			}
			set
			{
				specialDownloadProfile1 = null;
				Array.Copy(value.ToBytes(), 48, data, 48, 6);
			}
		}
		
		public SpecialDownloadProfile SpecialDownloadProfile2
		{
			get
			{
				if (specialDownloadProfile2 == null)
					specialDownloadProfile2 = new SpecialDownloadProfile(ref data, 56);
				return specialDownloadProfile2;
			}
			set
			{
				specialDownloadProfile2 = null;
				Array.Copy(value.ToBytes(), 56, data, 56, 6);
			}
		}
		
		public DateRange DateRange
		{
			get
			{
				if (dateRange == null)
					dateRange = new DateRange(ref data, 64);
				return dateRange;
			}
			set
			{
				dateRange = null;
				// Copies both 4-byte TimeReal values, offsets 64 to 71.
				Array.Copy(value.ToBytes(), 64, data, 64, 8);
			}
		}
		
		/// <summary>
		/// Stored inverted in bit 7 of byte 72: a clear bit reads as true. For example, 0x85 reads
		/// false, and setting true turns it into 0x05.
		/// </summary>
		public Bit ShowFirstRun
		{
			get { return ((data[72] & 0x80) != 0x80); }
			// Only bit 7 changes; bits 0 to 6 of byte 72 are kept.
			set { data[72] = value ? (byte)(data[72] & ~0x80) : (byte)(data[72] | 0x80); }
		}
		
		/// <summary>
		/// CurrentLanguage and TimeZone sit right after the ShowFirstRun byte, at 73 and 74.
		/// </summary>
		public byte CurrentLanguage
		{
			get { return data[73]; }
			set { data[73] = value; }
		}
		
		public byte TimeZone
		{
			get { return data[74]; }
			set { data[74] = value; }
		}
	}
	
	/// <summary>
	/// Shares the first-generation offsets 9, 10, 11 and 14 with digifobproConfiguration but
	/// exposes only the download-related settings.
	/// </summary>
	public class digivuConfiguration : DeviceConfiguration
	{
		internal digivuConfiguration(byte[] data)
			: base(data)
		{
		}
		
		public AutoDeleteMode AutoDeleteMode
		{
			get { return (AutoDeleteMode)data[9]; }
			set { data[9] = (byte)value; }
		}
		
		public ShowOptions ShowOptions
		{
			get { return (ShowOptions)data[10]; }
			set { data[10] = (byte)value; }
		}
		
		public ExtendedOptions ExtendedOptions
		{
			get { return (ExtendedOptions)data[11]; }
			set { data[11] = (byte)value; }
		}
		
		public SinceLastDefault SinceLastDefault
		{
			get { return (SinceLastDefault)data[14]; }
			set { data[14] = (byte)value; }
		}
	}
	
	/// <summary>
	/// Same offsets and caching rules as digifobpro2Configuration, without the ShowFirstRun,
	/// language and time zone bytes at 72 to 74.
	/// </summary>
	public class digivu2Configuration : DeviceConfiguration
	{
		private MassStorageControl massStorageControl;
		private DownloadControl downloadControl;
		private StandardDownloadProfile standardDownloadProfile;
		private SpecialDownloadProfile specialDownloadProfile0;
		private SpecialDownloadProfile specialDownloadProfile1;
		private SpecialDownloadProfile specialDownloadProfile2;
		private DateRange dateRange;
		
		internal digivu2Configuration(byte[] data)
			: base(data)
		{
		}
		
		public MassStorageControl MassStorageControl
		{
			get
			{
				if (massStorageControl == null)
					massStorageControl = new MassStorageControl(ref data, 16);
				return massStorageControl;
			}
			set
			{
				massStorageControl = null;
				Array.Copy(value.ToBytes(), 16, data, 16, 1);
			}
		}
		
		public AutoDeleteMode AutoDeleteMode
		{
			get { return (AutoDeleteMode)data[17]; }
			set { data[17] = (byte)value; }
		}
		
		public NamingConvention NamingConvention
		{
			get
			{
				try
				{
					return new NamingConventions()[data[21]];
				}
				catch
				{
					return new NamingConventions()[0];
				}
			}
			set
			{
				data[21] = (byte)value.Index;
			}
		}
		
		public DownloadControl DownloadControl
		{
			get
			{
				if (downloadControl == null)
					downloadControl = new DownloadControl(ref data, 24);
				return downloadControl;
			}
			set
			{
				downloadControl = null;
				Array.Copy(value.ToBytes(), 24, data, 24, 1);
			}
		}
		
		public SinceLastDefaults SinceLastDefault
		{
			get { return (SinceLastDefaults)data[25]; }
			set { data[25] = (byte)value; }
		}
		
		public DownloadSpeed DownloadSpeed
		{
			get { return (DownloadSpeed)data[27]; }
			set { data[27] = (byte)value; }
		}
		
		public StandardDownloadProfile StandardDownloadProfile
		{
			get
			{
				if (standardDownloadProfile == null)
					standardDownloadProfile = new StandardDownloadProfile(ref data, 32);
				return standardDownloadProfile;
			}
			set
			{
				standardDownloadProfile = null;
				Array.Copy(value.ToBytes(), 32, data, 32, 6);
			}
		}
		
		public SpecialDownloadProfile SpecialDownloadProfile0
		{
			get
			{
				if (specialDownloadProfile0 == null)
					specialDownloadProfile0 = new SpecialDownloadProfile(ref data, 40);
				return specialDownloadProfile0;
			}
			set
			{
				specialDownloadProfile0 = null;
				Array.Copy(value.ToBytes(), 40, data, 40, 6);
			}
		}
		
		public SpecialDownloadProfile SpecialDownloadProfile1
		{
			get
			{
				if (specialDownloadProfile1 == null)
					specialDownloadProfile1 = new SpecialDownloadProfile(ref data, 48);
				return specialDownloadProfile1;
			}
			set
			{
				specialDownloadProfile1 = null;
				Array.Copy(value.ToBytes(), 48, data, 48, 6);
			}
		}
		
		public SpecialDownloadProfile SpecialDownloadProfile2
		{
			get
			{
				if (specialDownloadProfile2 == null)
					specialDownloadProfile2 = new SpecialDownloadProfile(ref data, 56);
				return specialDownloadProfile2;
			}
			set
			{
				specialDownloadProfile2 = null;
				Array.Copy(value.ToBytes(), 56, data, 56, 6);
			}
		}
		
		public DateRange DateRange
		{
			get
			{
				if (dateRange == null)
					dateRange = new DateRange(ref data, 64);
				return dateRange;
			}
			set
			{
				dateRange = null;
				Array.Copy(value.ToBytes(), 64, data, 64, 8);
			}
		}
	}
	
	/// <summary>
	/// Uses the first-generation layout; LCDColor at offset 8 is the byte the digifobpro layout
	/// leaves unused.
	/// </summary>
	public class digipostproConfiguration : DeviceConfiguration
	{
		internal digipostproConfiguration(byte[] data)
			: base(data)
		{
		}
		
		public byte LCDContrast
		{
			get { return data[2]; }
			set { data[2] = value; }
		}
		
		public byte TimeZone
		{
			get { return data[6]; }
			set { data[6] = value; }
		}
		
		public Bit POAIsBreak
		{
			get { return ((Bit)data[7]); }
			set { data[7] = ((byte)value); }
		}
		
		public byte LCDColor
		{
			get { return data[8]; }
			set { data[8] = value; }
		}
		
		public AutoDeleteMode AutoDeleteMode
		{
			get { return (AutoDeleteMode)data[9]; }
			set { data[9] = (byte)value; }
		}
		
		public ExtendedOptions ExtendedOptions
		{
			get { return (ExtendedOptions)data[11]; }
			set { data[11] = (byte)value; }
		}
	}
	
	/// <summary>
	/// Unlike the other models, its block packs flags into bits and round-trips as hex text for
	/// XML.
	/// </summary>
	[Serializable]
	public class digidlConfiguration : DeviceConfiguration, IXmlSerializable
	{
		/// <summary>
		/// Size of the block made by the parameterless constructor; blocks passed in or read from
		/// XML may have another length.
		/// </summary>
		static int maxSize = 16;
		
		/// <summary>
		/// Builds a 16-byte block with every byte zero, so all flags read false and all intervals
		/// read 0.
		/// </summary>
		digidlConfiguration()
			: this(new byte[maxSize])
		{
			for (int i = 0; i < maxSize; i++)
				data[i] = 0;
		}
		
		internal digidlConfiguration(byte[] data)
			: base(data)
		{
		}
		
		/// <summary>
		/// Three flags share byte 0 at bits 1, 2 and 3; clearing uses the inverse mask, so 0xFD
		/// drops only bit 1, and the other bits are kept.
		/// </summary>
		public Bit TachographModeLogging
		{
			get { return ((data[0] & 0x02) == 0x02); }
			set { data[0] = value ? (Byte)(data[0] | 0x02) : (Byte)(data[0] & 0xFD); }
		}
		
		public Bit DriverDecisionLogging
		{
			get { return ((data[0] & 0x04) == 0x04); }
			set { data[0] = value ? (Byte)(data[0] | 0x04) : (Byte)(data[0] & 0xFB); }
		}
		
		public Bit OdometerLogging
		{
			get { return ((data[0] & 0x08) == 0x08); }
			set { data[0] = value ? (Byte)(data[0] | 0x08) : (Byte)(data[0] & 0xF7); }
		}
		
		public byte TaskPollInterval
		{
			get { return data[1]; }
			set { data[1] = value; }
		}
		
		public byte WakeFromSleepInterval
		{
			get { return data[2]; }
			set { data[2] = value; }
		}
		
		public byte LogSendInterval
		{
			get { return data[3]; }
			set { data[3] = value; }
		}
		
		public byte CANAddress
		{
			get { return data[4]; }
			set { data[4] = value; }
		}
		
		public SinceLastDefault SinceLastDefault
		{
			get { return (SinceLastDefault)data[14]; }
			set { data[14] = (byte)value; }
		}
		
		#region IXmlSerializable members
		
		public XmlSchema GetSchema()
		{
			return null;
		}
		
		/// <summary>
		/// Replaces data with whatever the element's hex text decodes to, so the length follows the
		/// XML content rather than maxSize.
		/// </summary>
		public void ReadXml(XmlReader reader)
		{
			data = ByteArray.FromHexString(reader.ReadElementContentAsString());
		}
		
		/// <summary>
		/// Writes the whole block as hex text inside the element already opened by the serializer.
		/// </summary>
		public void WriteXml(XmlWriter writer)
		{
			writer.WriteString(ByteArray.ToHexString(data));
		}
		
		#endregion
	}

	
	public class digifobConfiguration : DeviceConfiguration
	{
		internal digifobConfiguration(byte[] data)
			: base(data)
		{
		}
		
		public byte TimeZone
		{
			get { return data[6]; }
			set { data[6] = value; }
		}
		
		public Bit POAIsBreak
		{
			get { return ((Bit)data[7]); }
			set { data[7] = ((byte)value); }
		}
		
		public AnalysisIncludes AnalysisIncludes
		{
			get { return (AnalysisIncludes)data[10]; }
			set { data[10] = (byte)value; }
		}
	}
	
	/// <summary>
	/// In this layout 0xFF means unset: most single-byte getters substitute a default when they
	/// read it, and setters store the given value as is.
	/// </summary>
	[Serializable]
	public class digiDLeexConfiguration : DeviceConfiguration, IXmlSerializable
	{
		/// <summary>
		/// Lazy views over parts of data; unlike the other models, they are built from the array
		/// alone, with no offset passed.
		/// </summary>
		private FeatureControl featureControl;
		private DataBundleControl dataControl;
		private SensorControl sensorControl;
		private FMSControl fmsControl;
		private IdleTimes idleTimes;
		
		static int maxSize = 104;
		
		/// <summary>
		/// Starts every one of the 104 bytes at 0xFF, so each getter returns its default until a
		/// value is written.
		/// </summary>
		digiDLeexConfiguration()
			:this(new byte[maxSize])
		{
			for (int i = 0; i < maxSize; i++)
				data[i] = 0xFF;
		}
		
		internal digiDLeexConfiguration(byte[] data)
			: base(data)
		{
		}
		
		public FeatureControl FeatureControl
		{
			get
			{
				if (featureControl == null)
					featureControl = new FeatureControl(ref data);
				return featureControl;
			}
			set
			{
				featureControl = null;
				// Copies the two bytes at offsets 0 and 1 from the assigned view's array.
				Array.Copy(value.ToBytes(), 0, data, 0, 2);
			}
		}
		
		public ClockSource ClockSource
		{
			get
			{
				// 0xFF and ClockSource.Default map to each other in both directions, so Default
				// round-trips through the byte.
				if (data[8] == 0xFF)
					return digiDevice.ClockSource.Default;
				else
					return (ClockSource)data[8];
			}
			set
			{
				if (value == digiDevice.ClockSource.Default)
					data[8] = 0xFF;
				else
					data[8] = (byte)value;
			}
		}
		
		public byte TaskPollInterval
		{
			get
			{
				// Writing 255 is the same as unsetting: it reads back as the default 6.
				if (data[9] == 0xFF)
					return 6;
				else
					return data[9];
			}
			set
			{
				data[9] = value;
			}
		}
		
		public byte IdleTimeBeforeSleep
		{
			get
			{
				if (data[10] == 0xFF)
					return 3;
				else
					return data[10];
			}
			set
			{
				data[10] = value;
			}
		}
		
		public byte WakeFromSleepInterval
		{
			get
			{
				if (data[11] == 0xFF)
					return 12;
				else
					return data[11];
			}
			set
			{
				data[11] = value;
			}
		}
		
		public RegistrationSource RegistrationSource
		{
			// Handled like ClockSource: Default is stored as 0xFF, and 0xFF reads as Default.
			get
			{
				if (data[12] == 0xFF)
					return digiDevice.RegistrationSource.Default;
				else
					return (RegistrationSource)data[12];
			}
			set
			{
				if (value == digiDevice.RegistrationSource.Default)
					data[12] = 0xFF;
				else
					data[12] = (byte)value;
			}
		}
		
		public DataBundleControl DataBundleControl
		{
			get
			{
				if (dataControl == null)
					dataControl = new DataBundleControl(ref data);
				return dataControl;
			}
			set
			{
				dataControl = null;
				// Two bytes, offsets 16 and 17, followed by the threshold and delay bytes at 18
				// and 19.
				Array.Copy(value.ToBytes(), 16, data, 16, 2);
			}
		}
		
		public byte DataBundleThreshold
		{
			get
			{
				if (data[18] == 0xFF)
					return 128;
				else
					return data[18];
			}
			set
			{
				data[18] = value;
			}
		}
		
		public byte DataBundleDelay
		{
			get
			{
				if (data[19] == 0xFF)
					return 6;
				else
					return data[19];
			}
			set
			{
				data[19] = value;
			}
		}
		
		/// <summary>
		/// Byte 24 packs three 2-bit sources: bits 7-6 for download, 5-4 for mode and 3-2 for
		/// driver decision support, with bits 1-0 untouched.
		/// </summary>
		public TachographSource TachographDownloadSource
		{
			get
			{
				return (TachographSource)((data[24] & 0xC0)>>6);
			}
			set
			{
				// Clears bits 7-6 before OR-ing in the new value; for example, 0xFF with value 2
				// becomes 0x3F, then 0x3F | 0x80 = 0xBF.
				data[24] &= 0x3F;
				// Only values 0 to 3 fit. A larger value shifted left spills into neighbouring
				// bits or is cut off by the byte cast.
				data[24] |= (byte)(((byte)value) << 6);
			}
		}
		
		public TachographSource TachographModeSource
		{
			get
			{
				// 0x30 masks bits 5-4, and the shift by 4 brings them down to the 0 to 3 range.
				return (TachographSource)((data[24] & 0x30) >> 4);
			}
			set
			{
				data[24] &= 0xCF;
				data[24] |= (byte)(((byte)value) << 4);
			}
		}

		public TachographSource DriverDecisionSupportSource
		{
			get
			{
				// 0x0C masks bits 3-2, and the shift by 2 brings them down to the 0 to 3 range.
				return (TachographSource)((data[24] & 0x0C) >> 2);
			}
			set
			{
				data[24] &= 0xF3;
				data[24] |= (byte)(((byte)value) << 2);
			}
		}
		
		/// <summary>
		/// Raw byte at 25 with no 0xFF default, so an unwritten block casts 0xFF to
		/// SinceLastDefaults.
		/// </summary>
		public SinceLastDefaults SinceLastDefault
		{
			get { return (SinceLastDefaults)data[25]; }
			set { data[25] = (byte)value; }
		}
		
		public byte DDSPollInterval
		{
			get
			{
				if (data[26] == 0xFF)
					return 2;
				else
					return data[26];
			}
			set
			{
				data[26] = value;
			}
		}
		
		public byte CANAddress
		{
			get
			{
				// The default 0xFB is returned only when the byte is 0xFF; the setter can still
				// store 0xFF, which then reads back as 0xFB.
				if (data[27] == 0xFF)
					return 0xFB;
				else
					return data[27];
			}
			set
			{
				data[27] = value;
			}
		}
		
		public SensorControl SensorControl
		{
			get
			{
				if (sensorControl == null)
					sensorControl = new SensorControl(ref data);
				return sensorControl;
			}
			set
			{
				sensorControl = null;
				// Two bytes at offsets 32 and 33; the per-channel sampling intervals follow at 34
				// to 36.
				Array.Copy(value.ToBytes(), 32, data, 32, 2);
			}
		}
		
		public byte Analogue0SamplingInterval
		{
			get
			{
				if (data[34] == 0xFF)
					return 5;
				else
					return data[34];
			}
			set
			{
				data[34] = value;
			}
		}
		
		public byte Analogue1SamplingInterval
		{
			get
			{
				if (data[35] == 0xFF)
					return 5;
				else
					return data[35];
			}
			set
			{
				data[35] = value;
			}
		}
		
		public byte AccelerometerSamplingInterval
		{
			get
			{
				if (data[36] == 0xFF)
					return 5;
				else
					return data[36];
			}
			set
			{
				data[36] = value;
			}
		}
		
		/// <summary>
		/// Thresholds are 16-bit little-endian values at 48 to 55. Only the Low getters map the
		/// unset 0xFFFF to 0; the High getters return 65535 as is.
		/// </summary>
		public ushort Analogue0ThresholdLow
		{
			get
			{
				ushort value = LittleEndianToUInt16(data, 48);
				if (value == 0xFFFF)
					return 0;
				else
					return value;
			}
			set
			{
				Array.Copy(LittleEndianFromUInt16(value), 0, data, 48, 2);
			}
		}
		
		public ushort Analogue0ThresholdHigh
		{
			get
			{
				return LittleEndianToUInt16(data, 50);
			}
			set
			{
				Array.Copy(LittleEndianFromUInt16(value), 0, data, 50, 2);
			}
		}
		
		public ushort Analogue1ThresholdLow
		{
			get
			{
				ushort value = LittleEndianToUInt16(data, 52);
				if (value == 0xFFFF)
					return 0;
				else
					return value;
			}
			set
			{
				Array.Copy(LittleEndianFromUInt16(value), 0, data, 52, 2);
			}
		}
		
		public ushort Analogue1ThresholdHigh
		{
			get
			{
				return LittleEndianToUInt16(data, 54);
			}
			set
			{
				Array.Copy(LittleEndianFromUInt16(value), 0, data, 54, 2);
			}
		}
		
		public byte Analogue0Interval
		{
			get
			{
				if (data[56] == 0xFF)
					return 6;
				else
					return data[56];
			}
			set
			{
				data[56] = value;
			}
		}
		
		public byte Analogue1Interval
		{
			get
			{
				if (data[57] == 0xFF)
					return 6;
				else
					return data[57];
			}
			set
			{
				data[57] = value;
			}
		}
		
		/// <summary>
		/// Raw 16-bit value at offsets 58 and 59 with no default substitution, so an unwritten
		/// block reads 65535.
		/// </summary>
		public ushort AccelerometerThreshold
		{
			get
			{
				return LittleEndianToUInt16(data, 58);
			}
			set
			{
				Array.Copy(LittleEndianFromUInt16(value), 0, data, 58, 2);
			}
		}
		
		public FMSControl FMSControl
		{
			get
			{
				if (fmsControl == null)
					fmsControl = new FMSControl(ref data);
				return fmsControl;
			}
			set
			{
				fmsControl = null;
				Array.Copy(value.ToBytes(), 64, data, 64, 1);
			}
		}
		
		public byte InJourneyPollInterval
		{
			get
			{
				if (data[65] == 0xFF)
					return 6;
				else
					return data[65];
			}
			set
			{
				data[65] = value;
			}
		}
		
		/// <summary>
		/// Byte 66 holds a divisor: the rate is 2,000,000 / (n + 1). For example, n = 7 gives
		/// 250000, which is also the default returned for 0xFF.
		/// </summary>
		public uint FMSBaudRate
		{
			get
			{
				if (data[66] == 0xFF)
					return 250000;
				else
					return (uint)(2000000 / (data[66] + 1));
			}
			set
			{
				// Integer division truncates: setting 300000 gives 2000000 / 300000 = 6, minus 1 =
				// 5, which reads back as 333333. Setting 0 throws DivideByZeroException.
				data[66] = (byte)((2000000 / value) - 1);
			}
		}
		
		public IdleTimes IdleTimes
		{
			get
			{
				if (idleTimes == null)
					idleTimes = new IdleTimes(ref data);
				return idleTimes;
			}
			set
			{
				idleTimes = null;
				// Only byte 72 is copied; the engine load threshold follows at 73.
				Array.Copy(value.ToBytes(), 72, data, 72, 1);
			}
		}
		
		public byte HighEngineLoadThreshold
		{
			get
			{
				if (data[73] == 0xFF)
					return 90;
				else
					return data[73];
			}
			set
			{
				data[73] = value;
			}
		}
		
		/// <summary>
		/// The stored 16-bit count is divided by 92.16 and rounded to the nearest quarter. For
		/// example, raw 138 gives 1.4974, times 4 is 5.99, which rounds to 6, giving 1.5.
		/// </summary>
		public decimal HeavyBrakingThreshold
		{
			get
			{
				ushort value = LittleEndianToUInt16(data, 74);
				if (value == 0xFFFF)
					return 1.5M;
				else
					return Math.Round(((decimal)value / 92.16M) * 4, MidpointRounding.AwayFromZero) / 4;
			}
			set
			{
				// The reverse scaling rounds to whole counts: 1.5 × 92.16 = 138.24, stored as 138.
				// A product outside 0 to 65535, roughly above 711.1, makes the decimal-to-ushort
				// cast throw OverflowException.
				Array.Copy(LittleEndianFromUInt16((ushort)Math.Round(value * 92.16M, 0, MidpointRounding.AwayFromZero)), 0, data, 74, 2);
			}
		}

		/// <summary>
		/// Same scaling and quarter rounding as HeavyBrakingThreshold, stored at offsets 76 and 77.
		/// </summary>
		public decimal HeavyAccelerationThreshold
		{
			get
			{
				ushort value = LittleEndianToUInt16(data, 76);
				if (value == 0xFFFF)
					return 1.5M;
				else
					return Math.Round(((decimal)value / 92.16M) * 4, MidpointRounding.AwayFromZero) / 4;
			}
			set
			{
				Array.Copy(LittleEndianFromUInt16((ushort)Math.Round(value * 92.16M, 0, MidpointRounding.AwayFromZero)), 0, data, 76, 2);
			}
		}

		#region IXmlSerializable members
		
		public XmlSchema GetSchema()
		{
			return null;
		}
		
		public void ReadXml(XmlReader reader)
		{
			data = ByteArray.FromHexString(reader.ReadElementContentAsString());
		}
		
		public void WriteXml(XmlWriter writer)
		{
			writer.WriteString(ByteArray.ToHexString(data));
		}
		
		#endregion

		/// <summary>
		/// Low byte first: bytes 0x8A, 0x00 give 0x8A + 0x00 × 256 = 138. Reads two bytes from
		/// startIndex without a bounds check of its own.
		/// </summary>
		ushort LittleEndianToUInt16(byte[] value, int startIndex)
		{
			return (ushort)(value[startIndex] + value[startIndex + 1] * 0x0100);
		}

		/// <summary>
		/// Returns a new two-byte array, low byte first, which callers copy into place.
		/// </summary>
		byte[] LittleEndianFromUInt16(ushort value)
		{
			return new byte[] { (byte)(value & 0x00FF), (byte)((value & 0xFF00) >> 8) };
		}

	}

	/// <summary>
	/// View of one flag byte at a given offset; Enabled is bit 7 and NewFilesOnly is bit 6, and the
	/// other bits are kept on writes.
	/// </summary>
	public class MassStorageControl
	{
		private byte[] data;
		private int index;
		
		internal MassStorageControl(ref byte[] data, int index)
		{
			// Holds the array reference current at construction, so writes go straight into the
			// owning configuration's block.
			this.data = data;
			this.index = index;
		}
		
		public Bit Enabled
		{
			get { return ((data[index] & 0x80) == 0x80); }
			set { data[index] = value ? (Byte)(data[index] | 0x80) : (Byte)(data[index] & 0x7F); }
		}
		
		public Bit NewFilesOnly
		{
			get { return ((data[index] & 0x40) == 0x40); }
			set { data[index] = value ? (Byte)(data[index] | 0x40) : (Byte)(data[index] & 0xBF); }
		}
		
		/// <summary>
		/// Returns the whole shared array rather than the single byte, which is why owners copy
		/// from the view's own offset.
		/// </summary>
		public byte[] ToBytes()
		{
			return data;
		}
	}
	
	/// <summary>
	/// Three flags in one byte: Standard is bit 7, Special bit 6 and DriverCard bit 5. Each setter
	/// changes only its own bit.
	/// </summary>
	public class DownloadControl
	{
		private byte[] data;
		private int index;
		
		internal DownloadControl(ref byte[] data, int index)
		{
			this.data = data;
			this.index = index;
		}
		
		public Bit Standard
		{
			get { return ((data[index] & 0x80) == 0x80); }
			set { data[index] = value ? (Byte)(data[index] | 0x80) : (Byte)(data[index] & 0x7F); }
		}
		
		public Bit Special
		{
			get { return ((data[index] & 0x40) == 0x40); }
			set { data[index] = value ? (Byte)(data[index] | 0x40) : (Byte)(data[index] & 0xBF); }
		}
		
		public Bit DriverCard
		{
			get { return ((data[index] & 0x20) == 0x20); }
			set { data[index] = value ? (Byte)(data[index] | 0x20) : (Byte)(data[index] & 0xDF); }
		}
		
		public byte[] ToBytes()
		{
			return data;
		}
	}
	
	/// <summary>
	/// Six-byte slice: offset +1 holds Trep02 and +2 to +5 hold four TREP bytes; the byte at +0 is
	/// not exposed here.
	/// </summary>
	public class StandardDownloadProfile
	{
		private byte[] data;
		private int index;
		
		internal StandardDownloadProfile(ref byte[] data, int index)
		{
			this.data = data;
			this.index = index;
		}
		
		public VUDownloadOptions.TREP02 Trep02
		{
			get { return (VUDownloadOptions.TREP02)data[index + 1]; }
			set { data[index + 1] = (byte)value; }
		}
		
		public byte[] TREPs
		{
			get { return ByteArray.Subbyte(data, index + 2, 4); }
			// Copies exactly four bytes from the start of value; a shorter array makes Array.Copy
			// throw.
			set { Array.Copy(value, 0, data, index + 2, 4); }
		}
		
		public byte[] ToBytes()
		{
			return data;
		}
	}
	
	/// <summary>
	/// Six-byte slice: +0 is the manufacturer code, +1 is not exposed, and +2 to +5 are the four
	/// TREP bytes.
	/// </summary>
	public class SpecialDownloadProfile
	{
		private byte[] data;
		private int index;
		
		internal SpecialDownloadProfile(ref byte[] data, int index)
		{
			this.data = data;
			this.index = index;
		}
		
		public ManufacturerCode ManufacturerCode
		{
			get { return (ManufacturerCode)data[index]; }
			set { data[index] = (byte)value; }
		}
		
		public byte[] TREPs
		{
			get { return ByteArray.Subbyte(data, index + 2, 4); }
			set { Array.Copy(value, 0, data, index + 2, 4); }
		}
		
		public byte[] ToBytes()
		{
			return data;
		}
	}
	
	/// <summary>
	/// Eight-byte slice holding two 4-byte TimeReal values, Start at +0 and End at +4, converted by
	/// ByteArray helpers.
	/// </summary>
	public class DateRange
	{
		private byte[] data;
		private int index;
		
		internal DateRange(ref byte[] data, int index)
		{
			this.data = data;
			this.index = index;
		}
		
		public TimeReal Start
		{
			get { return ByteArray.ToTimeReal(data, index); }
			// Copies four bytes of the converted value, so Start never overwrites End.
			set { Array.Copy(ByteArray.FromTimeReal(value), 0, data, index, 4); }
		}
		
		public TimeReal End
		{
			get { return ByteArray.ToTimeReal(data, index + 4); }
			set { Array.Copy(ByteArray.FromTimeReal(value), 0, data, index + 4, 4); }
		}
		
		public byte[] ToBytes()
		{
			return data;
		}
	}
}
