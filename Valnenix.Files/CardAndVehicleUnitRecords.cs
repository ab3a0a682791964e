/*
 * Decodes fixed-layout byte arrays from tachograph cards and vehicle units into structs and
 * classes by reading each field at a hard-coded offset and width, and groups the results in typed
 * collections. Every collection keeps its items in the InnerList of CollectionBase, and each pairs
 * with an enumerator that walks it by index, so foreach yields typed records. DayOfActivityRecord
 * decodes its date and odometer at construction, but builds its insertion and activity collections
 * only on first access and then keeps them. A small string helper in a separate namespace cuts a
 * string to a maximum length.
 */
using System;
namespace Valnenix.Files
{
	/// <summary>
	/// Workshop card holder identification
	/// </summary>
	public struct WorkshopCardHolderIdentification
	{
		/// <summary>
		/// Name of the workshop of the card holder
		/// </summary>
		public string workshopName;
		/// <summary>
		/// Address of the workshop of the card holder
		/// </summary>
		public string workshopAddress;
		/// <summary>
		/// Cardholder's surname of the owner of the inserted card.
		/// </summary>
		public string cardHolderSurname;
		/// <summary>
		/// Cardholder's first name(s) of the owner of the inserted card.
		/// </summary>
		public string cardHolderFirstNames;
		/// <summary>
		/// Cardholder's preferred language of the owner of the inserted card.
		/// </summary>
		public string cardHolderPreferredLanguage;
		/// <summary>
		/// Reads a 146-byte block: four 36-byte text fields back to back at offsets 0, 36, 72 and
		/// 108, then a 2-byte IA5 language code at 144. Each text offset is the previous one plus
		/// 36, so resizing one field shifts every later offset.
		/// </summary>
		internal WorkshopCardHolderIdentification(byte[] data)
		{
			this.workshopName = Valnenix.System.ByteArray.ToString(data, 0, 36);
			this.workshopAddress = Valnenix.System.ByteArray.ToString(data, 36, 36);
			this.cardHolderSurname = Valnenix.System.ByteArray.ToString(data, 72, 36);
			this.cardHolderFirstNames = Valnenix.System.ByteArray.ToString(data, 108, 36);
			this.cardHolderPreferredLanguage = Valnenix.System.ByteArray.ToIA5String(data, 144, 2);
		}
	}

	/// <summary>
	/// Vehicle records
	/// </summary>
	public struct VehiclesUsedRecord
	{
		/// <summary>
		/// Odometer value (km) at the time the card was inserted into this vehicle
		/// </summary>
		public int vehicleOdometerBegin;
		/// <summary>
		/// Odometer value (km) at the time the card was withdrawn from this vehicle
		/// </summary>
		public int vehicleOdometerEnd;
		/// <summary>
		/// Date and time of card insertion into this vehicle
		/// </summary>
		public Valnenix.System.TimeReal vehicleFirstUse;
		/// <summary>
		/// Date and time of card withdrawal from this vehicle
		/// </summary>
		public Valnenix.System.TimeReal vehicleLastUse;
		/// <summary>
		/// Vehicle registration number numeric nation parameter (see the Data Dictionary entry)
		/// </summary>
		public byte vehicleRegistrationNation;
		/// <summary>
		/// Vehicle registration number as given by the vehicle registration authority
		/// </summary>
		public string vehicleRegistrationNumber;
		/// <summary>
		/// Counter value of the VU data block that contains the sensor's extended Serial Number
		/// </summary>
		public int vuDataBlockCounter;
		/// <summary>
		/// Decodes one 31-byte record: two 3-byte odometers at 0 and 3, two 4-byte times at 6 and
		/// 10, a nation byte at 14, a 14-byte registration at 15 and a 2-byte counter at 29.
		/// 3+3+4+4+1+14+2 = 31, the stride VehiclesUsedRecordCollection steps by, so both must
		/// change together.
		/// </summary>
		internal VehiclesUsedRecord(byte[] data)
		{
			this.vehicleOdometerBegin = (int) Valnenix.System.ByteArray.ToUInt24(data, 0);
			this.vehicleOdometerEnd = (int) Valnenix.System.ByteArray.ToUInt24(data, 3);
			this.vehicleFirstUse = Valnenix.System.ByteArray.ToTimeReal(data, 6);
			this.vehicleLastUse = Valnenix.System.ByteArray.ToTimeReal(data, 10);
			// The nation is kept as the raw byte at offset 14, with no conversion.
			this.vehicleRegistrationNation = data[14];
			this.vehicleRegistrationNumber = Valnenix.System.ByteArray.ToString(data, 15, 14);
			this.vuDataBlockCounter = Valnenix.System.ByteArray.ToUInt16(data, 29);
		}
	}

