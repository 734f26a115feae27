/*
 * Keeps the ordered devices used for a titration plus a delay in seconds before titration, and
 * tracks changes through MemberModified. Adding a device gives it a line colour by its position,
 * and the insert and remove hooks set the device's owner and raise ListChanged. Streaming writes
 * base data, the delay, the count and then each device; DeSerialize reads them back in the same
 * order and clears the modified flag. CopyFrom duplicates another list's delay and devices and
 * asks any owning SampleRun to load before the copy and release after it.
 */
namespace ProTitration {
	using System;
	using System.ComponentModel;
	using System.Drawing;

	public class Used_DeviceList : CC_CollectionBase, DevExpress.Data.IXtraListNotify {

		public Used_DeviceList(object parent) : base(parent) {
		}

		/// <summary>
		/// Default delay of 5 seconds until a load or copy replaces it.
		/// </summary>
		public int secondsDelayBeforeTitration = 5;

		public override void Serialize(System.IO.Stream stream, System.Runtime.Serialization.IFormatter formatter) {
			base.Serialize(stream, formatter);
			
			formatter.Serialize(stream, secondsDelayBeforeTitration);
			
			formatter.Serialize(stream, Count);
			
			for(int ii = 0; ii < Count; ii++) {
				this[ii].Serialize(stream, formatter);
			}
		}
		
		public override bool DeSerialize(System.IO.Stream stream, System.Runtime.Serialization.IFormatter formatter) {
			base.DeSerialize(stream, formatter);
			
			secondsDelayBeforeTitration = (int)formatter.Deserialize(stream);
			
			Clear();
			
			int count = (int)formatter.Deserialize(stream);
			for(int ii = 0; ii < count; ii++) {
				Add(new Used_Device(this));
				
				this[ii].DeSerialize(stream, formatter);
			}
			
			// Clear and Add both set MemberModified to true during the load, so it is reset here
			// to leave a freshly read list marked unchanged.
			MemberModified = false;
			
			return true;
		}
		
		protected override void OnInsertComplete(int index, object value) {
			base.OnInsertComplete(index, value);
			// update the OwnerList property of the new Used_Device to this collection
			Used_Device used_Device = value as Used_Device;
			// Only Used_Device values get their OwnerList set, but the ItemAdded event is raised
			// for any value.
			if (used_Device != null) {
				used_Device.OwnerList = this;
			}
			// raise an event
			OnRecordChanged(new ListChangedEventArgs(ListChangedType.ItemAdded, index));
		}

		protected override void OnRemoveComplete(int index, object value) {
			base.OnRemoveComplete(index, value);
			// raise an event
			OnRecordChanged(new ListChangedEventArgs(ListChangedType.ItemDeleted, index));
		}

		// A custom ListChanged event, fired whenever the collection is being modified.
		protected internal void OnRecordChanged(ListChangedEventArgs e) {
			if (ListChanged != null) {
				ListChanged(this, e);
			}
		}
		
		public int Add(Used_Device used_Device) {
			int ii = List.Add(used_Device);
			
			// Colour follows the position just taken: 0 blue, 1 black, 2 red, 3 green, 4 gray, and
			// 5 or later black. So the third device added to an empty list is red.
			if(IndexOf(used_Device) == 0) {
				used_Device.LineColor = Color.Blue;
			}
			else
			if(IndexOf(used_Device) == 1) {
				used_Device.LineColor = Color.Black;
			}
			else
			if(IndexOf(used_Device) == 2) {
				used_Device.LineColor = Color.Red;
			}
			else
			if(IndexOf(used_Device) == 3) {
				used_Device.LineColor = Color.Green;
			}
			else
			if(IndexOf(used_Device) == 4) {
				used_Device.LineColor = Color.Gray;
			}
			else {
				used_Device.LineColor = Color.Black;
			}
			
			MemberModified = true;
			
			return ii;
		}
		
		public bool Contains(Used_Device used_Device) {
			return List.Contains(used_Device);
		}
		
		public bool Contains(string name) {
			for(int ii = 0; ii < Count; ii++) {
				if(this[ii].name == name) {
					return true;
				}
			}
			
			return false;
		}
		
		public void Remove(Used_Device used_Device) {
			List.Remove(used_Device);
			MemberModified = true;
		}
		
		public void Clear() {
			List.Clear();
			MemberModified = true;
		}
		
		public void Insert(int index, Used_Device used_Device) {
			List.Insert(index, used_Device);
			MemberModified = true;
		}
		
		public int IndexOf(object value) {
			return List.IndexOf(value);
		}

		public Used_Device this[int index] {
			get { return (Used_Device)List[index]; }
			set { List[index] = value; }
		}
		
		public Used_Device this[string name] {
			get {
				for(int ii = 0; ii < Count; ii++) {
					if(this[ii].name == name) {
						return (Used_Device)List[ii];
					}
				}
				
				return null;
			}
			
			// Replaces only the first device with that name; if none matches, nothing is stored.
			set {
				for(int ii = 0; ii < Count; ii++) {
					if(this[ii].name == name) {
						List[ii] = value;
						break;
					}
				}
			}
		}
		
		// A custom ListChanged event, fired whenever the list changes.
		public event ListChangedEventHandler ListChanged;
		
		public void CopyFrom(Used_DeviceList used_DeviceList) {
			// Both lists need a non-null parent, or GetType throws. The test compares the exact
			// type name, so a type derived from SampleRun is not treated as one.
			Type objectType = parent.GetType();
			SampleRun sampleRunPossessor = null;
			if(objectType.Name == "SampleRun") {
				sampleRunPossessor = (SampleRun)parent;
			}
			
			objectType = used_DeviceList.parent.GetType();
			SampleRun sampleRunPossessee = null;
			if(objectType.Name == "SampleRun") {
				sampleRunPossessee = (SampleRun)used_DeviceList.parent;
			}
			
			// Each owning SampleRun is asked to load before the copy and to release afterwards, so
			// the release calls bracket all the device copies.
			if(sampleRunPossessor != null) {
				sampleRunPossessor.CheckToLoadedFormFile();
			}
			if(sampleRunPossessee != null) {
				sampleRunPossessee.CheckToLoadedFormFile();
			}
			
			secondsDelayBeforeTitration = used_DeviceList.secondsDelayBeforeTitration;
			Clear();
			
			for(int ii = 0; ii < used_DeviceList.Count; ii++) {
				Used_Device usedDevice = new Used_Device(this);
				// The device is added before its data is copied, so it is already in this list and
				// has its position colour.
				Add(usedDevice);
				
				usedDevice.CopyFrom(used_DeviceList[ii]);
			}
			
			if(sampleRunPossessor != null) {
				sampleRunPossessor.CheckToReleaseFromFile();
			}
			if(sampleRunPossessee != null) {
				sampleRunPossessee.CheckToReleaseFromFile();
			}
		}

		#region Properties 

		public int SecondsDelayBeforeTitration {
			get { return secondsDelayBeforeTitration; }
			set {
				// Setting the current value again, say 5 to 5, returns early and leaves
				// MemberModified untouched.
				if (SecondsDelayBeforeTitration == value) {
					return;
				}
			
				secondsDelayBeforeTitration = value;
				MemberModified = true;
			}
		}
		#endregion
	}
}
