using System;
using System.Collections;
using System.ComponentModel;

namespace Valnenix.digiDevice
{
    /// <summary>
    /// Represents a name ordering convention.
    /// </summary>
    public class NamingConvention
    {
        internal NamingConvention(int index, string description)
        {
            Index = index;
            Description = description;
        }

        /// <summary>
        /// Gets the internal index in the device.
        /// </summary>
        public int Index { get; private set; }
        /// <summary>
        /// Gets the description of the convention.
        /// </summary>
        public string Description { get; private set; }
    }

    /// <summary>
    /// A name ordering converntions collection.
    /// </summary>
    public class NamingConventions : ReadOnlyCollectionBase, IListSource
    {
        /// <summary>
        /// Creates a new instance of type NamingConventions.
        /// </summary>
        public NamingConventions()
        {
            InnerList.Add(new NamingConvention(0, Properties.Resources.NamingConvention0));
            InnerList.Add(new NamingConvention(1, Properties.Resources.NamingConvention1));
            InnerList.Add(new NamingConvention(2, Properties.Resources.NamingConvention2));
        }

        /// <summary>
        /// Gets a name ordering convention at the specified index.
        /// </summary>
        public NamingConvention this[int index]
        {
            get { return (NamingConvention)InnerList[index]; }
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
        /// Returns a list of the naming conventions that can be bound to a data source.
        /// </summary>
        public IList GetList()
        {
            return new ArrayList(InnerList);
        }

        /// <summary>
        /// Represents a name ordering conventions collection enumerator.
        /// </summary>
        public class Enumerator : IEnumerator
        {
            private int index = -1;
            private NamingConvention current;
            private NamingConventions collection;

            internal Enumerator(NamingConventions collection)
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
            public NamingConvention Current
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
