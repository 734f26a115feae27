using System;
using System.Collections;
using System.IO;
using System.Runtime.Serialization;

namespace ProTitration
{
	/// <summary>
	/// Modification log written inside every MBRObj and CC_CollectionBase record. It derives from
	/// neither, because their constructors create one. The record is the entry count followed by
	/// the entries, so an empty log writes 0.
	/// </summary>
	[Serializable]
	public class ModiLogList
	{
		#region Variables

		public object parent = null;

		private ArrayList modiLogs = new ArrayList();

		#endregion

		#region Constructor
		public ModiLogList(object parent)
		{
			this.parent = parent;
		}
		#endregion

		#region Serialize/DeSerialize
		public void Serialize(Stream stream, IFormatter formatter)
		{
			formatter.Serialize(stream, modiLogs.Count);
			for (int i = 0; i < modiLogs.Count; i++)
			{
				formatter.Serialize(stream, modiLogs[i]);
			}
		} // Serialize

		public bool DeSerialize(Stream stream, IFormatter formatter)
		{
			modiLogs.Clear();
			int count = (int)formatter.Deserialize(stream);
			for (int i = 0; i < count; i++)
			{
				modiLogs.Add((string)formatter.Deserialize(stream));
			}
			return true;
		} // DeSerialize
		#endregion
	} // class ModiLogList
} // namespace ProTitration