	/// <summary>
	/// Used to enumerate a list of EventRecords.
	/// </summary>
	public class EventRecordEnumerator : global::System.Collections.IEnumerator
	{
		/// <summary>
		/// Holds -1 before the first MoveNext, a position from 0 to Count-1 while on a record, and
		/// Count once the end has been passed; Current tests for exactly these states.
		/// </summary>
		private int index;
		/// <summary>
		/// Set by MoveNext, so Current returns it without indexing the collection again.
		/// </summary>
		private EventRecord currentElement;
		private EventRecordCollection collection;
		/// <summary>
		/// Starts before the first element; nothing is read from the collection until MoveNext is
		/// called.
		/// </summary>
		internal EventRecordEnumerator(EventRecordCollection collection)
		{
			this.index = -1;
			this.collection = collection;
		}
		/// <summary>
		/// The non-generic IEnumerator access goes through the typed Current, so it gets the same
		/// range check and exception.
		/// </summary>
		object global::System.Collections.IEnumerator.Current
		{
			get
			{
				return this.Current; // jump to implementation of Current property, see below
			}
		}
		public EventRecord Current
		{
			get
			{
				// Throws both before the first MoveNext and after MoveNext has returned false,
				// because the end case parks index at Count.
				if (index == -1 || index >= collection.Count) 
				{
					throw new IndexOutOfRangeException("Enumerator not started.");
				}
				return this.currentElement;
			}
		}
		/// <summary>
		/// Moves back before the first element and replaces the cached record with a default
		/// instance, so the next MoveNext starts again at index 0.
		/// </summary>
		public void Reset()
		{
			index = -1;
			this.currentElement = new EventRecord();
		}
		/// <summary>
		/// Count is read on every call, so records added during enumeration are still reached.
		/// Example with Count 3: index goes -1 to 0, 0 to 1, 1 to 2, returning true each time; at 2
		/// the test 2 &lt; 2 fails, index becomes 3 and false is returned. With an empty collection
		/// the first call sets index to 0 and returns false, and Current then throws because 0
		/// &gt;= 0.
		/// </summary>
		public bool MoveNext() 
		{
			if(index < collection.Count - 1) 
			{ // still more records to process
				index++;
				this.currentElement = (EventRecord)collection[index];
				return true;
			} 
			else 
			{ // end of the collection has been reached
				// Parking index at Count makes Current throw after the end and keeps every further
				// MoveNext returning false until Reset.
				index = collection.Count;
				return false;
			}
		}
	}

	/// <summary>
	/// Used to enumerate a list of FaultRecords.
	/// </summary>
	public class FaultRecordEnumerator : global::System.Collections.IEnumerator
	{
		/// <summary>
		/// Follows the same three states as the other enumerators in this file: -1 before the
		/// start, a valid position, then Count after the end.
		/// </summary>
		private int index;
		private FaultRecord currentElement;
		private FaultRecordCollection collection;
		internal FaultRecordEnumerator(FaultRecordCollection collection)
		{
			this.index = -1;
			this.collection = collection;
		}
		object global::System.Collections.IEnumerator.Current
		{
			get
			{
				return this.Current; // jump to implementation of Current property, see below
			}
		}
		public FaultRecord Current
		{
			get
			{
				if (index == -1 || index >= collection.Count) 
				{
					throw new IndexOutOfRangeException("Enumerator not started.");
				}
				return this.currentElement;
			}
		}
		/// <summary>
		/// Returns the enumerator to its initial position; the default FaultRecord only fills the
		/// cache, since Current throws until MoveNext succeeds.
		/// </summary>
		public void Reset()
		{
			index = -1;
			this.currentElement = new FaultRecord();
		}
		/// <summary>
		/// Advances one position per call while a next element exists, casting the indexer result
		/// to FaultRecord and caching it for Current.
		/// </summary>
		public bool MoveNext() 
		{
			if(index < collection.Count - 1) 
			{ // still more records to process
				index++;
				this.currentElement = (FaultRecord)collection[index];
				return true;
			} 
			else 
			{ // end of the collection has been reached
				index = collection.Count;
				return false;
			}
		}
	}

	/// <summary>
	/// This is the specific way to store a group of SpecificConditionRecords so that they behave like a collection.
	/// </summary>
	public class SpecificConditionRecordCollection: global::System.Collections.CollectionBase 
	{
		/// <summary>
		/// Cuts the array into consecutive 5-byte slices from offset 0, one record per slice: a
		/// 15-byte array gives records from offsets 0, 5 and 10. An empty array gives an empty
		/// collection because the loop test fails at once.
		/// </summary>
		internal SpecificConditionRecordCollection(byte[] data)
		{
			for (int offset = 0 ; offset < data.Length ; offset += 5)
			{
				this.InnerList.Add( new SpecificConditionRecord(Valnenix.System.ByteArray.Subbyte(data, offset, 5)) );
			}
		}
		/// <summary>
		/// Standard constructor.
		/// </summary>
		public SpecificConditionRecordCollection() 
		{
		}
		/// <summary>
		/// Adds a new SpecificConditionRecord to the collection.
		/// </summary>
		public int Add(SpecificConditionRecord record)
		{
			// Returns the position at which the record was stored, the index ArrayList.Add
			// reports, which can be used with the indexer below.
			return this.InnerList.Add(record);
		}
		/// <summary>
		/// Gets the enumerators for the collection of SpecificConditionRecords.
		/// </summary>
		/// <returns></returns>
		public SpecificConditionRecordEnumerator GetEnumerator ()
		{
			// foreach over this type binds to this method, so it gets the typed enumerator whose
			// Current is a SpecificConditionRecord rather than an object.
			return new SpecificConditionRecordEnumerator(this);
		}
		/// <summary>
		/// Gets SpecificConditionRecord at a specific index from the collection.
		/// </summary>
		public SpecificConditionRecord this[int index] 
		{
			get 
			{
				// Casts back from the object storage of InnerList; an index outside 0 to Count-1
				// throws from the ArrayList indexer.
				return (SpecificConditionRecord)this.InnerList[index];
			}
		}
	}

	/// <summary>
	/// Used to enumerate a list of SpecificConditionRecords.
	/// </summary>
	public class SpecificConditionRecordEnumerator : global::System.Collections.IEnumerator
	{
		/// <summary>
		/// -1 means not started and Count means finished; MoveNext moves between these through each
		/// valid index once.
		/// </summary>
		private int index;
		private SpecificConditionRecord currentElement;
		private SpecificConditionRecordCollection collection;
		internal SpecificConditionRecordEnumerator(SpecificConditionRecordCollection collection)
		{
			this.index = -1;
			this.collection = collection;
		}
		object global::System.Collections.IEnumerator.Current
		{
			get
			{
				return this.Current; // jump to implementation of Current property, see below
			}
		}
		public SpecificConditionRecord Current
		{
			get
			{
				if (index == -1 || index >= collection.Count) 
				{
					throw new IndexOutOfRangeException("Enumerator not started.");
				}
				return this.currentElement;
			}
		}
		/// <summary>
		/// A default SpecificConditionRecord stands in the cache until MoveNext succeeds again.
		/// </summary>
		public void Reset()
		{
			index = -1;
			this.currentElement = new SpecificConditionRecord();
		}
		/// <summary>
		/// Compares against Count-1 before stepping, so the last valid index is 2 when Count is 3,
		/// and the call after that returns false.
		/// </summary>
		public bool MoveNext() 
		{
			if(index < collection.Count - 1) 
			{ // still more records to process
				index++;
				this.currentElement = (SpecificConditionRecord)collection[index];
				return true;
			} 
			else 
			{ // end of the collection has been reached
				index = collection.Count;
				return false;
			}
		}
	}

