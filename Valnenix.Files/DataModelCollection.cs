/*
 * Base for record lists decoded from a raw block. The DataModel base keeps the bytes, and the
 * subclass constructor fills InnerList. Outside code can read the list but not change it: the
 * changing ICollection members throw. RecordInSlot lets a subclass re-read one fixed-size slot
 * from the stored bytes by its index.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Valnenix.System;

namespace Valnenix.Files
{
	public abstract class DataModelCollection<T> : DataModel, ICollection<T>
	{
		public DataModelCollection(byte[] data) : base(data)
		{
			// The list is created before the subclass constructor body runs, so subclasses can add
			// records there.
			InnerList = new List<T>();
		}

		public T this[int index] { get { return InnerList[index]; } }
		public int Count { get { return InnerList.Count; } }
		/// <summary>
		/// Always true, matching the explicit members below that refuse changes.
		/// </summary>
		public bool IsReadOnly { get { return true; } }

		public bool Contains(T item) { return InnerList.Contains(item); }
		public void CopyTo(T[] array, int arrayIndex) { InnerList.CopyTo(array, arrayIndex); }

		protected List<T> InnerList { get; }
		/// <summary>The bytes of the record in a slot of the record array that starts at firstRecord.</summary>
		protected byte[] RecordInSlot(int firstRecord, int recordSize, int slot) { return GetBytes().Subbyte(firstRecord + recordSize * slot, recordSize); }
		public IEnumerator<T> GetEnumerator() { return InnerList.GetEnumerator(); }
		IEnumerator IEnumerable.GetEnumerator() { return InnerList.GetEnumerator(); }
		/// <summary>
		/// These are implemented explicitly, so they are reachable only through an
		/// ICollection&lt;T&gt; reference, and there they throw NotSupportedException.
		/// </summary>
		void ICollection<T>.Add(T item) { throw new NotSupportedException(); }
		void ICollection<T>.Clear() { throw new NotSupportedException(); }
		bool ICollection<T>.Remove(T item) { throw new NotSupportedException(); }
	}
}
