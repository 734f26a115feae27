/*
 * Keeps an ordered list of RemotableFloat items whose parent is this list. The list can be filled
 * by a deep copy of another list or of an IndexedFloatValueList. It is streamed as a count
 * followed by each item's value, and DeSerialize reads back exactly that layout; for example,
 * values 2.5 and 3 are written as 2, 2.5, 3.
 */
namespace ProTitration {
	using System;
	using System.Collections;
	using System.Threading;

	[Serializable]
	public class RemotableFloatList : MarshalByRefObject {
		#region Variables and properties 

		ArrayList	arrayList = new ArrayList();

		public Mutex tobeExclusivelyUsed = new Mutex();
		
		public object parent = null;
		#endregion 


		public RemotableFloatList(object parent) {
			this.parent = parent;
		}
		
		public void CopyFrom(RemotableFloatList remotableFloatList) {
			Clear();
			
			for(int ii = 0; ii < remotableFloatList.Count; ii++) {
				// Each copy is a new object with this list as parent, so the two lists share no
				// items.
				RemotableFloat remotableFloat = new RemotableFloat(this);
				remotableFloat.CopyFrom(remotableFloatList[ii]);
				Add(remotableFloat);
			}
		}
		
		public void Serialize(System.IO.Stream stream, System.Runtime.Serialization.IFormatter formatter) {
			formatter.Serialize(stream, Count);
			
			for(int ii = 0; ii < Count; ii++) {
				this[ii].Serialize(stream, formatter);
			}
		}
		
		public bool DeSerialize(System.IO.Stream stream, System.Runtime.Serialization.IFormatter formatter) {
			// Existing items are discarded first, so the result holds only what the stream
			// supplies.
			Clear();
			
			int count = (int)formatter.Deserialize(stream);
			for(int ii = 0; ii < count; ii++) {
				Add(new RemotableFloat(this));
				
				this[ii].DeSerialize(stream, formatter);
			}
			
			return true;
		}
		
		public int Add(RemotableFloat remotableFloat) {
			arrayList.Add(remotableFloat);
			return arrayList.Count - 1;
		}
		
		public int Count { get { return arrayList.Count; } }
		
		public bool Contains(RemotableFloat remotableFloat) {
			// RemotableFloat does not override Equals, so this matches by reference, not by equal
			// value.
			if(arrayList.IndexOf(remotableFloat) > -1) {
				return true;
			}
			return false;
		}
		
		public void Remove(RemotableFloat remotableFloat) {
			arrayList.Remove(remotableFloat);
		}
		
		public void Clear() {
			arrayList.Clear();
		}
		
		public void Insert(int index, RemotableFloat remotableFloat) {
			arrayList.Insert(index, remotableFloat);
		}
		
		public int IndexOf(object value) {
			return arrayList.IndexOf(value);
		}

		public RemotableFloat this[int index] {
			get { return (RemotableFloat)arrayList[index]; }
			set { arrayList[index] = value; }
		}
		
		public void CopyFrom(IndexedFloatValueList indexedFloatValueList) {
			Clear();
			
			for(int ii = 0; ii < indexedFloatValueList.Count; ii++) {
				Add(new RemotableFloat(this, indexedFloatValueList[ii].floatValue));
			}
		}
	}
}