	/// <summary>
	/// Data relating to the vehicle the card was used in and the respective times that the card was used in these vehicles.
	/// </summary>
	public class VehiclesUsedRecordCollection: global::System.Collections.CollectionBase 
	{
		/// <summary>
		/// The index of the vehicle used on the card's last utilisation. (The most recent vehicle used.)
		/// </summary>
		public int vehiclePointerNewestRecord;
		/// <summary>
		/// The first two bytes hold the newest-record pointer; everything after is read as
		/// back-to-back 31-byte records. Example: 95 bytes give the pointer from bytes 0 and 1 and
		/// records at offsets 2, 33 and 64, three in all.
		/// </summary>
		internal VehiclesUsedRecordCollection(byte[] data)
		{
			// The pointer is stored as read and is not checked against the number of records
			// decoded below.
			this.vehiclePointerNewestRecord = Valnenix.System.ByteArray.ToUInt16(data, 0);
			for (int offset = 2 ; offset < data.Length ; offset += 31)
			{
				this.InnerList.Add(new VehiclesUsedRecord(Valnenix.System.ByteArray.Subbyte(data, offset, 31)));
			}
		}
		/// <summary>
		/// Gets the enumerators for the collection of VehiclesUsedRecords.
		/// </summary>
		/// <returns></returns>
		public VehiclesUsedRecordEnumerator GetEnumerator ()
		{
			return new VehiclesUsedRecordEnumerator(this);
		}
		/// <summary>
		/// The newest record in the collection of vehicles used.
		/// </summary>
		public VehiclesUsedRecord Newest
		{
			// Uses the stored pointer directly as a list index: with three records a pointer of 1
			// returns the second one, while a pointer of 3 or more throws
			// ArgumentOutOfRangeException from the ArrayList indexer.
			get {return (VehiclesUsedRecord)this.InnerList[this.vehiclePointerNewestRecord];}
		}
		/// <summary>
		/// Gets VehicleUsedRecord at a specific index from the collection.
		/// </summary>
		public VehiclesUsedRecord this[int index] 
		{
			get 
			{
				// VehiclesUsedRecord is a struct, so unboxing hands back a copy; setting fields on
				// the returned value leaves the stored record unchanged.
				return (VehiclesUsedRecord)this.InnerList[index];
			}
		}
	}

	/// <summary>
	/// Used to enumerate a list of VehiclesUsedRecords.
	/// </summary>
	public class VehiclesUsedRecordEnumerator : global::System.Collections.IEnumerator
	{
		/// <summary>
		/// Same index states as the other enumerators here: -1, a position inside the list, or
		/// Count after the end.
		/// </summary>
		private int index;
		/// <summary>
		/// A struct copy taken at each MoveNext, so later reads of Current return that copy and not
		/// the list slot.
		/// </summary>
		private VehiclesUsedRecord currentElement;
		private VehiclesUsedRecordCollection collection;
		internal VehiclesUsedRecordEnumerator(VehiclesUsedRecordCollection collection)
		{
			this.index = -1;
			this.collection = collection;
		}
		object global::System.Collections.IEnumerator.Current
		{
			get
			{
				return this.Current; // jump to implementation of Current property, see below
			}
		}
		public VehiclesUsedRecord Current
		{
			get
			{
				if (index == -1 || index >= collection.Count) 
				{
					throw new IndexOutOfRangeException("Enumerator not started.");
				}
				return this.currentElement;
			}
		}
		public void Reset()
		{
			index = -1;
			// The default VehiclesUsedRecord has zero odometers and counter and null strings; it
			// is never returned, because Current throws until MoveNext succeeds.
			this.currentElement = new VehiclesUsedRecord();
		}
		/// <summary>
		/// Each successful call unboxes the next record through the indexer, copying it into the
		/// cache.
		/// </summary>
		public bool MoveNext() 
		{
			if(index < collection.Count - 1) 
			{ // still more records to process
				index++;
				this.currentElement = (VehiclesUsedRecord)collection[index];
				return true;
			} 
			else 
			{ // end of the collection has been reached
				index = collection.Count;
				return false;
			}
		}
	}
}
namespace ObveRix.Utilities
{
	internal sealed class StringHelper
	{
		/// <summary>
		/// Returns at most length leading characters: Left("ABCDE", 2) gives "AB", and
		/// Left("ABCDE", 10) gives all five because the Math.Min clamp keeps Substring inside the
		/// string. A null value throws at value.Length, and a negative length still reaches
		/// Substring, which throws ArgumentOutOfRangeException.
		/// </summary>
		public static string Left(string value, int length)
		{
			length = Math.Min(value.Length, length);
			return value.Substring(0, length);
		}
	}
}
namespace Valnenix.Files
{
	/// <summary>
	/// Minimum and maximum extremes of downloadable data for the card.
	/// </summary>
	public struct DownloadablePeriod
	{
		/// <summary>
		/// Minimum of downloadable time period for the card (i.e. the card's oldest available data value - excluding corrupted data)
		/// </summary>
		public Valnenix.System.TimeReal minDownloadableTime;
		/// <summary>
		/// Maximum of downloadable time period for the card (i.e. the card's newest available data value - excluding corrupted data)
		/// </summary>
		public Valnenix.System.TimeReal maxDownloadableTime;
		/// <summary>
		/// Reads two 4-byte times back to back, the minimum at offset 0 and the maximum at offset
		/// 4, eight bytes in all.
		/// </summary>
		internal DownloadablePeriod(byte[] data)
		{
			this.minDownloadableTime = Valnenix.System.ByteArray.ToTimeReal(data, 0);
			this.maxDownloadableTime = Valnenix.System.ByteArray.ToTimeReal(data, 4);
		}
	}

