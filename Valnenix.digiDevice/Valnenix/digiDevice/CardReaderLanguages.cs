using System.ComponentModel;
using System.Text;
using System;
using System.Collections;

namespace Valnenix.digiDevice
{
    /// <summary>
    /// A card reader languages collection.
    /// </summary>
    public class CardReaderLanguages : ReadOnlyCollectionBase, IListSource
    {
        private SetConfiguration setConfig;
        private CardReaderLanguage currentLanguage;

        internal CardReaderLanguages(byte[] data, SetConfiguration setConfig) 
        {
            this.setConfig = setConfig;
            string cultures = Encoding.ASCII.GetString(data);
            string[] list = cultures.Split(new char[] { '\0' }, StringSplitOptions.RemoveEmptyEntries);
            currentLanguage = new CardReaderLanguage(list[0]);
            for (int i = 1; i < list.Length; i++)
            {
                InnerList.Add(new CardReaderLanguage(list[i]));
            }
            if (InnerList.Count == 0)
            {
                InnerList.Add(CurrentLanguage);
            }
        }

        /// <summary>
        /// Gets or sets the current language of the DigiCard II+.
        /// </summary>
        public CardReaderLanguage CurrentLanguage
        {
            get { return currentLanguage; }
            set
            {
                currentLanguage = value;
                setConfig(value.ToBytes());
            }
        }

        /// <summary>
        /// Gets a card reader language at the specified index.
        /// </summary>
        public CardReaderLanguage this[int index]
        {
            get { return (CardReaderLanguage)InnerList[index]; }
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
        /// Returns a list of the card reader languages that can be bound to a data source.
        /// </summary>
        public IList GetList()
        {
            return new ArrayList(InnerList);
        }

        /// <summary>
        /// Represents a card reader languages collection enumerator.
        /// </summary> 
        public class Enumerator : IEnumerator
        {
            private int index = -1;
            private CardReaderLanguage current;
            private CardReaderLanguages collection;

            internal Enumerator(CardReaderLanguages collection)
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
            public CardReaderLanguage Current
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
