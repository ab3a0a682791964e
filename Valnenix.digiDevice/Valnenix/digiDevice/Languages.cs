using System.ComponentModel;
using System.Collections;

namespace Valnenix.digiDevice
{
    /// <summary>
    /// A data & time languages collection.
    /// </summary>
    public class Languages : ReadOnlyCollectionBase, IListSource
    {
        internal Languages() { }

        internal void Add(Language language)
        {
            InnerList.Add(language);
        }

        internal void Sort()
        {
            InnerList.Sort(new Comparer());
        }

        private class Comparer : IComparer
        {
            public int Compare(object x, object y)
            {
                return string.Compare((x as Language).NativeName, (y as Language).NativeName);
            }
        }

        /// <summary>
        /// Gets a language at the specified index.
        /// </summary>
        public Language this[int index]
        {
            get { return (Language)InnerList[index]; }
        }

        /// <summary>
        /// Returns an enumerator that iterates through the collection.
        /// </summary>
        public new Enumerator GetEnumerator()
        {
            return new Enumerator(this);
        }

        /// <summary>
        /// Gets a value indicating whether the collection is a collection of lists.
        /// </summary>
        public bool ContainsListCollection
        {
            get { return false; }
        }

        /// <summary>
        /// Returns a list of the languages that can be bound to a data source.
        /// </summary>
        public IList GetList()
        {
            return new ArrayList(InnerList);
        }

        /// <summary>
        /// Represents a data & time languages collection enumerator.
        /// </summary>
        public class Enumerator : IEnumerator
        {
            private int index = -1;
            private Language current;
            private Languages collection;

            internal Enumerator(Languages collection)
            {
                index = -1;
                this.collection = collection;
            }

            object IEnumerator.Current
            {
                get { return Current; }
            }

            /// <summary>
            /// Gets the current element in the collection.
            /// </summary>
            public Language Current
            {
                get
                {
                    if (index == -1 || index >= collection.Count)
                    {
                        throw new global::System.IndexOutOfRangeException("Enumerator not started.");
                    }

                    return current;
                }
            }

            /// <summary>
            /// Advances the enumerator to the next element of the collection.
            /// </summary>
            public bool MoveNext()
            {
                if (index < collection.Count - 1)
                {
                    index++;
                    current = collection[index];
                    return true;
                }
                else
                {
                    index = collection.Count;
                    return false;
                }
            }

            /// <summary>
            /// Sets the enumerator to its initial position, which is before the first element in the collection.
            /// </summary>
            public void Reset()
            {
                index = -1;
                current = null;
            }
        }
    }
}