	/// <summary>
	/// Data identifying the last card download
	/// </summary>
	public struct DownloadActivityData
	{
		/// <summary>
		/// Date and time when the last download was performed from this card
		/// </summary>
		public Valnenix.System.TimeReal downloadingTime;
		/// <summary>
		/// Full card number (consisting of card number, card replacement index, card renewal index) and card issuing Member State of the card used for downloading
		/// </summary>
		public FullCardNumber fullCardNumber;
		/// <summary>
		/// Name of the company or workshop that performed the last download
		/// </summary>
		public string companyOrWorkshopName;
		/// <summary>
		/// Decodes a 58-byte layout: a 4-byte time at 0, an 18-byte slice at 4 handed to
		/// FullCardNumber, and a 36-byte name at 22.
		/// </summary>
		internal DownloadActivityData(byte[] data)
		{
			this.downloadingTime = Valnenix.System.ByteArray.ToTimeReal(data, 0);
			this.fullCardNumber = new FullCardNumber(Valnenix.System.ByteArray.Subbyte(data, 4, 18));
			this.companyOrWorkshopName = Valnenix.System.ByteArray.ToString(data, 22, 36);
		}
	}

	/// <summary>
	/// Data related to enterprise (=company) events. One record for each event.
	/// </summary>
	public struct CompanyLockRecord
	{
		/// <summary>
		/// Date and time when the card was locked in
		/// </summary>
		public Valnenix.System.TimeReal lockInTime;
		/// <summary>
		/// Date and time when the card was locked out
		/// </summary>
		public Valnenix.System.TimeReal lockOutTime;
		/// <summary>
		/// Name identifying the company
		/// </summary>
		public string companyName;
		/// <summary>
		/// Address at which the company can be contacted
		/// </summary>
		public string companyAddress;
		/// <summary>
		/// Full identification of the company card used to perform company locks
		/// </summary>
		public FullCardNumber companyCardNumber;
		/// <summary>
		/// Decodes 98 bytes: lock-in and lock-out times at 0 and 4, the 36-byte name and address at
		/// 8 and 44, and the 18-byte card-number slice at 80.
		/// </summary>
		internal CompanyLockRecord(byte[] data)
		{
			this.lockInTime = Valnenix.System.ByteArray.ToTimeReal(data, 0);
			this.lockOutTime = Valnenix.System.ByteArray.ToTimeReal(data, 4);
			this.companyName = Valnenix.System.ByteArray.ToString(data, 8, 36);
			this.companyAddress = Valnenix.System.ByteArray.ToString(data, 44, 36);
			this.companyCardNumber = new FullCardNumber(Valnenix.System.ByteArray.Subbyte(data, 80, 18));
		}
	}

	/// <summary>
	/// Contained in the driver card
	/// </summary>
	public class DayOfActivityRecord
	{
		/// <summary>
		/// Raw contents kept for decoding on first access; only their contents, noOfRecords and
		/// fileLength members are read.
		/// </summary>
		private FileContent fcCardIWDataRecords, fcActivityDailyData;
		/// <summary>
		/// Date of beginning of day (midnight) with an unambigous UTC reference
		/// </summary>
		public Valnenix.System.TimeReal Date;
		/// <summary>
		/// Odometer value midnight (in kilometres)
		/// </summary>
		public uint EndOdometer;
		/// <summary>
		/// Null until CardIWDataRecords is first read; afterwards it holds the decoded list for
		/// every later read.
		/// </summary>
		private CardIWDataRecordCollection cardIWDataRecords;
		private ActivityChangeInfoCollection activityChangeInfo;
		/// <summary>
		/// Decodes only the date, four bytes at offset 0, and the 3-byte odometer at offset 4 now;
		/// the other two FileContent objects are stored and decoded by the properties below only
		/// when first read.
		/// </summary>
		internal DayOfActivityRecord(FileContent dayOfActivity, FileContent cardIWDataRecords, FileContent activityDailyData)
		{
			this.Date = Valnenix.System.ByteArray.ToTimeReal(dayOfActivity.contents, 0);
			this.EndOdometer = Valnenix.System.ByteArray.ToUInt24(dayOfActivity.contents, 4);
			this.fcCardIWDataRecords = cardIWDataRecords;
			this.fcActivityDailyData = activityDailyData;
		}
		/// <summary>
		/// Data related to insertion and withdrawal of a driver card
		/// </summary>
		public CardIWDataRecordCollection CardIWDataRecords
		{
			get
			{
				// Decoding happens once; later reads return the same collection object, so a
				// change made through one reference is seen through all.
				if (this.cardIWDataRecords == null)
				{
					this.cardIWDataRecords = new CardIWDataRecordCollection();
					// fileLength is used as the size of one record, so record i is the slice
					// starting at i * fileLength. Example: with fileLength 129 and noOfRecords 2
					// the slices start at 0 and 129. CardIWDataRecord reads up to offset 128, so
					// each slice must hold at least 129 bytes.
					for (int i = 0 ; i < this.fcCardIWDataRecords.noOfRecords ; i++)
					{
						cardIWDataRecords.Add( new CardIWDataRecord(
							Valnenix.System.ByteArray.Subbyte(this.fcCardIWDataRecords.contents, i * this.fcCardIWDataRecords.fileLength, this.fcCardIWDataRecords.fileLength)) );
					}
				}
				return this.cardIWDataRecords;
			}
		}
		/// <summary>
		/// Daily driver activities records
		/// </summary>
		public ActivityChangeInfoCollection ActivityChangeInfo
		{
			get
			{
				// Built on first read from the record count, the date of this day and the raw
				// daily data, and then cached like the insertion records.
				if (this.activityChangeInfo == null)
				{
					this.activityChangeInfo = new ActivityChangeInfoCollection(this.fcActivityDailyData.noOfRecords, this.Date.Date, this.fcActivityDailyData.contents, true);
				}
				return this.activityChangeInfo;
			}
		}
	}

