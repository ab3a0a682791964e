/*
 * Walks an ActivityChangeInfoCollection by position for foreach, reading each element through the
 * collection indexer as MoveNext advances; index starts at -1, and Current is only valid after a
 * MoveNext that returned true.
 */
#pragma warning disable 1591

using System;
using System.Collections;
using Valnenix.System;

namespace Valnenix.Files {
    public class ActivityChangeInfoEnumerator : IEnumerator {
        private int index = -1;
        private ActivityChangeInfo currentElement;
        private ActivityChangeInfoCollection collection;

        internal ActivityChangeInfoEnumerator(ActivityChangeInfoCollection collection) {
            this.collection = collection;
        }

        object IEnumerator.Current {
            get {
                return this.Current;
            }
        }

        public ActivityChangeInfo Current {
            get {
                if ((index == -1) || (index >= collection.Count)) {
                    throw new IndexOutOfRangeException("Enumerator not started.");
                }

                return currentElement;
            }
        }

        public bool MoveNext() {
            // On an empty collection Count - 1 is -1, so the first call goes straight to index =
            // Count and returns false.
            if (index < (collection.Count - 1)) {
                index++;
                currentElement = collection[index];
                return true;
            }
            // Parking index at Count keeps Current throwing once the end has been passed.
            index = collection.Count;
            return false;
        }

        public void Reset() {
            index = -1;
            currentElement = default(ActivityChangeInfo);
        }
    }
}
