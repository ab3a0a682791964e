/*
 * Records per-section signature checks and an overall verification outcome.
 * SectionResultCollection keys each SectionResult by file ID plus a zero-padded occurrence, and
 * its own enumerator yields typed elements by index. VerifySignatureResult owns one collection and
 * fills it through AddSuccess and AddFailure. Combine merges two results into the first.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace Valnenix.Files
{
    public class SectionResult
    {
        public SectionResult(string fileID, int fileOccurrence, bool success)
        {
            this.fileID = fileID;
            this.fileOccurrence = fileOccurrence;
            this.success = success;
        }

        public string fileID { get; private set; }

        public int fileOccurrence { get; private set; }

        public bool success { get; private set; }
    }

    /// <summary>
    /// NameObjectCollectionBase keeps insertion order, so items can be read back by key or by
    /// position.
    /// </summary>
    public class SectionResultCollection : global::System.Collections.Specialized.NameObjectCollectionBase
    {
        internal void Add(string fileID, int fileOccurrence, bool success)
        {
            Add(new SectionResult(fileID, fileOccurrence, success));
        }

        internal void Add(SectionResult result)
        {
            // If a key is already present, BaseAdd adds a second entry, and key lookup then
            // returns the first entry with that key.
            base.BaseAdd(ItemKey(result.fileID, result.fileOccurrence), result);
        }

        private string ItemKey(string fileID, int fileOccurrence)
        {
            // A fileID "A" with occurrence 3 gives the key "A0003". Occurrences above 9999 simply
            // produce more digits.
            return fileID + String.Format("{0:0000}", fileOccurrence);
        }

        /// <summary>
        /// This public method hides the base enumerator, so foreach over the collection gets
        /// SectionResult elements rather than key strings.
        /// </summary>
        public SectionResultEnumerator GetEnumerator()
        {
            return new SectionResultEnumerator(this);
        }

        public SectionResult this[string fileID, int fileOccurrence]
        {
            get
            {
                return (SectionResult)base.BaseGet(ItemKey(fileID, fileOccurrence));
            }
        }

        public SectionResult this[int index]
        {
            get
            {
                return (SectionResult)base.BaseGet(index);
            }
        }
    }

    public class SectionResultEnumerator : IEnumerator
    {
        /// <summary>
        /// An index of -1 means "before the first element". After the end, MoveNext sets the index
        /// to Count, so Current throws in both states.
        /// </summary>
        private int index = -1;
        private SectionResult currentElement;
        private SectionResultCollection collection;

        internal SectionResultEnumerator(SectionResultCollection collection)
        {
            this.collection = collection;
        }

        object IEnumerator.Current
        {
            get
            {
                return Current;
            }
        }

        public SectionResult Current
        {
            get
            {
                if ((index == -1) || (index >= collection.Count))
                {
                    throw new IndexOutOfRangeException("Enumerator not started.");
                }

                return currentElement;
            }
        }

        public bool MoveNext()
        {
            if (index < (collection.Count - 1))
            {
                index++;
                // The element is cached here, so Current does not re-read the collection.
                currentElement = collection[index];
                return true;
            }
            else
            {
                // Parking the index at Count keeps later MoveNext calls returning false until
                // Reset is called.
                index = collection.Count;
                return false;
            }
        }

        public void Reset()
        {
            index = -1;
            currentElement = null;
        }
    }

    public class VerifySignatureResult
    {
        /// <summary>
        /// By default a result is Success with no exception, and one built from an exception is
        /// always Error.
        /// </summary>
        internal VerifySignatureResult() : this(VerifyResult.Success, null) { }

        internal VerifySignatureResult(VerifyResult result) : this(result, null) { }

        internal VerifySignatureResult(VerifySignatureException exception) : this(VerifyResult.Error, exception) { }

        internal VerifySignatureResult(VerifyResult result, VerifySignatureException exception)
        {
            this.Result = result;
            this.Exception = exception;
            this.SectionResults = new SectionResultCollection();
        }


        internal void AddFailure(string fileID, int fileOccurrence)
        {
            this.SectionResults.Add(fileID, fileOccurrence, false);
        }

        internal void AddSuccess(string fileID, int fileOccurrence)
        {
            this.SectionResults.Add(fileID, fileOccurrence, true);
        }

        /// <summary>
        /// Mutates and returns r1, and r2's sections are appended to it. r2's status replaces r1's
        /// only when r1 is Unsigned or Success and r2 is not Unsigned. So r1 Success with r2 Error
        /// gives Error, while r1 Error with r2 Success stays Error.
        /// </summary>
        internal static VerifySignatureResult Combine(VerifySignatureResult r1, VerifySignatureResult r2)
        {
            VerifySignatureResult result = r1;
            foreach (SectionResult sr in r2.SectionResults)
            {
                result.SectionResults.Add(sr);
            }

            if ((result.Result == VerifyResult.Unsigned) || (result.Result == VerifyResult.Success))
            {
                if (r2.Result != VerifyResult.Unsigned)
                {
                    result.Result = r2.Result;
                    // The exception moves together with the status, so the two always agree.
                    result.Exception = r2.Exception;
                }
            }

            return result;
        }

        #region Properties

        public VerifyResult Result { get; internal set; }

        public VerifySignatureException Exception { get; internal set; }

        public SectionResultCollection SectionResults { get; private set; }

        #endregion


    }
}