	/// <summary>
	/// Cardholder's name, card number, date and time of card insertion or withdrawal, nation and registration number of the vehicle and a manual entry flag.
	/// </summary>
	public struct CardIWDataRecord
	{
		/// <summary>
		/// Cardholder's surname
		/// </summary>
		public string cardHolderSurname;
		/// <summary>
		/// Cardholder's first name(s)
		/// </summary>
		public string cardHolderFirstNames;
		/// <summary>
		/// Full card number of card, consisting of card number, card replacement index and card renewal index and card issuing Member State of the card holder.
		/// </summary>
		public FullCardNumber fullCardNumber;
		/// <summary>
		/// Date and exact time the card will be invalid.
		/// </summary>
		public Valnenix.System.TimeReal cardExpiryDate;
		/// <summary>
		/// Date and exact time of card insertion or date and exact time a new vehicle was driven without card being inserted.
		/// </summary>
		public Valnenix.System.TimeReal cardInsertionTime;
		/// <summary>
		/// The odometer value at time of card insertion or odometer value at time the vehicle was driven without a card being inserted.
		/// </summary>
		public uint vehicleOdometerValueAtInsertion;
		/// <summary>
		/// The slot where the card was inserted.
		/// </summary>
		public Slot cardSlotNumber;
		/// <summary>
		/// Date and exact time of card withdrawal or date and exact time a new vehicle was driven without having to withdraw the card.
		/// </summary>
		public Valnenix.System.TimeReal cardWithdrawalTime;
		/// <summary>
		/// The odometer value at time of card withdrawal or odometer value at the time the vehicle was driven without having to withdraw the card.
		/// </summary>
		public uint vehicleOdometerValueAtWithdrawal;
		/// <summary>
		/// Vehicle registration number numeric nation parameter (see the Data Dictionary entry) of vehicle driven while card was inserted.
		/// </summary>
		public byte previousVehicleRegistrationNation;
		/// <summary>
		/// Vehicle registration number of vehicle driven while card was inserted.
		/// </summary>
		public string previousVehicleRegistrationNumber;
		/// <summary>
		/// Date and the exact time the card was withdrawn or the date and same exact time as the following record.
		/// </summary>
		public Valnenix.System.TimeReal previousVehicleCardWithdrawalTime;
		/// <summary>
		/// Indicates whether this record has been manually entered.
		/// </summary>
		public ManualInput manualInputFlag;
		/// <summary>
		/// Decodes a 129-byte record: names at 0 and 36, card-number slice at 72, expiry and
		/// insertion times at 90 and 94, insertion odometer at 98, slot byte at 101, withdrawal
		/// time at 102, withdrawal odometer at 106, nation at 109, registration at 110, the
		/// previous withdrawal time at 124 and the manual-input byte at 128.
		/// </summary>
		internal CardIWDataRecord(byte[] data)
		{
			this.cardHolderSurname = Valnenix.System.ByteArray.ToString(data, 0, 36);
			this.cardHolderFirstNames = Valnenix.System.ByteArray.ToString(data, 36, 36);
			this.fullCardNumber = new FullCardNumber(Valnenix.System.ByteArray.Subbyte(data, 72, 18));
			this.cardExpiryDate = Valnenix.System.ByteArray.ToTimeReal(data, 90);
			this.cardInsertionTime = Valnenix.System.ByteArray.ToTimeReal(data, 94);
			this.vehicleOdometerValueAtInsertion = Valnenix.System.ByteArray.ToUInt24(data, 98);
			// An enum cast in C# never fails, so a slot byte that matches no named Slot value is
			// kept as a bare number; the same holds for the manual-input flag below.
			this.cardSlotNumber = (Slot) Valnenix.System.ByteArray.ToUInt8(data, 101);
			this.cardWithdrawalTime = Valnenix.System.ByteArray.ToTimeReal(data, 102);
			this.vehicleOdometerValueAtWithdrawal = Valnenix.System.ByteArray.ToUInt24(data, 106);
			this.previousVehicleRegistrationNation = data[109];
			this.previousVehicleRegistrationNumber = Valnenix.System.ByteArray.ToString(data, 110, 14);
			this.previousVehicleCardWithdrawalTime = Valnenix.System.ByteArray.ToTimeReal(data, 124);
			this.manualInputFlag = (ManualInput)Valnenix.System.ByteArray.ToUInt8(data, 128);
		}
	}

