/*
 * Holds one float value with a reference to its owner. It can copy the value from another
 * instance, or write it to and read it from a stream through a formatter.
 */
namespace ProTitration {
	using System;
	using System.Threading;

	[Serializable]
	public class RemotableFloat : MarshalByRefObject {
		#region Variables and Properties

		public object parent = null;

		public float floatValue = 0;
		
		public Mutex tobeExclusivelyUsed = new Mutex();

		#endregion 


		public RemotableFloat(object parent) {
			this.parent = parent;
		}

		public RemotableFloat(object parent, float floatValue) {
			this.floatValue = floatValue;
			this.parent = parent;
		}
		
		public void CopyFrom(RemotableFloat remotableFloat) {
			floatValue = remotableFloat.floatValue;
		}

		public virtual void Serialize(System.IO.Stream stream, System.Runtime.Serialization.IFormatter formatter) {
			// Only the value is written, without parent or the mutex, so reading it back restores
			// just the number.
			formatter.Serialize(stream, floatValue);
		}
		
		public virtual void DeSerialize(System.IO.Stream stream, System.Runtime.Serialization.IFormatter formatter) {
			floatValue = (float)formatter.Deserialize(stream);
		}		
	}
}
