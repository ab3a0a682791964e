using System;
using System.Collections;
using System.ComponentModel;

namespace Valnenix.digiDevice
{
    /// <summary>
    /// Represents a time zone.
    /// </summary>
    public class TimeZone
    {
        internal TimeZone(byte index, string description)
        {
            Index = index;
            Description = description;
        }

        /// <summary>
        /// Gets or sets the time zone index in the device.
        /// </summary>
        public byte Index { get; set; }
        /// <summary>
        /// Gets or sets the description of the time zone.
        /// </summary>
        public string Description { get; set; }
    }

    /// <summary>
    /// A collection of time zones.
    /// </summary>
    public class TimeZones : ReadOnlyCollectionBase, IListSource
    {
        /// <summary>
        /// Creates a new instance of type TimeZones.
        /// </summary>
        public TimeZones()
        {
            InnerList.Add(new TimeZone(0, Properties.Resources.TimeZone0));
            InnerList.Add(new TimeZone(1, Properties.Resources.TimeZone1));
            InnerList.Add(new TimeZone(2, Properties.Resources.TimeZone2));
            InnerList.Add(new TimeZone(3, Properties.Resources.TimeZone3));
        }

        /// <summary>
        /// Gets a time zone at the specified index.
        /// </summary>
        public TimeZone this[int index]
        {
            get { return (TimeZone)InnerList[index]; }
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
        /// Returns a list of the time zones that can be bound to a data source.
        /// </summary>
        public IList GetList()
        {
            return new ArrayList(InnerList);
        }

        /// <summary>
        /// Represents a time zone collection enumerator.
        /// </summary>
        public class Enumerator : IEnumerator
        {
            private int index = -1;
            private TimeZone current;
            private TimeZones collection;

            internal Enumerator(TimeZones collection)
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
            public TimeZone Current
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