	/// <summary>
	/// Contained in a vehicle unit (VU), Data related to calibration of the vehicle unit.
	/// </summary>
	public struct VUCalibrationRecord
	{
		/// <summary>
		/// Reason for having performed this calibration
		/// </summary>
		public CalibrationPurpose calibrationPurpose;
		/// <summary>
		/// Name of the workshop that performed the calibration
		/// </summary>
		public string workshopName;
		/// <summary>
		/// Address of the workshop that performed the calibration
		/// </summary>
		public string workshopAddress;
		/// <summary>
		/// Full card number (consisting of card number, card replacement index, card renewal index) and card issuing Member State of the workshop card used for performing the calibration
		/// </summary>
		public FullCardNumber workshopCardNumber;
		/// <summary>
		/// Date of expiry of the workshop card used for performing the calibration
		/// </summary>
		public Valnenix.System.TimeReal workshopCardExpiryDate;
		/// <summary>
		/// Vehicle identification number assigned by the manufacturer
		/// </summary>
		public string vehicleIdentificationNumber;
		/// <summary>
		/// Vehicle registration number numeric nation parameter (see the Data Dictionary entry)
		/// </summary>
		public byte vehicleRegistrationNation;
		/// <summary>
		/// Vehicle registration number as given by the vehicle registration authority
		/// </summary>
		public string vehicleRegistrationNumber;
		/// <summary>
		/// Accepted difference between two pulse from a sensor, if ≠ 0, may be used to calculate vehicle speed
		/// </summary>
		public ushort wVehicleCharacteristicConstant;
		/// <summary>
		/// Vehicle unit constant (imp/km)
		/// </summary>
		public ushort kConstantOfRecordingEquipment;
		/// <summary>
		/// Circumference (that is, the dynamic rotation distance) of the vehicle's wheel, obtained by considering real tyres dimension (in mm)
		/// </summary>
		public ushort lTyreCircumference;
		/// <summary>
		/// Complete tyre size (size, speed code and load index)
		/// </summary>
		public string tyreSize;
		/// <summary>
		/// Vehicle authorised speed (in km/h)
		/// </summary>
		public byte authorisedSpeed;
		/// <summary>
		/// Odometer value (in km) before calibration
		/// </summary>
		public uint oldOdometerValue;
		/// <summary>
		/// Odometer value (in km) after calibration
		/// </summary>
		public uint newOdometerValue;
		/// <summary>
		/// Date and time before the calibration
		/// </summary>
		public Valnenix.System.TimeReal oldTimeValue;
		/// <summary>
		/// Date and time after the calibration
		/// </summary>
		public Valnenix.System.TimeReal newTimeValue;
		/// <summary>
		/// Date of the next calibration of the recording equipment
		/// </summary>
		public Valnenix.System.TimeReal nextCalibrationDate;
		/// <summary>
		/// Decodes 167 bytes, from the purpose byte at offset 0 up to the next-calibration time at
		/// 163 to 166; every offset is fixed, so a change to one field's width moves all that
		/// follow.
		/// </summary>
		internal VUCalibrationRecord(byte[] data)
		{
			// As with any C# enum cast, a purpose byte with no named CalibrationPurpose value is
			// kept as its number.
			this.calibrationPurpose = (CalibrationPurpose)Valnenix.System.ByteArray.ToUInt8(data, 0);
			this.workshopName = Valnenix.System.ByteArray.ToString(data, 1, 36);
			this.workshopAddress = Valnenix.System.ByteArray.ToString(data, 37, 36);
			this.workshopCardNumber = new FullCardNumber(Valnenix.System.ByteArray.Subbyte(data, 73, 18));
			this.workshopCardExpiryDate = Valnenix.System.ByteArray.ToTimeReal(data, 91);
			this.vehicleIdentificationNumber = Valnenix.System.ByteArray.ToIA5String(data, 95, 17);
			this.vehicleRegistrationNation = Valnenix.System.ByteArray.ToUInt8(data, 112);
			this.vehicleRegistrationNumber = Valnenix.System.ByteArray.ToString(data, 113, 14);
			// Three 2-byte constants follow the registration at offsets 127, 129 and 131, each
			// narrowed to ushort for the field.
			this.wVehicleCharacteristicConstant = Valnenix.System.ByteArray.ToUInt16(data, 127);
			this.kConstantOfRecordingEquipment = Valnenix.System.ByteArray.ToUInt16(data, 129);
			this.lTyreCircumference = Valnenix.System.ByteArray.ToUInt16(data, 131);
			this.tyreSize = Valnenix.System.ByteArray.ToIA5String(data, 133, 15);
			this.authorisedSpeed = Valnenix.System.ByteArray.ToUInt8(data, 148);
			// Two 3-byte odometers at 149 and 152 precede three 4-byte times at 155, 159 and 163.
			this.oldOdometerValue = Valnenix.System.ByteArray.ToUInt24(data, 149);
			this.newOdometerValue = Valnenix.System.ByteArray.ToUInt24(data, 152);
			this.oldTimeValue = Valnenix.System.ByteArray.ToTimeReal(data, 155);
			this.newTimeValue = Valnenix.System.ByteArray.ToTimeReal(data, 159);
			this.nextCalibrationDate = Valnenix.System.ByteArray.ToTimeReal(data, 163);
		}
	}

	/// <summary>
	/// Identification data of the Vehicle Unit (VU) and its manufacturer
	/// </summary>
	public struct VUIdentification
	{
		/// <summary>
		/// Name of the vehicle unit (VU) manufacturer
		/// </summary>
		public string vuManufacturerName;
		/// <summary>
		/// Address of the vehicle unit (VU) manufacturer
		/// </summary>
		public string vuManufacturerAddress;
		/// <summary>
		/// Part number of the vehicle unit (VU)
		/// </summary>
		public string vuPartNumber;
		/// <summary>
		/// Serial number of the vehicle unit (VU)
		/// </summary>
		public ExtendedSerialNumber vuSerialNumber;
		/// <summary>
		/// Software version of the vehicle unit (VU)
		/// </summary>
		public string vuSoftwareVersion;
		/// <summary>
		/// Date of installation of the vehicle unit (VU) software
		/// </summary>
		public Valnenix.System.TimeReal vuSoftInstallationDate;
		/// <summary>
		/// Manufacturing date of the vehicle unit (VU)
		/// </summary>
		public Valnenix.System.TimeReal vuManufacturingDate;
		/// <summary>
		/// Approval number of the vehicle unit (VU)
		/// </summary>
		public string vuApprovalNumber;
		/// <summary>
		/// Decodes 116 bytes: 36-byte name and address at 0 and 36, a 16-byte part number at 72, an
		/// 8-byte serial slice at 88, a 4-byte software version at 96, two times at 100 and 104,
		/// and an 8-byte approval number at 108.
		/// </summary>
		internal VUIdentification(byte[] data)
		{
			this.vuManufacturerName = Valnenix.System.ByteArray.ToString(data, 0, 36);
			this.vuManufacturerAddress = Valnenix.System.ByteArray.ToString(data, 36, 36);
			this.vuPartNumber = Valnenix.System.ByteArray.ToIA5String(data, 72, 16);
			this.vuSerialNumber = new ExtendedSerialNumber(Valnenix.System.ByteArray.Subbyte(data, 88, 8));
			this.vuSoftwareVersion = Valnenix.System.ByteArray.ToIA5String(data, 96, 4);
			this.vuSoftInstallationDate = Valnenix.System.ByteArray.ToTimeReal(data, 100);
			this.vuManufacturingDate = Valnenix.System.ByteArray.ToTimeReal(data, 104);
			this.vuApprovalNumber = Valnenix.System.ByteArray.ToIA5String(data, 108, 8);
		}
	}

