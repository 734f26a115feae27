/*
 * Keeps an ordered, typed list of MoterSpeed items. It raises ListChanged on each insert, removal
 * and clear, sets OwnerList on inserted items and marks itself modified when changed. Serialize
 * writes the base header, then the count, then each item in order. DeSerialize rebuilds the list
 * by adding a fresh item with this list as parent before filling it from the stream.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.IO;
using System.Windows.Forms;
using System.Resources;

using DevExpress.Data;

namespace ProTitration
{
	[Serializable]
	public class MoterSpeedList : CC_CollectionBase, IXtraListNotify
	{

#region Constructor
		public MoterSpeedList(object parent):base(parent)
		{
		}

#endregion

#region Copy



		/// <summary>
		/// Each copy is added before its data is copied, so OnInsertComplete has already set its
		/// owner when MoterSpeed.CopyFrom runs.
		/// </summary>
		public void CopyFrom(MoterSpeedList moterSpeedList)
		{
			this.Clear();
			for(int i = 0; i < moterSpeedList.Count; i++)
			{
				MoterSpeed moterSpeedCopy = new MoterSpeed(this);
				this.Add(moterSpeedCopy);
				moterSpeedCopy.CopyFrom(moterSpeedList[i]);
			}
		}
#endregion
#region LOAD SAVE
		public override void  Serialize(Stream stream, IFormatter formatter)
		{
			base.Serialize (stream, formatter);
			formatter.Serialize(stream,this.Count);
			for(int i = 0; i < this.Count; i++)
			{
				this[i].Serialize(stream,formatter);
			}
		}



		public override bool  DeSerialize(Stream stream, IFormatter  formatter)
		{
			base.DeSerialize (stream, formatter);
			
			// Clear raises a Reset event and sets MemberModified, which is why the flag is cleared
			// again at the end.
			this.Clear();
			int count = (int)(formatter.Deserialize(stream));
			for(int i = 0; i < count; i++)
			{
				// The item must be added first so that this[i] refers to it when its data is read.
				this.Add(new MoterSpeed(this));
				this[i].DeSerialize(stream,formatter);
			}

			this.MemberModified = false;
			
			return true;
		}

#endregion

#region methods		
		protected override void OnInsertComplete(int index, object value)
		{
			base.OnInsertComplete (index, value);
			// OwnerList is set only when the inserted value is a MoterSpeed.
			MoterSpeed moterSpeed = value as MoterSpeed;
            if (moterSpeed != null)
            {
                moterSpeed.OwnerList = this;
            }
			this.OnRecordChanged(new ListChangedEventArgs(ListChangedType.ItemAdded, index));
			this.MemberModified = true;		
		}

		protected override void OnRemoveComplete(int index, object value)
		{
			base.OnRemoveComplete (index, value);
			this.OnRecordChanged(new ListChangedEventArgs(ListChangedType.ItemDeleted, index));
			this.MemberModified = true;		
		}

		protected override void OnClearComplete()
		{
			base.OnClearComplete ();
			// Reset events carry index -1; the flag is not set here, because the Clear wrapper
			// sets it.
			this.OnRecordChanged(new ListChangedEventArgs(ListChangedType.Reset, -1));
		}

		#endregion
#region events declaration

		public event ListChangedEventHandler ListChanged;

		#endregion


		#region event handling procedure

		protected internal void OnRecordChanged(ListChangedEventArgs e)
		{
			// Does nothing when no handler is subscribed.
			if(this.ListChanged != null)
				this.ListChanged(this,e);	
		}
#endregion

#region Collection implement

		public int Add(MoterSpeed moterSpeed)
		{
			this.MemberModified = true;
			return List.Add(moterSpeed);
		}

		public bool Contains(MoterSpeed moterSpeed)
		{
			return List.Contains(moterSpeed);
		}

		public void Remove(MoterSpeed moterSpeed)
		{
			List.Remove(moterSpeed);
			this.MemberModified = true;
		}
		public new void Clear() 
		{
			List.Clear();
			this.MemberModified = true;
		}
		public void Insert(int index, MoterSpeed moterSpeed) 
		{
			List.Insert(index, moterSpeed);
			this.MemberModified = true;
		}
		public int IndexOf(object value) 
		{
			return List.IndexOf(value);
		}
		public MoterSpeed this[int index] 
		{
			get 
			{
				return (MoterSpeed) List[index];
			}
			set 
			{
				List[index] = value;
			}
		}

#endregion

#region method
		/// <summary>
		/// Returns null when the item is not in the list or is the last one. Example: with Count 3
		/// and the item at index 2, 3 &lt; 3 fails.
		/// </summary>
		public MoterSpeed NextMoterSpeed(MoterSpeed moterSpeed)
		{
			int index = this.IndexOf(moterSpeed);
			if(index >= 0 && index+1 < this.Count)
			{
				return this[index+1];
			}
			else
			{
				return null;
			}
		}
		public MoterSpeed PreviousMoterSpeed(MoterSpeed moterSpeed)
		{
			int index = this.IndexOf(moterSpeed);
			// A missing item gives index -1 and the first item gives 0; both make index-1
			// negative, so both return null.
			if (index -1 >= 0)
				return this[index -1 ];
			else
				return null;
	
		}
#endregion
		
	}
}
