/*
 * Wraps a list of scan results that callers fill with Add and read by index or with foreach. Both
 * enumerator forms return the list's enumerator, so items come out in insertion order.
 */
using System.Collections.Generic;

namespace Valnenix.digiDevice
{
    public class WiFiScanInfoCollection : IEnumerable<WiFiScanInfo>
    {
        public WiFiScanInfoCollection()
        {
            this.list = new List<WiFiScanInfo>();
        }

        public void Add(WiFiScanInfo item)
        {
            this.list.Add(item);
        }

        #region IEnumerable<WiFiScanInfo> Members

        IEnumerator<WiFiScanInfo> IEnumerable<WiFiScanInfo>.GetEnumerator()
        {
            return this.list.GetEnumerator();
        }

        #endregion

        #region IEnumerable Members

        /// <summary>
        /// Because this is the same list enumerator, calling Add during a foreach makes the next
        /// step throw InvalidOperationException.
        /// </summary>
        global::System.Collections.IEnumerator global::System.Collections.IEnumerable.GetEnumerator()
        {
            return this.list.GetEnumerator();
        }

        #endregion

        private List<WiFiScanInfo>  list;

        /// <summary>
        /// Read-only access, and an index out of range throws from the list.
        /// </summary>
        public WiFiScanInfo this[int index]
        {
            get
            {
                return this.list[index];
            }
        }
    }
}