	/// <summary>
	/// This is the specific way to store a group of CompanyLockRecords so that they behave like a collection.
	/// </summary>
	public class CompanyLockRecordCollection: global::System.Collections.CollectionBase 
	{
		/// <summary>
		/// CompanyLockRecord is a struct, so adding boxes a copy into InnerList; later changes to
		/// the caller's variable do not reach the stored record.
		/// </summary>
		internal void Add(CompanyLockRecord item)
		{
			this.InnerList.Add(item);
		}
		/// <summary>
		/// Gets the enumerators for the collection of CompanyLockRecords.
		/// </summary>
		/// <returns></returns>
		public CompanyLockRecordEnumerator GetEnumerator()
		{
			return new CompanyLockRecordEnumerator(this);
		}
		/// <summary>
		/// Gets CompanyLockRecord at a specific index from the collection.
		/// </summary>
		public CompanyLockRecord this[int index] 
		{
			get 
			{
				// Unboxing returns a copy of the stored struct; to change a stored record, its
				// value has to be replaced, not edited through this result.
				return (CompanyLockRecord)this.InnerList[index];
			}
		}
	}

	/// <summary>
	/// Used to enumerate a list of CompanyLockRecords.
	/// </summary>
	public class CompanyLockRecordEnumerator : global::System.Collections.IEnumerator
	{
		/// <summary>
		/// Index states match the other enumerators here: -1, a list position, or Count after the
		/// end.
		/// </summary>
		private int index;
		private CompanyLockRecord currentElement;
		private CompanyLockRecordCollection collection;
		internal CompanyLockRecordEnumerator(CompanyLockRecordCollection collection)
		{
			this.index = -1;
			this.collection = collection;
		}
		object global::System.Collections.IEnumerator.Current
		{
			get
			{
				return this.Current; // jump to implementation of Current property, see below
			}
		}
		public CompanyLockRecord Current
		{
			get
			{
				if (index == -1 || index >= collection.Count) 
				{
					throw new IndexOutOfRangeException("Enumerator not started.");
				}
				return this.currentElement;
			}
		}
		public void Reset()
		{
			index = -1;
			// The default CompanyLockRecord only fills the cache; Current throws until the next
			// successful MoveNext.
			this.currentElement = new CompanyLockRecord();
		}
		/// <summary>
		/// Each successful step unboxes a fresh copy of the next lock record into the cache.
		/// </summary>
		public bool MoveNext() 
		{
			if(index < collection.Count - 1) 
			{ // still more records to process
				index++;
				this.currentElement = (CompanyLockRecord)collection[index];
				return true;
			} 
			else 
			{ // end of the collection has been reached
				index = collection.Count;
				return false;
			}
		}
	}

	/// <summary>
	/// This is the specific way to store a group of DayOfActivityRecords so that they behave like a collection.
	/// </summary>
	public class DayOfActivityRecordCollection: global::System.Collections.CollectionBase 
	{
		/// <summary>
		/// DayOfActivityRecord is a class, so the list stores a reference and the indexer returns
		/// that same object; data it decodes lazily on one access is then shared by all holders.
		/// </summary>
		internal void Add(DayOfActivityRecord item)
		{
			this.InnerList.Add(item);
		}
		/// <summary>
		/// Gets the enumerators for the collection of DayOfActivityRecords.
		/// </summary>
		/// <returns></returns>
		public DayOfActivityRecordEnumerator GetEnumerator()
		{
			return new DayOfActivityRecordEnumerator(this);
		}
		/// <summary>
		/// Gets DayOfActivityRecord at a specific index from the collection.
		/// </summary>
		public DayOfActivityRecord this[int index] 
		{
			get 
			{
				return (DayOfActivityRecord)this.InnerList[index];
			}
		}
	}

	/// <summary>
	/// Used to enumerate a list of DayOfActivityRecords.
	/// </summary>
	public class DayOfActivityRecordEnumerator : global::System.Collections.IEnumerator
	{
		/// <summary>
		/// Uses the same -1, position and Count states as the struct enumerators.
		/// </summary>
		private int index;
		private DayOfActivityRecord currentElement;
		private DayOfActivityRecordCollection collection;
		internal DayOfActivityRecordEnumerator(DayOfActivityRecordCollection collection)
		{
			this.index = -1;
			this.collection = collection;
		}
		object global::System.Collections.IEnumerator.Current
		{
			get
			{
				return this.Current; // jump to implementation of Current property, see below
			}
		}
		public DayOfActivityRecord Current
		{
			get
			{
				if (index == -1 || index >= collection.Count) 
				{
					throw new IndexOutOfRangeException("Enumerator not started.");
				}
				return this.currentElement;
			}
		}
		public void Reset()
		{
			index = -1;
			// Clears the cache to null instead of a default instance, because the element type
			// here is a class.
			this.currentElement = null;
		}
		/// <summary>
		/// The cached element is a reference to the stored record, not a copy, so reading its lazy
		/// properties through Current fills the caches of the object held in the collection.
		/// </summary>
		public bool MoveNext() 
		{
			if(index < collection.Count - 1) 
			{ // still more records to process
				index++;
				this.currentElement = (DayOfActivityRecord)collection[index];
				return true;
			} 
			else 
			{ // end of the collection has been reached
				index = collection.Count;
				return false;
			}
		}
	}

