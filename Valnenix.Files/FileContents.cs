/*
 * Stores FileContent items under a string key built from file ID, record type and occurrence, and
 * reads them back by key or by insertion position. Add builds the key, throws
 * DuplicateSectionException if the key already exists, and then stores the item. The Contains
 * overloads and indexers rebuild the same key, so a lookup matches only when all three parts
 * produce the same text. The constructor also creates the TREPs dictionary that callers reach
 * through the property.
 */
using System;
using System.Collections;
using System.Linq;
using Valnenix.System;
namespace Valnenix.Files;
public class FileContents : global::System.Collections.Specialized.NameObjectCollectionBase {
    internal FileContents() {
        this.TREPs = new TREPDictionary();
    }
    internal void Add(FileContent item) {
        var key = this.getItemKey(item);
        // BaseGetAllKeys returns an array of every key, which is scanned, so each Add costs time
        // linear in the item count.
        if (this.BaseGetAllKeys().Contains(key)) {
            string idstring;
            // The message leaves out the record type when it is null or empty.
            if (string.IsNullOrEmpty(item.recordType)) {
                idstring = string.Format("{0}, {1}", item.fileID, item.fileOccurrence);
            } else {
                idstring = string.Format("{0}, {1}, {2}", item.fileID, item.recordType, item.fileOccurrence);
            }
            throw new DuplicateSectionException(string.Format(Properties.Resources.DuplicateSectionException, idstring));
        }
        this.BaseAdd(key, item);
    }
    public bool Contains(string fileID, string recordType, int fileOccurrence) {
        return this.BaseGetAllKeys().Contains(this.getItemKey(fileID, recordType, fileOccurrence));
    }
    public bool Contains(string fileID, RecordType recordType, int fileOccurrence) {
        return this.BaseGetAllKeys().Contains(this.getItemKey(fileID, recordType.ToString(), fileOccurrence));
    }
    public bool Contains(string fileID, int fileOccurrence) {
        return this.BaseGetAllKeys().Contains(this.getItemKey(fileID, fileOccurrence));
    }
    public FileContent this[string fileID, string recordType, int fileOccurrence] => (FileContent)this.BaseGet(this.getItemKey(fileID, recordType, fileOccurrence));
    public FileContent this[string fileID, RecordType recordType, int fileOccurrence] => (FileContent)this.BaseGet(this.getItemKey(fileID, recordType.ToString(), fileOccurrence));
    public FileContent this[string fileID, int fileOccurrence] => (FileContent)this.BaseGet(this.getItemKey(fileID, fileOccurrence));
    /// <summary>
    /// The position follows the order in which items were added.
    /// </summary>
    public FileContent this[int index] => (FileContent)this.BaseGet(index);
    /// <summary>
    /// foreach over a FileContents variable binds to this method and yields FileContent items.
    /// Enumerating through the IEnumerable interface instead uses the base enumerator, which yields
    /// keys.
    /// </summary>
    public FileContentsEnumerator GetEnumerator() {
        return new FileContentsEnumerator(this);
    }
    public TREPDictionary TREPs { get; private set; }
    private string getItemKey(FileContent item) {
        return this.getItemKey(item.fileID, item.recordType, item.fileOccurrence);
    }
    /// <summary>
    /// Uses an empty record type, so this matches items whose record type was "" or null, since
    /// concatenating null adds nothing.
    /// </summary>
    private string getItemKey(string fileID, int fileOccurrence) {
        return this.getItemKey(fileID, "", fileOccurrence);
    }
    private string getItemKey(string fileID, string recordType, int fileOccurrence) {
        // The occurrence is padded to four digits, so file ID "05", empty type and occurrence 3
        // give "050003". The parts are joined with no separator.
        return fileID + recordType + string.Format("{0:0000}", fileOccurrence);
    }
}
/// <summary>
/// Starts before the first item at -1. MoveNext increments first, so the first call yields index 0.
/// Count is re-read on every step, and Current keeps the last item after MoveNext returns false.
/// </summary>
public class FileContentsEnumerator : global::System.Collections.Generic.IEnumerator<FileContent> {
    int index;
    FileContents collection;
    internal FileContentsEnumerator(FileContents collection) {
        this.index = -1;
        this.collection = collection;
        this.Current = null;
    }
    public FileContent Current { get; private set; }
    object IEnumerator.Current {
        get { return Current; }
    }
    void IDisposable.Dispose() {
    }
    public bool MoveNext() {
        if (++this.index >= this.collection.Count) {
            return false;
        }
        this.Current = this.collection[this.index];
        return true;
    }
    public void Reset() {
        this.index = -1;
    }
}
public class FileContent {
    public string fileID { get; private set; }
    public string recordType { get; private set; }
    public int fileOccurrence { get; private set; }
    public int noOfRecords { get; private set; }
    public int fileLength { get; private set; }
    public byte[] contents { get; internal set; }
    /// <summary>
    /// The shorter constructors all feed the five-argument one. A missing record type becomes "", a
    /// missing occurrence becomes 0 and a missing record count becomes 1.
    /// </summary>
    public FileContent(string fileID, int fileOccurrence, int fileLength)
        : this(fileID, "", fileOccurrence, 1, fileLength) {
    }
    public FileContent(string fileID, string recordType, int fileLength)
        : this(fileID, recordType, 0, 1, fileLength) {
    }
    public FileContent(string fileID, string recordType, int noOfRecords, int fileLength)
        : this(fileID, recordType, 0, noOfRecords, fileLength) {
    }
    public FileContent(string fileID, string recordType, int occurrence, int noOfRecords, int fileLength) {
        this.fileID = fileID;
        this.recordType = recordType;
        this.fileOccurrence = occurrence;
        this.noOfRecords = noOfRecords;
        this.fileLength = fileLength;
    }
}
