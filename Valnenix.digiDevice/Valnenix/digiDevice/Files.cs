/*
 * Turns raw byte records into file-directory and download-log items, and wraps them in enumerable
 * lists. Each item constructor splits its status/type input, then chooses a layout for the name
 * bytes from the Type to fill the name, identification, TREPs and days-of-activity fields.
 * DirectoryListItems gets its whole list and its archiving count from a refresh delegate, both
 * when it is built and on each Refresh. LastDownloadItems and DownloadLogItems keep a local list
 * and also pass add and clear calls to delegates from their creator, so the local copy and the
 * delegate's target change together.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Valnenix.Files;
using Valnenix.System;

namespace Valnenix.digiDevice
{
	/// <summary>
	/// A single item of a DirectoryList which holds all the informations about a file.
	/// </summary>
	public class DirectoryListItem
	{
		#region Variables

		private string name = "";
		private byte contents = 0;
		private string identification = "";

		#endregion

		#region Constructors

		public DirectoryListItem(byte fileID, byte statustype, uint length, TimeReal downloadDate, byte[] name)
		{
			this.FileID = fileID;
			// The low nibble gives the type and the high nibble gives the status, so 0x23 gives
			// Type 3 and Status 0x20.
			this.Type = (Types)(statustype & 0x0F);
			this.Status = (Status)(statustype & 0xF0);
			this.Length = (int)length;
			this.DownloadDate = downloadDate;
			Encoding enc = Encoding.GetEncoding("iso-8859-1");

			switch (this.Type)
			{
				case Types.DriversCardApplication:
				case Types.CompanyCardApplication:
					// A nonzero byte 15 selects the layout with a 14-byte identification and a
					// 41-byte name from offset 15. Otherwise the identification is 16 bytes and
					// the name is the 40 bytes from 16, decoded as Latin-1 and cut at the first
					// null.
					if (name[15] > 0)
					{
						this.identification = ByteArray.ToIA5String(name, 0, 14);
						this.name = ByteArray.ToString(name, 15, 41);
					}
					else
					{
						this.identification = ByteArray.ToIA5String(name, 0, 16);
						this.name = TrimFromNullChar(enc.GetString(ByteArray.Subbyte(name, 16, 40)));
					}
					break;
				case Types.WorkshopCardApplication:
					// When byte 13 is nonzero, it is moved to the front and followed by bytes 0–12
					// to form the 14-byte name. Otherwise bytes 0–13 are decoded as Latin-1 and
					// cut at the first null.
					if (name[13] > 0)
					{
						var b = new byte[14];
						b[0] = name[13];
						Array.Copy(name, 0, b, 1, 13);
						this.name = ByteArray.ToString(b, 0, 14);
					}
					else
					{
						this.name = TrimFromNullChar(enc.GetString(ByteArray.Subbyte(name, 0, 14)));
					}

					// With the high bit of byte 14 set, TREPs starts with "1" and gets "2" when
					// the 16-bit days value at offset 19 is nonzero. Then, for each of 3, 4 and 5,
					// the digit is added if any of bytes 15–18 equals it, and "_" is added if none
					// does. Codes above 5 come last after " +". For example, bytes 15–18 = 3,0,7,0
					// with days 0 give "13__ +7".
					if ((name[14] & 0x80) == 0x80)
					{
						var extraTreps = new List<String>();
						this.TREPs = "1";
						this.DaysOfActivity = ByteArray.ToUInt16(name, 19);
						if (this.DaysOfActivity > 0) this.TREPs += "2";
						for (int i = 3; i <= 5; i++)
						{
							bool found = false;
							for (int x = 1; x <= 4; x++)
							{
								if (name[14 + x] == i)
								{
									this.TREPs += i.ToString();
									found = true;
									break;
								}
							}
							if (!found) this.TREPs += "_";
						}
						for (int x = 1; x <= 4; x++) if (name[14 + x] > 5) extraTreps.Add(name[14 + x].ToString());

						if (extraTreps.Count > 0) this.TREPs = this.TREPs + " +" + string.Join(", ", extraTreps.ToArray());
					}
					else
					{
						// Without the flag, bytes 14, 15, 18, 19 and 20 each stand for one
						// position, and a zero byte gives "_". For example, values 1,0,2,0,0 give
						// "1_3__".
						this.TREPs = (name[14] == 0 ? "_" : "1")
							+ (name[15] == 0 ? "_" : "2")
							+ (name[18] == 0 ? "_" : "3")
							+ (name[19] == 0 ? "_" : "4")
							+ (name[20] == 0 ? "_" : "5");
						this.DaysOfActivity = ByteArray.ToInt16(name, 16);
					}
					break;
				case Types.SensorDownloadCab:
				case Types.SensorDownloadTachograph:
				case Types.SensorDownloadTaccsChine:
					// The three name fields start at offsets 1, 9 and 25 and are 8, 16 and 31
					// bytes long. They are joined with single spaces.
					this.contents = name[0];
					this.name = ByteArray.ToIA5String(name, 1, 8) + " " + ByteArray.ToIA5String(name, 9, 16) + " " + ByteArray.ToIA5String(name, 25, 31);
					break;
				case Types.TachographGen2_EventlogSecondGeneration:
					this.name = TrimFromNullChar(enc.GetString(name));
					break;
			}
		}

		/// <summary>
		/// Here the type is the whole byte, not a nibble, and the status depends only on the
		/// archive bit. Types not handled in the switch leave name and identification empty.
		/// </summary>
		public DirectoryListItem(ushort fileID, Bit archived, byte type, uint length, TimeReal downloadDate, byte[] name)
		{
			this.FileID = fileID;
			this.Type = (Types)type;
			this.Status = archived ? Status.Archived : Status.RemainsOnCard;
			this.Length = (int)length;
			this.DownloadDate = downloadDate;

			switch (this.Type)
			{
				case Types.DriversCardApplication:
				case Types.CompanyCardApplication:
					this.identification = ByteArray.ToIA5String(name, 0, 16);
					// Two 36-byte name fields, at offsets 16 and 52, are joined with a space, and
					// trailing whitespace is trimmed in case the second field is blank.
					this.name = (ByteArray.ToString(name, 16, 36) + " " + ByteArray.ToString(name, 52, 36)).TrimEnd();
					break;
				case Types.WorkshopCardApplication:
					this.name = ByteArray.ToString(name, 0, 14);
					this.identification = ByteArray.ToIA5String(name, 14, 17);

					// TREPs is built as in the flagged layout of the other constructor, but the
					// codes come from bytes 35–38 and the days value from offset 39.
					var extraTreps = new List<String>();
					this.TREPs = "1";
					this.DaysOfActivity = ByteArray.ToUInt16(name, 39);
					if (this.DaysOfActivity > 0) this.TREPs += "2";
					for (int i = 3; i <= 5; i++)
					{
						bool found = false;
						for (int x = 1; x <= 4; x++)
						{
							if (name[34 + x] == i)
							{
								this.TREPs = this.TREPs + i.ToString();
								found = true;
								break;
							}
						}
						if (!found) this.TREPs = this.TREPs + "_";
					}
					for (int x = 1; x <= 4; x++) if (name[34 + x] > 5) extraTreps.Add(name[34 + x].ToString());

					if (extraTreps.Count > 0) this.TREPs = this.TREPs + " +" + string.Join(", ", extraTreps.ToArray());
					return;
				case Types.TachographGen2_EventlogSecondGeneration:
					this.name = TrimFromNullChar(ByteArray.ToString(name, 0, name.Length));
					break;
			}
		}

		#endregion

		#region Public Properties

		public ushort FileID { get; private set; }

		public string Name { get { return this.name.TrimEnd(); } }

		/// <summary>
		/// This is the ceiling of Length divided by the block size. With a block size of 512, a
		/// Length of 512 gives 1 and 513 gives 2. Because integer division truncates toward zero, a
		/// Length of 0 still gives 1 when the block size is above 1.
		/// </summary>
		public int Blocks { get { return ((this.Length - 1) / Protocol.Memory.BlockSize) + 1; } }

		/// <summary>
		/// Only workshop entries have contents. The days count is added in parentheses before any "
		/// +" extras, so "123__ +7" with 3 days becomes "123__ (3) +7", and "12___" with 5 days
		/// becomes "12___ (5)".
		/// </summary>
		public string Contents
		{
			get
			{
				switch (this.Type)
				{
					case Types.WorkshopCardApplication:
						if (DaysOfActivity == 0) return TREPs;
						else if (TREPs.IndexOf("+") > 0) { return TREPs.Replace("+", string.Format("({0}) +", DaysOfActivity)); }
						else return this.TREPs + string.Format(" ({0})", DaysOfActivity);
					default:
						return "";
				}
			}
		}

		public int DaysOfActivity { get; private set; }

		public string Identification
		{
			get
			{
				return this.identification.TrimEnd();
			}
		}

		public TimeReal DownloadDate { get; private set; }

		public int Length { get; private set; }

		public Status Status { get; private set; }

		public string TREPs { get; private set; }

		public Types Type { get; private set; }

		#endregion

		#region Private Methods

		/// <summary>
		/// Inserts a space before every uppercase character, so "AbCd" becomes " Ab Cd".
		/// </summary>
		private string SpaceOnUpper(string value)
		{
			var result = "";
			for (int i = 0; i <= value.Length - 1; i++)
			{
				if (Char.IsUpper(value, i))
				{
					result += " ";
				}
				result += value[i];
			}
			return result;
		}

		/// <summary>
		/// Cuts the name of a string begining from first null character.
		/// </summary>
		/// <param name="text">Text to check.</param>
		/// <returns>Trimmed string</returns>
		private static string TrimFromNullChar(string text)
		{
			// Text with no null character comes back unchanged, and "AB\0CD" gives "AB".
			var length = text.IndexOf('\0');
			return length >= 0 ? text.Substring(0, length) : text;
		}

		#endregion
	}

	/// <summary>
	/// A list holding all informations about files on a card.
	/// </summary>
	public class DirectoryListItems : IEnumerable<DirectoryListItem>
	{
		#region Variables

		/// <summary>
		/// The delegate returns the new list and passes the archiving count back through its out
		/// parameter.
		/// </summary>
		private DirectoryListItemsRefresh listRefresh;
		private List<DirectoryListItem> list;
		private int requiresArchiving = 0;

		#endregion

		#region Constructors

		/// <summary>
		/// Initializes a new instance of the DirectoryListItems class.
		/// </summary>
		internal DirectoryListItems(DirectoryListItemsRefresh refresh)
		{
			this.listRefresh = refresh;
			// Refreshing in the constructor means the list is never null once the object is built.
			this.Refresh();
		}

		#endregion

		#region Internal Methods

		internal void Add(DirectoryListItem item) { this.list.Add(item); }

		#endregion

		#region Public Methods

		/// <summary>
		/// This replaces the list object, so an enumerator taken earlier keeps walking the old
		/// list.
		/// </summary>
		public void Refresh() { this.list = this.listRefresh(out this.requiresArchiving); }

		public IEnumerator<DirectoryListItem> GetEnumerator() { return this.list.GetEnumerator(); }

		global::System.Collections.IEnumerator global::System.Collections.IEnumerable.GetEnumerator() { return this.list.GetEnumerator(); }

		#endregion

		#region Internal Properties


		internal bool IsArchiveRequired { get { return this.requiresArchiving > 0; } }

		#endregion

		#region Public Properties

		public int RequiresArchiving { get { return this.requiresArchiving; } }

		public DirectoryListItem this[int index] { get { return this.list[index]; } }

		/// <summary>
		/// Copies the items into a new list, so changes to the result do not affect this
		/// collection.
		/// </summary>
		public List<DirectoryListItem> ToList() { return new List<DirectoryListItem>(this); }

		#endregion
	}

	/// <summary>
	/// A single item of a LastDownloadItems list.
	/// </summary>
	public class LastDownloadItem
	{
		#region Constructors

		/// <summary>
		/// Initializes a new instance of the LastDownloadItem class.
		/// </summary>
		/// <param name="id">Slot number.</param>
		/// <param name="registration">Vehicle registration.</param>
		/// <param name="lastDownload">Date of last download.</param>
		public LastDownloadItem(int id, string registration, TimeReal lastDownload)
		{
			this.ID = id;
			this.Registration = registration.TrimEnd();
			this.LastDownload = lastDownload;
		}

		#endregion

		#region Public Properties

		public int ID { get; private set; }

		public string Registration { get; private set; }

		public TimeReal LastDownload { get; private set; }

		#endregion
	}

	/// <summary>
	/// A list holding all last download events.
	/// </summary>
	public class LastDownloadItems : IEnumerable<LastDownloadItem>
	{
		#region Variables

		private LastDownloadItemsAdd listAdd;
		private LastDownloadItemsClear listClear;
		private List<LastDownloadItem> list;

		#endregion

		#region Constructors

		/// <summary>
		/// Initializes a new instance of the LastDownloadItems class.
		/// </summary>
		internal LastDownloadItems(LastDownloadItemsAdd add, LastDownloadItemsClear clear)
		{
			this.listAdd = add;
			this.listClear = clear;
			this.list = new List<LastDownloadItem>();
		}

		#endregion

		#region Public Methods

		/// <summary>
		/// Adds a new last download event to the list.
		/// </summary>
		/// <param name="registration">Vehicle registration.</param>
		/// <param name="lastDownload">Date of last download.</param>
		public void Add(string registration, TimeReal lastDownload)
		{
			// The new slot number defaults to the current count, so the first entry added to an
			// empty list gets slot 0.
			var slot = this.list.Count;
			this.listAdd(registration, lastDownload);

			// An existing entry with the same registration gives up its slot number and is
			// removed, and the replacement is then added at the end. The break is needed because
			// the list was just changed, and going on with the foreach would throw.
			foreach (var item in this.list)
			{
				if (item.Registration == registration)
				{
					slot = item.ID;
					this.list.Remove(item);
					break;
				}
			}

			this.Add(new LastDownloadItem(slot, registration, lastDownload));
		}

		internal void Add(LastDownloadItem item) { this.list.Add(item); }

		/// <summary>
		/// Clears the list of all contents.
		/// </summary>
		public void Clear()
		{
			// The delegate runs first, and the local list is then replaced with an empty one.
			this.listClear();
			this.list = new List<LastDownloadItem>();
		}

		public IEnumerator<LastDownloadItem> GetEnumerator() { return this.list.GetEnumerator(); }

		global::System.Collections.IEnumerator global::System.Collections.IEnumerable.GetEnumerator() { return this.list.GetEnumerator(); }

		#endregion

		#region Public Properties

		public LastDownloadItem this[int index] { get { return this.list[index]; } }

		#endregion
	}

	/// <summary>
	/// A single item of a DownloadLogItems list
	/// </summary>
	public class DownloadLogItem
	{
		#region Constructors

		public DownloadLogItem(Byte statustype, uint length, TimeReal logDate, Byte[] name)
		{
			this.Type = (Types)(statustype & 0x0F);
			this.Status = (DownloadLogStatus)(statustype & 0xF0);
			this.Size = (int)length;
			// Error shows the same length value as hex bytes, produced by FromUInt24 and separated
			// by spaces.
			this.Error = ByteArray.ToHexString(ByteArray.FromUInt24(length), " ");
			this.LogDate = logDate;
			Encoding enc = Encoding.GetEncoding("iso-8859-1");

			switch (this.Type)
			{
				case Types.DriversCardApplication:
					this.Identification = ByteArray.ToIA5String(name, 0, 16);
					break;
				case Types.WorkshopCardApplication:
					// The workshop identification is the first 14 bytes decoded as Latin-1,
					// without cutting at a null. TREPs and days follow the same two layouts as in
					// DirectoryListItem. Other types leave TREPs null and, apart from driver
					// cards, leave Identification null too.
					this.Identification = enc.GetString(ByteArray.Subbyte(name, 0, 14));
					if ((name[14] & 0x80) == 0x80)
					{
						var extraTreps = new List<String>();
						this.TREPs = "1";
						this.DaysOfActivity = ByteArray.ToUInt16(name, 19);
						if (this.DaysOfActivity > 0) this.TREPs += "2";
						for (int i = 3; i <= 5; i++)
						{
							bool found = false;
							for (int x = 1; x <= 4; x++)
							{
								if (name[14 + x] == i)
								{
									TREPs += i.ToString();
									found = true;
									break;
								}
							}
							if (!found) this.TREPs += "_";
						}
						for (int x = 1; x <= 4; x++) if (name[14 + x] > 5) extraTreps.Add(name[14 + x].ToString());

						if (extraTreps.Count > 0) TREPs = TREPs + " +" + string.Join(", ", extraTreps.ToArray());
					}
					else
					{
						this.TREPs = (name[14] == 0 ? "_" : "1")
							+ (name[15] == 0 ? "_" : "2")
							+ (name[18] == 0 ? "_" : "3")
							+ (name[19] == 0 ? "_" : "4")
							+ (name[20] == 0 ? "_" : "5");
						this.DaysOfActivity = ByteArray.ToInt16(name, 16);
					}
					break;
			}
		}

		#endregion

		#region Public Properties

		public Types Type { get; private set; }

		public DownloadLogStatus Status { get; private set; }

		public int Size { get; private set; }

		public string Error { get; private set; }

		public TimeReal LogDate { get; private set; }

		public string Identification { get; private set; }

		public string Contents
		{
			get
			{
				switch (this.Type)
				{
					case Types.WorkshopCardApplication:
						if (this.DaysOfActivity == 0) return this.TREPs;
						else if (TREPs.IndexOf("+") > 0) { return TREPs.Replace("+", string.Format("({0}) +", DaysOfActivity)); }
						else return this.TREPs + string.Format(" ({0})", this.DaysOfActivity);
					default:
						return "";
				}
			}
		}

		public int DaysOfActivity { get; private set; }

		public string TREPs { get; private set; }

		#endregion
	}

	/// <summary>
	/// A list holding all download log.
	/// </summary>
	public class DownloadLogItems : IEnumerable<DownloadLogItem>
	{
		#region Variables

		private DownloadLogItemsClear listClear;
		private List<DownloadLogItem> list;

		#endregion

		#region Constructors

		/// <summary>
		/// Initializes a new instance of the DownloadLogItems class.
		/// </summary>
		internal DownloadLogItems(DownloadLogItemsClear clear)
		{
			this.listClear = clear;
			this.list = new List<DownloadLogItem>();
		}

		#endregion

		#region Public Methods

		public void Add(DownloadLogItem item) { this.list.Add(item); }

		/// <summary>
		/// Calls the clear delegate and then starts a new empty local list.
		/// </summary>
		public void Clear()
		{
			this.listClear();
			this.list = new List<DownloadLogItem>();
		}

		public IEnumerator<DownloadLogItem> GetEnumerator() { return this.list.GetEnumerator(); }

		global::System.Collections.IEnumerator global::System.Collections.IEnumerable.GetEnumerator() { return this.list.GetEnumerator(); }

		#endregion

		#region Public Properties

		public DownloadLogItem this[int index] { get { return this.list[index]; } }

		#endregion
	}
}