	/// <summary>
	/// This is the specific way to store a group of CardIWDataRecords so that they behave like a collection.
	/// </summary>
	public class CardIWDataRecordCollection: global::System.Collections.CollectionBase 
	{
		/// <summary>
		/// Boxes a copy of the insertion record into InnerList; DayOfActivityRecord fills its
		/// collection through this method during lazy decoding.
		/// </summary>
		internal void Add(CardIWDataRecord item)
		{
			this.InnerList.Add(item);
		}
		/// <summary>
		/// Gets the enumerators for the collection of CardIWDataRecords.
		/// </summary>
		/// <returns></returns>
		public CardIWDataRecordEnumerator GetEnumerator()
		{
			return new CardIWDataRecordEnumerator(this);
		}
		/// <summary>
		/// Gets CardIWDataRecord at a specific index from the collection.
		/// </summary>
		public CardIWDataRecord this[int index] 
		{
			get 
			{
				// Returns an unboxed copy of the stored CardIWDataRecord.
				return (CardIWDataRecord)this.InnerList[index];
			}
		}
	}

	/// <summary>
	/// Used to enumerate a list of CardIWDataRecords.
	/// </summary>
	public class CardIWDataRecordEnumerator : global::System.Collections.IEnumerator
	{
		/// <summary>
		/// Index runs from -1 through the valid positions to Count, as in the other enumerators.
		/// </summary>
		private int index;
		private CardIWDataRecord currentElement;
		private CardIWDataRecordCollection collection;
		internal CardIWDataRecordEnumerator(CardIWDataRecordCollection collection)
		{
			this.index = -1;
			this.collection = collection;
		}
		object global::System.Collections.IEnumerator.Current
		{
			get
			{
				return this.Current; // jump to implementation of Current property, see below
			}
		}
		public CardIWDataRecord Current
		{
			get
			{
				if (index == -1 || index >= collection.Count) 
				{
					throw new IndexOutOfRangeException("Enumerator not started.");
				}
				return this.currentElement;
			}
		}
		public void Reset()
		{
			index = -1;
			// A default CardIWDataRecord replaces the cached copy; Current stays unavailable until
			// MoveNext succeeds.
			this.currentElement = new CardIWDataRecord();
		}
		/// <summary>
		/// Each successful call copies the next insertion record into the cache and returns true;
		/// at the end it parks index at Count.
		/// </summary>
		public bool MoveNext() 
		{
			if(index < collection.Count - 1) 
			{ // still more records to process
				index++;
				this.currentElement = (CardIWDataRecord)collection[index];
				return true;
			} 
			else 
			{ // end of the collection has been reached
				index = collection.Count;
				return false;
			}
		}
	}

	/// <summary>
	/// This is the specific way to store a group of VUCalibrationRecords so that they behave like a collection.
	/// </summary>
	public class VUCalibrationRecordCollection: global::System.Collections.CollectionBase 
	{
		/// <summary>
		/// VUCalibrationRecord is a struct, so the stored item is a boxed copy independent of the
		/// argument.
		/// </summary>
		internal void Add(VUCalibrationRecord item)
		{
			this.InnerList.Add(item);
		}
		/// <summary>
		/// Gets the enumerators for the collection of VUCalibrationRecords.
		/// </summary>
		/// <returns></returns>
		public VUCalibrationRecordEnumerator GetEnumerator()
		{
			return new VUCalibrationRecordEnumerator(this);
		}
		/// <summary>
		/// Gets VUCalibrationRecord at a specific index from the collection.
		/// </summary>
		public VUCalibrationRecord this[int index] 
		{
			get 
			{
				// Unboxing yields a copy, so edits to the result do not change the stored
				// calibration record.
				return (VUCalibrationRecord)this.InnerList[index];
			}
		}
	}

	/// <summary>
	/// Used to enumerate a list of VUCalibrationRecords.
	/// </summary>
	public class VUCalibrationRecordEnumerator : global::System.Collections.IEnumerator
	{
		/// <summary>
		/// Same three index states as every enumerator in this file.
		/// </summary>
		private int index;
		private VUCalibrationRecord currentElement;
		private VUCalibrationRecordCollection collection;
		internal VUCalibrationRecordEnumerator(VUCalibrationRecordCollection collection)
		{
			this.index = -1;
			this.collection = collection;
		}
		object global::System.Collections.IEnumerator.Current
		{
			get
			{
				return this.Current; // jump to implementation of Current property, see below
			}
		}
		public VUCalibrationRecord Current
		{
			get
			{
				if (index == -1 || index >= collection.Count) 
				{
					throw new IndexOutOfRangeException("Enumerator not started.");
				}
				return this.currentElement;
			}
		}
		public void Reset()
		{
			index = -1;
			// The default calibration record is only a placeholder in the cache; Current throws
			// until MoveNext succeeds again.
			this.currentElement = new VUCalibrationRecord();
		}
		/// <summary>
		/// Steps forward while index is below Count-1, copying each calibration record into the
		/// cache; an empty collection returns false on the first call.
		/// </summary>
		public bool MoveNext() 
		{
			if(index < collection.Count - 1) 
			{ // still more records to process
				index++;
				this.currentElement = (VUCalibrationRecord)collection[index];
				return true;
			} 
			else 
			{ // end of the collection has been reached
				index = collection.Count;
				return false;
			}
		}
	}

	/// <summary>
	/// Defines bits whith various flags concerning the record and its history
	/// </summary>
	[Flags]
	public enum Status
	{
		/// <summary>
		/// Record is not archived yet.
		/// </summary>
		RemainsOnCard = 0x00000000,
		/// <summary>
		/// Record is archived in the company's premises. At the moment this flag is only available to the VU.
		/// </summary>
		Archived = 0x00000010,
		/// <summary>
		/// Record is archived in the national Authority's premises. At the moment this flag is not available to the VU.
		/// </summary>
		RemoteArchived = 0x00000020,
		/// <summary>
		/// Record has been included in a success analysis
		/// </summary>
		Analysed = 0x00000080
	}
}
