/*
 * Steps through a CalibrationRecordCollection by position, copying each CalibrationRecord struct
 * out of the collection indexer as MoveNext advances; Current throws until the first successful
 * MoveNext and again once the end has been passed.
 */
#pragma warning disable 1591

using System;
using System.Collections;

namespace Valnenix.Files {
    public class CalibrationRecordEnumerator : IEnumerator {
        private int index = -1;
        private CalibrationRecord currentElement;
        private CalibrationRecordCollection collection;

        internal CalibrationRecordEnumerator(CalibrationRecordCollection collection) {
            this.collection = collection;
        }

        object IEnumerator.Current {
            get {
                return this.Current;
            }
        }

        public CalibrationRecord Current {
            get {
                if ((index == -1) || (index >= collection.Count)) {
                    throw new IndexOutOfRangeException("Enumerator not started.");
                }

                return currentElement;
            }
        }

        public void Reset() {
            index = -1;
            // Reset returns index to -1 and replaces the held copy with an all-default record.
            currentElement = new CalibrationRecord();
        }

        public bool MoveNext() {
            if (index < (collection.Count - 1)) {
                index++;
                currentElement = collection[index];
                return true;
            }
            // Setting index to Count, rather than leaving it at Count - 1, is what makes Current
            // throw after the last record.
            index = collection.Count;
            return false;
        }
    }
}
