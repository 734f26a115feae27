/*
 * Holds a run's detector entries and drives a titration run across worker threads. The collection
 * serializes its run metadata ahead of each entry and raises ListChanged on inserts and removals.
 * StartToRun is the main sequence. It checks device assignments, clears old points, asks for
 * confirmation, switches MP401 digital outputs and counts down. It then starts StartToRun_AI and
 * polls until isNotAskedToStop is reset, after which it saves, shuts outputs down and runs the
 * rinse countdowns. StartToRun_AI produces pH points into two buffers per detector, and StartToRun
 * consumes them. The tobeExclusivelyUsed mutex guards the buffers, and StopToRun is the shared
 * stop signal for every loop. UpdateEndPoint searches for end points afterwards in the collected
 * points, and DetectorSignalGenerator_MP411 replays a text file onto an MP411's analog outputs.
 */
using System;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.Runtime.CompilerServices;
using System.ComponentModel;
using System.Windows.Forms;
using System.Resources;
using System.Security.Permissions;
using System.Threading;
using System.Timers;
using DevExpress.Data;

namespace ProTitration
{
	// DetectorDataList
	[Serializable]
	public class DetectorDataList : CC_CollectionBase, IXtraListNotify	{
		/// <summary>
		/// Backing delegate for the ListChanged event; OnRecordChanged calls it after inserts and
		/// removals.
		/// </summary>
		private System.ComponentModel.ListChangedEventHandler	ListChangedHandlers; 
		// event list

		public SampleRun sampleRun = null;

		public bool isParametersChanged_CopyedTo_curDetectorDataList = true;
		
		/// <summary>
		/// Written by Serialize right after the base data and read back in the same position by
		/// DeSerialize.
		/// </summary>
		public enum enum_Usage {AvailableDevices, DataSavedInFile};			// enum_Usage
		public enum_Usage usage = enum_Usage.AvailableDevices;

		/// <summary>
		/// These metadata fields are serialized in the order title, content, operater, remark,
		/// dateTimeRun, and DeSerialize must read them back in that order. StartToRun resets
		/// dateTimeRun when the trigger fires and uses it to compute sampleRun.timeRun.
		/// </summary>
		public string title = "SampleRun";
		public string content = "OtO Spectrum";
		public string operater = "";
		public string remark = "";
		public DateTime dateTimeRun = System.DateTime.Now;

		/// <summary>
		/// Guards the detector point lists, the AI buffers and MP401 output states across the run
		/// thread, the AI thread and UpdateEndPoint. Each WaitOne is paired with a ReleaseMutex on
		/// the same thread, because a Mutex must be released by the thread that owns it.
		/// </summary>
		public Mutex tobeExclusivelyUsed = new Mutex();
		/// <summary>
		/// Created signalled; StartToRun sets it again just before the AI thread starts.
		/// </summary>
		public ManualResetEvent useDynamicRangesWhenCollectingData = new ManualResetEvent(true);

		/// <summary>
		/// When StartToRun_DI sees the digital input go HIGH, it sets isTriggered. StartToRun reads
		/// the flag: when true it begins a fresh collection and clears it.
		/// </summary>
		public Thread startToRun_DI = null;
		public bool isTriggered = false;

		/// <summary>
		/// Slot for the run thread; StartToRun sets it back to null at each exit.
		/// </summary>
		public Thread startToRun = null;
		/// <summary>
		/// Signalled means keep running. StopToRun resets it, and every loop here polls it with
		/// WaitOne(0), so a reset ends them all on their next pass. StartToRun sets it again at the
		/// end so the next run starts in the running state.
		/// </summary>
		public ManualResetEvent isNotAskedToStop = new ManualResetEvent(true);
		/// <summary>
		/// Its Elapsed handler, runTimeTimer_Elapsed, only calls StopToRun.
		/// </summary>
		public System.Timers.Timer runTimeTimer = null;

		/// <summary>
		/// CheckToRunDetectorSignalGenerator_MP411 creates the generator thread and its stop event.
		/// The thread nulls this field when it ends, and StartToRun waits on that null before
		/// saving.
		/// </summary>
		public Thread detectorSignalGenerator_MP411 = null;
		public ManualResetEvent isNotAskedToStop_DetectorSignalGenerator_MP411 = null;

		/// <summary>
		/// The AI thread nulls startToRun_AI when it finishes, and StartToRun polls for that.
		/// isFirstAI stays true until the first pass of the AI loop, which makes each detector
		/// record an extra baseline point at volume 0.
		/// </summary>
		public Thread startToRun_AI = null;
		public bool isFirstAI = true;

		/// <summary>
		/// Every new list starts with one DetectorData. Going through List.Add, that entry also
		/// passes OnInsertComplete, which sets its OwnerList and raises ItemAdded. Display ranges
		/// are set up only when a SampleRun ancestor exists.
		/// </summary>
		public DetectorDataList(object parent) : base(parent)
		{
			SequenceForm sequenceForm = (SequenceForm)Get_ParentObject("SequenceForm");
			sampleRun = (SampleRun)Get_ParentObject("SampleRun");

			DetectorData detectorData = new DetectorData(this, 1);
			Add(detectorData);

			if (sampleRun != null)
			{
				InitialDisplayedRanges();
			}
		}

		// Serialization and DeSerialize
		public override void Serialize(Stream stream, IFormatter formatter)
		{
			// Stream layout: base data, usage, the five metadata values, the item count, then each
			// item's own data. DeSerialize reads exactly this sequence.
			base.Serialize(stream,formatter);

			formatter.Serialize(stream,usage);
			formatter.Serialize(stream,title);
			formatter.Serialize(stream,content);
			formatter.Serialize(stream,operater);
			formatter.Serialize(stream,remark);
			formatter.Serialize(stream,dateTimeRun);

			formatter.Serialize(stream, Count);
			for(int i = 0; i < Count; i++)
			{
				this[i].Serialize(stream,formatter);
			}
		}
		/// <summary>
		/// Clears the list first, so the loaded entries replace the one the constructor added.
		/// MemberModified is cleared last because Clear, Add and OnInsertComplete all set it.
		/// Always returns true; a read failure surfaces as an exception from the formatter instead.
		/// </summary>
		public bool DeSerialize(Stream stream, IFormatter formatter)
		{
			base.DeSerialize(stream,formatter);

			usage = (enum_Usage)formatter.Deserialize(stream);
			title = (string)formatter.Deserialize(stream);
			content = (string)formatter.Deserialize(stream);
			operater = (string)formatter.Deserialize(stream);
			remark = (string)formatter.Deserialize(stream);
			dateTimeRun = (DateTime)formatter.Deserialize(stream);

			Clear();
			int count = (int)formatter.Deserialize(stream);
			for(int i = 0; i < count; i++)
			{
				// The entry is added before its own DeSerialize so that this[i] refers to it.
				Add(new DetectorData(this));
				this[i].DeSerialize(stream,formatter);
			}

			this.MemberModified = false;

			return true;
		}

		/// <summary>
		/// Returns the smallest of the per-detector minimum times, seeded from the first detector.
		/// With minima 2.5, 1.0 and 3.0 the result is 1.0. An empty list returns -1.
		/// </summary>
		public float GetMinimumTime()
		{
			float retVal = -1;
			for (int i = 0; i < Count; i++)
			{
				float val = this[i].detectorPointList.GetMinimumTime();
				
				if (i == 0)
				{
					retVal = val;
				}
				else
				{
					if (val < retVal)
					{
						retVal = val;
					}
				}
			}
			return retVal;
		}
		/// <summary>
		/// Mirror of GetMinimumTime: maxima 2.5, 4.0 and 3.0 give 4.0, and an empty list gives -1.
		/// </summary>
		public float GetMaximumTime()
		{
			float retVal = -1;
			for (int i = 0; i < Count; i++)
			{
				float val = this[i].detectorPointList.GetMaximumTime();
				
				if (i == 0)
				{
					retVal = val;
				}
				else
				{
					if (val > retVal)
					{
						retVal = val;
					}
				}
			}
			return retVal;
		}

		public void InitialDisplayedRanges()
		{
			for (int i = 0; i < this.Count; i++)
			{
				this[i].InitialDisplayedRanges(null);
			}
		}
		public void Update_displayedCurveList()
		{
			for (int i = 0; i < this.Count; i++)
			{
				this[i].Update_displayedCurveList();
			}
		}
		public void DisposeZommingAndScrollingControls()
		{
			for (int i = 0; i < this.Count; i++)
			{
				this[i].displayedCurveList.DisposeZommingAndScrollingControls();
			}
		}

		/// <summary>
		/// Sets OwnerList only on DetectorData values. ItemAdded is still raised for any inserted
		/// value, at the inserted index.
		/// </summary>
		protected override void OnInsertComplete(int index, Object value)
		{
			base.OnInsertComplete(index, value);

			DetectorData detectorData = value as DetectorData;
			if (detectorData != null)
				detectorData.OwnerList = this;
			
			this.OnRecordChanged(new System.ComponentModel.ListChangedEventArgs(ListChangedType.ItemAdded, index));

			MemberModified = true;
		}
		/// <summary>
		/// Raises ItemDeleted at the old index after the base class has removed the item.
		/// </summary>
		protected override void OnRemoveComplete(int index, Object value)
		{
			base.OnRemoveComplete(index, value);

			this.OnRecordChanged(new System.ComponentModel.ListChangedEventArgs(ListChangedType.ItemDeleted, index));

			MemberModified = true;
		}
		protected internal void OnRecordChanged(System.ComponentModel.ListChangedEventArgs e)
		{
			if (ListChangedHandlers != null)
				ListChangedHandlers(this, e);
		}

		// Interface DetectorDataList
		public int Add(DetectorData detectorData)
		{
			MemberModified = true;
			return List.Add(detectorData);
		}
		public bool Contains(DetectorData detectorData)
		{
			return List.Contains(detectorData);
		}
		public void Remove(DetectorData detectorData)
		{
			List.Remove(detectorData);

			MemberModified = true;
		}
		/// <summary>
		/// List.Clear does not pass through OnRemoveComplete, so no ItemDeleted notification is
		/// raised from this class when clearing.
		/// </summary>
		public void Clear()
		{
			List.Clear();

			MemberModified = true;
		}

		public void Insert(int index, DetectorData detectorData)
		{
			List.Insert(index, detectorData);

			MemberModified = true;
		}

		public int IndexOf(Object value)
		{
			return List.IndexOf( value );
		}

		/// <summary>
		/// The getter casts, so an entry that is not a DetectorData throws InvalidCastException.
		/// </summary>
		public DetectorData this[int index]
		{
			get
			{
				return (DetectorData)List[index];
			}
			set
			{
				List[index] = value;
			}
		}

		/// <summary>
		/// Returns null when the entry is absent (IndexOf gives -1) or is the last one. With Count
		/// 3, the entry at index 2 gives null and index 0 gives this[1].
		/// </summary>
		public DetectorData NextDetectorData(DetectorData detectorData)
		{
			int n = this.IndexOf(detectorData);
			if ((n >= 0) && (n + 1 < Count))
			{
				return this[n + 1];
			}
			else
			{
				return null;
			}
		}

		/// <summary>
		/// Returns null for the first entry and for an absent one, since -1 - 1 is negative.
		/// </summary>
		public DetectorData PreviousDetectorData(DetectorData detectorData)
		{
			int n = this.IndexOf(detectorData);
			if (n - 1 >= 0)
			{
				return this[n - 1];
			}
			else
			{
				return null;
			}
		}

		// event interface
		public event System.ComponentModel.ListChangedEventHandler ListChanged
		{
			// Synchronized accessors lock on this instance, so subscriptions from different
			// threads do not lose updates to the delegate.
			[MethodImplAttribute(MethodImplOptions.Synchronized)] 
			add
			{ 
				ListChangedHandlers += value; 
			}
			[MethodImplAttribute(MethodImplOptions.Synchronized)] 
			remove 
			{ 
				ListChangedHandlers -= value; 
			}
		}

		/// <summary>
		/// Polls the first detector's device and channel every 5 ms; every detector is assumed to
		/// share that device. It returns with isTriggered set as soon as the input reads HIGH. If
		/// StopToRun resets the stop event first, it returns with isTriggered left unchanged.
		/// </summary>
		public void StartToRun_DI()
		{
			SequenceForm sequenceForm = (SequenceForm)Get_ParentObject("SequenceForm");
			MainForm mainForm = null;
			if (sequenceForm != null)
			{
				mainForm = sequenceForm.mainForm;
			}
			else
			{
				mainForm = (MainForm)Get_ParentObject("MainForm");
			}

			Device device = mainForm.deviceList[this[0].pCInterfacePos];		// all detectorData use the same device
			while (isNotAskedToStop.WaitOne(0, true) == true)
			{
				int val = device.GetDI(this[0].deviceChannel);
				if (val == (int)DeviceConstant.DioDevice_DOUT_State.HIGH)
				{
					isTriggered = true;
					return;
				}
				Thread.Sleep(5);
			}
		}
		private void runTimeTimer_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
		{
			StopToRun();
		}

		/// <summary>
		/// Builds an MP411 at interface position 0 and connects; when the handle stays -1 nothing
		/// is generated. It imports raw data from a fixed file under systemDirectory and
		/// disconnects early if the file is missing. Each point is sent once the minutes since
		/// sampleRun.runDateTime exceed that point's time. For example, a point at 2.0 minutes with
		/// response 5.0 writes CalcDAData of 5.5 to channels 0 and 1 after two minutes. It ends
		/// when stopped or when every point has been sent, then nulls its thread field.
		/// </summary>
		public void DetectorSignalGenerator_MP411()
		{
			SequenceForm sequenceForm = (SequenceForm)Get_ParentObject("SequenceForm");
			MainForm mainForm = null;
			if (sequenceForm != null)
			{
				mainForm = sequenceForm.mainForm;
			}
			else
			{
				mainForm = (MainForm)Get_ParentObject("MainForm");
			}

			Used_Device used_Device_forMP411 = new Used_Device(null, Device.enum_DeviceType.MP411, MP411.enum_SubType.ch8_5V, false);
			used_Device_forMP411.PCInterfacePos = 0;
			MP411 mP411 = new MP411(this, used_Device_forMP411);
			mP411.TryToConnect();

			if (mP411.hDevice != -1)
			{
				DetectorData fileDetectorData = new DetectorData(null);				
				fileDetectorData.detectorPointList = new DetectorPointList(fileDetectorData);

				fileDetectorData.importRawData_FilaPathName = mainForm.systemDirectory + "\\RawDataFiles_TXT_ToBeImported\\Fat_88minutes.txt";
			
				if (File.Exists(fileDetectorData.importRawData_FilaPathName) == false)
				{
					mP411.DisConnect();

					detectorSignalGenerator_MP411 = null;
					return;
				}

				fileDetectorData.ImportRawData_Simplfied();

				TimeSpan ts = System.TimeSpan.FromSeconds(0);					// gains 0 second
				int k = 0;

				// StartToRun resets this event to end the loop; the loop also ends once k passes
				// the last imported point.
				isNotAskedToStop_DetectorSignalGenerator_MP411.Set();
				while ((isNotAskedToStop_DetectorSignalGenerator_MP411.WaitOne(0, true) == true) && (k < fileDetectorData.detectorPointList.Count))
				{
					// runDateTime is reset when StartToRun sees the trigger, so elapsed time is
					// measured from the start of the current collection.
					ts = System.DateTime.Now - sampleRun.runDateTime;
					float minute = fileDetectorData.detectorPointList[k].time;
					if (ts.TotalMinutes > minute)
					{	
						float response = fileDetectorData.detectorPointList[k].response;
						response = response * 1.1F;

						int hDevice = mP411.hDevice;
						int ch1 = 0;
						int DA_data1 = mP411.CalcDAData(ch1,response);

						int ch2 = 1;
						int DA_data2 = mP411.CalcDAData(ch2,response);
						
						int ret = MP411.MP411_DA_Data(hDevice, ch1, DA_data1);
						ret = MP411.MP411_DA_Data(hDevice, ch2, DA_data2);

						k++;
					}

					// The 10 ms sleep sets how closely outputs follow the file's times.
					Thread.Sleep(10);
				}

				mP411.DisConnect();
			}

			detectorSignalGenerator_MP411 = null;
		}
		/// <summary>
		/// A fresh signalled stop event is created for each start, so a reset left by the previous
		/// run does not stop the new thread.
		/// </summary>
		public void CheckToRunDetectorSignalGenerator_MP411()
		{
			isNotAskedToStop_DetectorSignalGenerator_MP411 = new ManualResetEvent(true);
			detectorSignalGenerator_MP411 = new Thread(DetectorSignalGenerator_MP411);
			detectorSignalGenerator_MP411.Priority = System.Threading.ThreadPriority.AboveNormal;
			detectorSignalGenerator_MP411.Start();
		}

		/// <summary>
		/// Under the mutex, any detector whose interface position is beyond deviceList is moved to
		/// position 0, channel 0. A detector whose channel is not below its device's
		/// availableChannels gets channel 0. For example, with two devices a detector at position 3
		/// becomes 0/0. Returns whether anything changed and, if the run form is open, queues a
		/// content refresh. The CheckToLoadedFormFile call is paired with CheckToReleaseFromFile on
		/// the way out.
		/// </summary>
		public bool CheckToUpdateConfiguredDevices()
		{
			SampleRun sampleRun = (SampleRun)Get_ParentObject("SampleRun");
			sampleRun.CheckToLoadedFormFile();

			SequenceForm sequenceForm = (SequenceForm)Get_ParentObject("SequenceForm");
			MainForm mainForm = null;
			if (sequenceForm != null)
			{
				mainForm = sequenceForm.mainForm;
			}
			else
			{
				mainForm = (MainForm)Get_ParentObject("MainForm");
			}

			tobeExclusivelyUsed.WaitOne();
			bool hasChanged = false;

			for (int k = 0; k < this.Count; k++)
			{
				DetectorData detectorData = this[k];

				int pCInterfacePos = detectorData.pCInterfacePos;
				if (pCInterfacePos >= mainForm.deviceList.Count)
				{
					detectorData.pCInterfacePos = 0;
					detectorData.deviceChannel = 0;
					hasChanged = true;
					continue;
				}

				Device device = mainForm.deviceList[pCInterfacePos];
				if (detectorData.deviceChannel >= device.availableChannels)
				{
					detectorData.deviceChannel = 0;
					hasChanged = true;
					continue;
				}
			}
			tobeExclusivelyUsed.ReleaseMutex();

			if (hasChanged == true)
			{
				if (sampleRun.sampleRunForm != null)
				{
					sampleRun.sampleRunForm.BeginInvoke(sampleRun.sampleRunForm.update_Contents_Delegate);
				}
			}
			
			sampleRun.CheckToReleaseFromFile();

			return hasChanged;
		}

		/// <summary>
		/// Runs on its own thread, started by StartToRun. It first reads each MP401 detector's
		/// starting pH into pH_Original, from the calibration or from the first simulation point.
		/// It stamps the calibration read time, clears motor speed flags and resets the AI buffers.
		/// It then loops until stopped, producing one (volume, pH) point per active detector per
		/// pass. On exit it drains leftovers and nulls startToRun_AI.
		/// </summary>
		public void StartToRun_AI()
		{
			SequenceForm sequenceForm = (SequenceForm)Get_ParentObject("SequenceForm");
			MainForm mainForm = null;
			if (sequenceForm != null)
			{
				mainForm = sequenceForm.mainForm;
			}
			else
			{
				mainForm = (MainForm)Get_ParentObject("MainForm");
			}

			float adValue = 0;

			tobeExclusivelyUsed.WaitOne();
			for (int k = 0; k < this.Count; k++)
			{
				DetectorData detectorData = this[k];
				CalibrationData calibrationData = mainForm.used_DeviceList[detectorData.pCInterfacePos].calibrationDataList[detectorData.deviceChannel];

				Device device = mainForm.deviceList[detectorData.pCInterfacePos];
				if (device.deviceType == Device.enum_DeviceType.MP401)
				{
					MP401 mP401 = (MP401)device;
					adValue = mP401.GetAD(detectorData.deviceChannel);
					if (detectorData.detectorPointList_Simulation == null)
					{
						detectorData.pH_Original = calibrationData.GetPH(adValue);
					}
					else
					{
						detectorData.pH_Original = detectorData.detectorPointList_Simulation[0].response;
					}
				}

				// This timestamp is the start of the volume interval used by the first loop pass.
				calibrationData.dateTimeGetAD_Latest = System.DateTime.Now;
				for (int i = 0; i < calibrationData.moterSpeedList.Count; i++)
				{
					calibrationData.moterSpeedList[i].speedApplied = false;
				}
			}
			for (int k = 0; k < this.Count; k++)
			{
				DetectorData detectorData = this[k];
				detectorData.detectorPointList_AIBf1.Clear();
				detectorData.detectorPointList_AIBf2.Clear();
				detectorData.start_sensitivity_Amplitude_Der2_IndexInList = -1;
				detectorData.end_sensitivity_Amplitude_Der2_IndexInList = -1;
				detectorData.newVolume_Latest = 0;
			}
			tobeExclusivelyUsed.ReleaseMutex();

			while (isNotAskedToStop.WaitOne(0, true) == true)
			{
				adValue = 0;
				for (int k = 0; k < this.Count; k++)
				{
					DetectorData detectorData = this[k];
					// Detectors that already reached their end point, and those not on an MP401,
					// produce no more points.
					if (detectorData.endPointDetected == true)
					{
						continue;
					}

					Device device = mainForm.deviceList[detectorData.pCInterfacePos];
					if (device.deviceType != Device.enum_DeviceType.MP401)
					{
						continue;
					}

					MP401 mP401 = (MP401)device;
					CalibrationData calibrationData = mainForm.used_DeviceList[detectorData.pCInterfacePos].calibrationDataList[detectorData.deviceChannel];
					System.DateTime dateTimeGetAD_Previous = calibrationData.dateTimeGetAD_Latest;

					float pH = 0;
					float volumeAdded = 0;
					if (detectorData.detectorPointList_Simulation == null)
					{
						adValue = mP401.GetAD(detectorData.deviceChannel);
						pH = calibrationData.GetPH(adValue);
						// The added volume is the minutes between dateTimeGetAD_Latest read before
						// and after the AD and pH calls, times flowRate_Latest. For example, 0.5
						// minutes at flow rate 2.0 adds 1.0.
						volumeAdded = (float)(calibrationData.dateTimeGetAD_Latest - dateTimeGetAD_Previous).TotalMinutes * calibrationData.flowRate_Latest;
					}
					else
					{
						// The simulation index is advanced before use. Running past the last point
						// stops the whole run and leaves the detector loop for this pass.
						detectorData.IndexForGetAD_detectorPointList_Simulation++;
						if (detectorData.IndexForGetAD_detectorPointList_Simulation >= detectorData.detectorPointList_Simulation.Count)
						{
							StopToRun();
							break;
						}

						pH = detectorData.detectorPointList_Simulation[detectorData.IndexForGetAD_detectorPointList_Simulation].response;
						if (detectorData.IndexForGetAD_detectorPointList_Simulation == 0)
						{
							volumeAdded = 0;
						}
						else
						{
							// In simulation, each point's time step is used as the added volume:
							// times 1.2 then 1.5 add 0.3.
							volumeAdded = detectorData.detectorPointList_Simulation[detectorData.IndexForGetAD_detectorPointList_Simulation].time - detectorData.detectorPointList_Simulation[detectorData.IndexForGetAD_detectorPointList_Simulation - 1].time;
						}
					}

					// On the first pass only, a baseline point at volume 0 is recorded with the
					// first pH, waiting for the mutex if necessary.
					if (isFirstAI == true)
					{
						tobeExclusivelyUsed.WaitOne();
						detectorData.detectorPointList_AIBf1.Add(new DetectorPoint(detectorData.detectorPointList_AIBf1, 0, pH));
						tobeExclusivelyUsed.ReleaseMutex();
					}

					// newVolume_Latest is the running total and becomes the x value of every
					// point.
					detectorData.newVolume_Latest = detectorData.newVolume_Latest + volumeAdded;

					// A zero-timeout try: when the mutex is free, parked points from AIBf2 are
					// moved into AIBf1 in arrival order before the new point. When the mutex is
					// busy, the point is parked in AIBf2 so this reading does not wait. Either
					// way, the points in AIBf1 stay in time order.
					if (tobeExclusivelyUsed.WaitOne(0, false) == true)
					{
						while (detectorData.detectorPointList_AIBf2.Count > 0)
						{
							detectorData.detectorPointList_AIBf1.Add(new DetectorPoint(detectorData.detectorPointList_AIBf1, detectorData.detectorPointList_AIBf2[0].time, detectorData.detectorPointList_AIBf2[0].response));
							detectorData.detectorPointList_AIBf2.RemoveAt(0);
						}
						detectorData.detectorPointList_AIBf1.Add(new DetectorPoint(detectorData.detectorPointList_AIBf1, detectorData.newVolume_Latest, pH));
						tobeExclusivelyUsed.ReleaseMutex();
					}
					else
					{
						detectorData.detectorPointList_AIBf2.Add(new DetectorPoint(detectorData.detectorPointList_AIBf2, detectorData.newVolume_Latest, pH));
					}
				}

				isFirstAI = false;
			}

			// Drains points still parked after the loop ends so none are lost before StartToRun's
			// final transfer.
			tobeExclusivelyUsed.WaitOne();
			for (int k = 0; k < this.Count; k++)
			{
				DetectorData detectorData = this[k];
				while (detectorData.detectorPointList_AIBf2.Count > 0)
				{
					detectorData.detectorPointList_AIBf1.Add(new DetectorPoint(detectorData.detectorPointList_AIBf1, detectorData.detectorPointList_AIBf2[0].time, detectorData.detectorPointList_AIBf2[0].response));
					detectorData.detectorPointList_AIBf2.RemoveAt(0);
				}
			}
			tobeExclusivelyUsed.ReleaseMutex();

			// Clearing startToRun_AI last tells StartToRun that all buffered points are now in
			// AIBf1.
			isFirstAI = true;
			startToRun_AI = null;
		}

		/// <summary>
		/// Runs one sample run from start to finish on the calling thread, which must not be the UI
		/// thread, since it sleeps and waits on the mutex for long spans. Early returns, on a
		/// reassigned device with no sequence form or on a No answer, restore the stopped state
		/// before the running counter is incremented.
		/// </summary>
		public void StartToRun()
		{
			System.TimeSpan ts;

			SequenceForm sequenceForm = (SequenceForm)Get_ParentObject("SequenceForm");
			MainForm mainForm = null;
			if (sequenceForm != null)
			{
				mainForm = sequenceForm.mainForm;
			}
			else
			{
				mainForm = (MainForm)Get_ParentObject("MainForm");
			}
			
			Sample sample = (Sample)Get_ParentObject("Sample");
			Sequence sequence = (Sequence)sampleRun.Get_ParentObject("Sequence");

			// A running sequence's start type wins; otherwise the sample run's own start type
			// decides between titrating and measuring only.
			Sequence.enum_StartType startType = Sequence.enum_StartType.Titration;
			if (sequence != null && sequence.startToRun != null)
			{
				startType = sequence.startType;
			}
			else
			{
				startType = sampleRun.startType;
			}

			// NO_used_deviceList
			bool needPreSetting = CheckToUpdateConfiguredDevices();		
			// Outside a sequence, reassigned devices abort the run with a message. Under a
			// sequence form, the run continues on the reassigned devices.
			if ((needPreSetting == true) && (sequenceForm == null))
			{
				MessageBox.Show("樣品測試內所指定的部份或全部的偵檢器來源不存在, 已被變更");

				isNotAskedToStop.Set();
				startToRun = null;

				sampleRun.image = null;

				return;
			}
			// CheckToUpdateConfiguredDevices already released its own load, so the run loads again
			// here. Each exit path below calls CheckToReleaseFromFile.
			sampleRun.CheckToLoadedFormFile();

			// Clears old points and peaks, and notes whether any detector's calibration asks for a
			// confirmation before starting.
			tobeExclusivelyUsed.WaitOne();
			bool hasAnyNeedToConfirmToStart = false;
			for (int i = 0; i < this.Count; i++)
			{
				DetectorData detectorData = this[i];

				detectorData.detectorPointList.Clear();

				detectorData.peakList.Clear();

				CalibrationData calibrationData = mainForm.used_DeviceList[detectorData.pCInterfacePos].calibrationDataList[detectorData.deviceChannel];
				if (calibrationData.needConfirmToStart == true)
				{
					hasAnyNeedToConfirmToStart = true;
				}
			}
			tobeExclusivelyUsed.ReleaseMutex();

			sampleRun.sampleRunForm.titrationData_UC.BeginInvoke(sampleRun.sampleRunForm.titrationData_UC.update_titrationData_Delegate);

			if (hasAnyNeedToConfirmToStart == true)
			{
				string titrationStr = "";
				if (startType == Sequence.enum_StartType.Titration)			
				{
					titrationStr = "開始滴定";
				}
				else												
				{
					titrationStr = "開始量測(不滴定)";
				}

				// Asked on the run window's thread: a message box looping on this thread takes X events the window waits for (Mono).
				DialogResult result = (DialogResult)sampleRun.sampleRunForm.Invoke(new Func<string, string, MessageBoxButtons, DialogResult>(MessageBox.Show), titrationStr, "請確認", MessageBoxButtons.YesNo);
				// Declining undoes what the start set up: stop event signalled, thread slot
				// cleared, image dropped, file released and the status caption reset.
				if (result == DialogResult.No)
				{
					if (sample == null || sample.startToRun == null)
					{
						sequenceForm.deviceIsRunning = false;
					}
					isNotAskedToStop.Set();
					startToRun = null;
					
					sampleRun.image = null;
					
					sampleRun.CheckToReleaseFromFile();

					sampleRun.sampleRunForm.BeginInvoke(sampleRun.sampleRunForm.status_barStaticItemCaptionChange_Delegate, "準備");
					
					return;
				}
			}

			// Sets Ch1 LOW on every MP401 in use, then waits about ten seconds before setting Ch2
			// LOW.
			tobeExclusivelyUsed.WaitOne();
			for (int k = 0; k < this.Count; k++)
			{
				DetectorData detectorData = this[k];
				Device device = mainForm.deviceList[detectorData.pCInterfacePos];

				if (device.deviceType == Device.enum_DeviceType.MP401)
				{
					MP401 mP401 = (MP401)device;
					mP401.dOutStates[(int)DeviceConstant.DeviceChannel1D_MP401.Ch1] = (int)DeviceConstant.DioDevice_DOUT_State.LOW;
					MP401.MP401_DO(mP401.hDevice, mP401.GetDoutState_Port(mP401.dOutStates));
				}
			}
			tobeExclusivelyUsed.ReleaseMutex();
			
			ProgressingForm progressingForm = new ProgressingForm();
			progressingForm.Show();
			progressingForm.totalCount = mainForm.used_DeviceList.secondsDelayBeforeTitration;
			progressingForm.Text = "請確認電極位置";
			progressingForm.UpdateProgressingControls(0);
			System.DateTime dtLast = System.DateTime.Now;
			// Ends once more than 10 seconds have passed, whatever secondsDelayBeforeTitration is,
			// refreshing the progress form about once a second.
			while (true)
			{
				ts = System.DateTime.Now - dtLast;
				if (ts.TotalSeconds > 10)
				{
					progressingForm.Dispose();
					break;
				}

				progressingForm.Text = "請確認電極位置";
				
				progressingForm.UpdateProgressingControls((int)ts.TotalSeconds);
				
				Thread.Sleep(1000);
			}
			
			tobeExclusivelyUsed.WaitOne();
			for (int k = 0; k < this.Count; k++)
			{
				DetectorData detectorData = this[k];
				Device device = mainForm.deviceList[detectorData.pCInterfacePos];
				
				if (device.deviceType == Device.enum_DeviceType.MP401)
				{
					MP401 mP401 = (MP401)device;
					mP401.dOutStates[(int)DeviceConstant.DeviceChannel1D_MP401.Ch2] = (int)DeviceConstant.DioDevice_DOUT_State.LOW;
					MP401.MP401_DO(mP401.hDevice, mP401.GetDoutState_Port(mP401.dOutStates));
				}
			}
			tobeExclusivelyUsed.ReleaseMutex();
			
			// An optional countdown before starting. The caption shows whole seconds left: with a
			// delay of 5 and 2.3 s elapsed it shows 2.
			if (mainForm.used_DeviceList.secondsDelayBeforeTitration > 0)
			{
				progressingForm = new ProgressingForm();
				progressingForm.Show();
				progressingForm.totalCount = mainForm.used_DeviceList.secondsDelayBeforeTitration;

				string titrationStr;
				if (startType == Sequence.enum_StartType.Titration)			
				{
					titrationStr = "開始滴定";
				}
				else												
				{
					titrationStr = "開始量測(不滴定)";
				}
				progressingForm.Text = mainForm.used_DeviceList.secondsDelayBeforeTitration.ToString() + " 秒後" + titrationStr;
				
				progressingForm.UpdateProgressingControls(0);
				dtLast = System.DateTime.Now;
				while (true)
				{
					ts = System.DateTime.Now - dtLast;
					if (ts.TotalSeconds > mainForm.used_DeviceList.secondsDelayBeforeTitration)
					{
						progressingForm.Dispose();
						break;
					}
					
					progressingForm.Text = ((int)(mainForm.used_DeviceList.secondsDelayBeforeTitration - (float)ts.TotalSeconds)).ToString() + " 秒後" + titrationStr;
					
					progressingForm.UpdateProgressingControls((int)ts.TotalSeconds);
					
					Thread.Sleep(1000);
				}
			}

			// Incremented only past the early returns and decremented at the very end of this
			// method. isTriggered is set so the first loop pass takes the trigger branch and
			// starts collecting at once. The stop event is signalled before the AI thread starts
			// so its loop does not exit immediately.
			mainForm.count_Running_DetectorDataList++;
			isTriggered = true;
			useDynamicRangesWhenCollectingData.Set();
			isNotAskedToStop.Set();
			startToRun_AI = new Thread(StartToRun_AI);
			startToRun_AI.Priority = System.Threading.ThreadPriority.Highest;
			startToRun_AI.Start();

			tobeExclusivelyUsed.WaitOne();
			for (int k = 0; k < this.Count; k++)
			{
				DetectorData detectorData = this[k];
				
				detectorData.endPointDetected = false;
				detectorData.endPointDetected_WaittingToStop = false;
			}
			tobeExclusivelyUsed.ReleaseMutex();

			SampleRunForm sampleRunForm = sampleRun.sampleRunForm;
			sampleRunForm.detectorCurve_UC.detectorCurve_DPB.Refresh();

			ts = new System.TimeSpan(0);
			System.DateTime dtLastUpdating = System.DateTime.Now;

			sampleRunForm.BeginInvoke(sampleRunForm.status_barStaticItemCaptionChange_Delegate, "等待啟動訊號");
			
			Device device0 = mainForm.deviceList[this[0].pCInterfacePos];
			if (startType == Sequence.enum_StartType.Titration)			
			{
				int n = 0;
				while (isNotAskedToStop.WaitOne(0, true) == true)
				{
					// Not triggered: moves buffered points into each detector's list and checks
					// for end points under the mutex. When every detector reports
					// endPointDetected, the run is stopped.
					if (isTriggered == false)
					{
						// to see whether read out the point or stop
						tobeExclusivelyUsed.WaitOne();
						for (int k = 0; k < this.Count; k++)
						{
							DetectorData detectorData = this[k];
							detectorData.TransferFromADBufferAndCheckForEndPointDetermination(mainForm, sampleRun, sequence);
						}
						tobeExclusivelyUsed.ReleaseMutex();

						bool toStop = true;										// All toStop, then stop
						for (int k = 0; k < this.Count; k++)
						{
							DetectorData detectorData = this[k];
							if (detectorData.endPointDetected == false)
							{
								toStop = false;
								break;
							}
						}
						if (toStop == true)
						{
							StopToRun();
						}

						// About every 2 s, repaints from n to the last index of detector 0's list.
						// With n at 40 and 61 points it repaints 40 to 60, and n becomes 60.
						ts = System.DateTime.Now - dtLastUpdating;
						if (ts.TotalSeconds > 2)								// 2 second to repaint
						{
							sampleRunForm.detectorCurve_UC.detectorCurve_DPB.BeginInvoke(sampleRunForm.detectorCurve_UC.detectorCurve_DPB.update_DPB_Delegate, n, this[0].detectorPointList.Count - 1);
							if (this[0].endPointDetected == true)				// the strip follows detector 1 only: once it is done, repaint all
							{
								sampleRunForm.detectorCurve_UC.detectorCurve_DPB.BeginInvoke(sampleRunForm.detectorCurve_UC.detectorCurve_DPB.update_DPB_Delegate, -1, -1);
							}
							n = this[0].detectorPointList.Count - 1;

							dtLastUpdating = System.DateTime.Now;
						}
					}
					else
					{
						// A trigger starts a fresh collection. Run time and point lists are reset,
						// each MP401 gets Ch0 HIGH and motor output at beginMoterSpeed, and the AI
						// buffers are reset. isFirstAI is set so the AI thread records a new
						// baseline.
						isTriggered = false;

						tobeExclusivelyUsed.WaitOne();
						sampleRun.runDateTime = System.DateTime.Now;
						for (int k = 0; k < this.Count; k++)
						{
							DetectorData detectorData = this[k];

							detectorData.detectorPointList.Clear();

							n = 0;
							dateTimeRun = System.DateTime.Now;
							dtLastUpdating = dateTimeRun;

							Device device = mainForm.deviceList[detectorData.pCInterfacePos];
							if ((device.deviceType == Device.enum_DeviceType.MP401))
							{
								MP401 mP401 = (MP401)device;
								mP401.dOutStates[(int)DeviceConstant.DeviceChannel1D_MP401.Ch0] = (int)DeviceConstant.DioDevice_DOUT_State.HIGH;
								MP401.MP401_DO(mP401.hDevice, mP401.GetDoutState_Port(mP401.dOutStates));

								CalibrationData calibrationData = mainForm.used_DeviceList[detectorData.pCInterfacePos].calibrationDataList[detectorData.deviceChannel];
								MP401.DA_Volt(mP401, mP401.hDevice, 0, calibrationData.beginMoterSpeed);
								calibrationData.dateTimeGetAD_Latest = System.DateTime.Now;
							}

							detectorData.detectorPointList_AIBf1.Clear();
							detectorData.detectorPointList_AIBf2.Clear();
							detectorData.start_sensitivity_Amplitude_Der2_IndexInList = -1;
							detectorData.end_sensitivity_Amplitude_Der2_IndexInList = -1;
							detectorData.newVolume_Latest = 0;
							isFirstAI = true;
						}
						tobeExclusivelyUsed.ReleaseMutex();

						// The arguments -1, -1 ask for a full repaint. The layout is then
						// rearranged and display ranges are set up again for the empty lists.
						sampleRunForm.detectorCurve_UC.detectorCurve_DPB.BeginInvoke(sampleRunForm.detectorCurve_UC.detectorCurve_DPB.update_DPB_Delegate, -1, -1);

						sampleRunForm.BeginInvoke(sampleRunForm.status_barStaticItemCaptionChange_Delegate, "正在接收偵檢器訊號");
						
						sampleRunForm.detectorCurve_UC.detectorCurve_DPB.haveToReArrangeLayOut.Set();
						InitialDisplayedRanges();
						sampleRunForm.detectorCurve_UC.detectorCurve_DPB.Refresh();

						sampleRun.isInWaitingState = false;

						if (sequenceForm != null)
						{
							sequenceForm.BeginInvoke(sequenceForm.gridControl_Sequence_InvalidateRow_Delegate, sampleRun);
						}
					}
				}	// End of while(isNotAskedToStop.WaitOne(0, true) == true) 

				// Waits until the AI thread has finished its final drain, so the transfer below
				// sees every point.
				while (startToRun_AI != null)
				{
					Thread.Sleep(200);
				}

				// read out the point before exiting completely
				tobeExclusivelyUsed.WaitOne();
				for (int k = 0; k < this.Count; k++)
				{
					DetectorData detectorData = this[k];
					detectorData.TransferFromADBufferAndCheckForEndPointDetermination(mainForm, sampleRun, sequence);
				}
				tobeExclusivelyUsed.ReleaseMutex();

				// Drops the AI scratch state and any simulation list, so the next run reads
				// hardware unless a new simulation list is assigned.
				for (int k = 0; k < this.Count; k++)
				{
					DetectorData detectorData = this[k];
					detectorData.detectorPointList_AIBf1.Clear();
					detectorData.detectorPointList_AIBf2.Clear();
					detectorData.start_sensitivity_Amplitude_Der2_IndexInList = -1;
					detectorData.end_sensitivity_Amplitude_Der2_IndexInList = -1;
					detectorData.newVolume_Latest = 0;
					if (detectorData.detectorPointList_Simulation != null)
					{
						detectorData.detectorPointList_Simulation.Clear();
						detectorData.detectorPointList_Simulation = null;
					}
				}
			}
			else													// measure only: pH_Original is read, the AI thread is asked to stop
			{
				// The AI thread's pre-loop phase still reads pH_Original; waiting for it keeps
				// that read finished before saving.
				StopToRun();
				while (startToRun_AI != null)
				{
					Thread.Sleep(200);
				}
			}

			// calculate
			sampleRun.timeRun = (float)(System.DateTime.Now - dateTimeRun).TotalMinutes;
			if (sampleRun.isInWaitingState == true)
			{
				sampleRun.isInWaitingState = false;
			}

			if (sequenceForm != null)
			{
				sequenceForm.BeginInvoke(sequenceForm.gridControl_Sequence_InvalidateRow_Delegate, sampleRun);
			}

			// Resetting repeatedly covers the generator setting its own event at start; the loop
			// ends when the generator thread nulls its field.
			while (detectorSignalGenerator_MP411 != null)
			{
				isNotAskedToStop_DetectorSignalGenerator_MP411.Reset();
				Thread.Sleep(50);
			}

			tobeExclusivelyUsed.WaitOne();

			for (int k = 0; k < this.Count; k++)
			{
				DetectorData detectorData = this[k];
				detectorData.peakList.Clear();
			}

			// Without a Sequence ancestor the sample run writes itself to its fileName with
			// BinaryFormatter, replacing any existing file.
			if (sequence == null)			// should save itself
			{
				Stream stream = new FileStream(sampleRun.fileName, FileMode.Create, FileAccess.Write, FileShare.Read);
				BinaryFormatter binaryFormatter = new BinaryFormatter();

				sampleRun.Serialize(stream, binaryFormatter);

				stream.Close();
			}
			else						// sequence will handle
			{
				sampleRun.Serialize(null, null);
			}

			// Setting allowNextSampleRunToRun lets the owning Sample proceed to its next run. The
			// device is marked idle when no Sample run thread remains.
			if(sample != null)
			{
				// good to go
				sample.allowNextSampleRunToRun.Set();
				if (sample.startToRun == null)
				{
					sampleRunForm.sequenceForm.deviceIsRunning = false;
				}
			}
			else
			{
				sampleRunForm.sequenceForm.deviceIsRunning = false;
			}

			tobeExclusivelyUsed.ReleaseMutex();

			// Shutdown order on each MP401: Ch1 HIGH and motor output 0, a 10 s wait, Ch3 LOW,
			// then a 10 s rinse countdown, and finally all outputs cleared.
			tobeExclusivelyUsed.WaitOne();
			for (int k = 0; k < this.Count; k++)
			{
				DetectorData detectorData = this[k];
				Device device = mainForm.deviceList[detectorData.pCInterfacePos];

				if (device.deviceType == Device.enum_DeviceType.MP401)
				{
					MP401 mP401 = (MP401)device;
					mP401.dOutStates[(int)DeviceConstant.DeviceChannel1D_MP401.Ch1] = (int)DeviceConstant.DioDevice_DOUT_State.HIGH;
					MP401.MP401_DO(mP401.hDevice, mP401.GetDoutState_Port(mP401.dOutStates));
					
					MP401.DA_Volt(mP401, mP401.hDevice, 0, 0);
				}
			}
			tobeExclusivelyUsed.ReleaseMutex();

			progressingForm = new ProgressingForm();
			progressingForm.Show();
			progressingForm.totalCount = mainForm.used_DeviceList.secondsDelayBeforeTitration;
			progressingForm.Text = "請確認電極位置";
			progressingForm.UpdateProgressingControls(0);
			dtLast = System.DateTime.Now;
			while (true)
			{
				ts = System.DateTime.Now - dtLast;
				if (ts.TotalSeconds > 10)
				{
					progressingForm.Dispose();
					break;
				}

				progressingForm.Text = "請確認電極位置";
				
				progressingForm.UpdateProgressingControls((int)ts.TotalSeconds);
				
				Thread.Sleep(1000);
			}

			tobeExclusivelyUsed.WaitOne();
			for (int k = 0; k < this.Count; k++)
			{
				DetectorData detectorData = this[k];
				Device device = mainForm.deviceList[detectorData.pCInterfacePos];
				
				if (device.deviceType == Device.enum_DeviceType.MP401)
				{
					MP401 mP401 = (MP401)device;
					mP401.dOutStates[(int)DeviceConstant.DeviceChannel1D_MP401.Ch3] = (int)DeviceConstant.DioDevice_DOUT_State.LOW;
					MP401.MP401_DO(mP401.hDevice, mP401.GetDoutState_Port(mP401.dOutStates));
				}
			}
			tobeExclusivelyUsed.ReleaseMutex();

			progressingForm = new ProgressingForm();
			progressingForm.Show();
			progressingForm.totalCount = 10;
			progressingForm.Text = "沖洗電極中";
			progressingForm.UpdateProgressingControls(0);
			dtLast = System.DateTime.Now;
			while (true)
			{
				ts = System.DateTime.Now - dtLast;
				if (ts.TotalSeconds > 10)
				{
					progressingForm.Dispose();
					break;
				}

				progressingForm.Text = "沖洗電極中";
				
				progressingForm.UpdateProgressingControls((int)ts.TotalSeconds);
				
				Thread.Sleep(1000);
			}

			tobeExclusivelyUsed.WaitOne();
			for (int k = 0; k < this.Count; k++)
			{
				DetectorData detectorData = this[k];
				Device device = mainForm.deviceList[detectorData.pCInterfacePos];
				
				if (device.deviceType == Device.enum_DeviceType.MP401)
				{
					MP401 mP401 = (MP401)device;
					mP401.ClearDOutStates_ProTitration_1(mP401.dOutStates);
					MP401.MP401_DO(mP401.hDevice, mP401.GetDoutState_Port(mP401.dOutStates));
				}
			}
			tobeExclusivelyUsed.ReleaseMutex();
			
			sampleRun.sampleRunForm.titrationData_UC.BeginInvoke(sampleRun.sampleRunForm.titrationData_UC.update_titrationData_Delegate);

			// Restores the stopped state, the same as the early exits: stop event signalled,
			// thread slot cleared, image dropped and file released.
			isNotAskedToStop.Set();
			startToRun = null;

			sampleRun.image = null;

			sampleRun.CheckToReleaseFromFile();

			sampleRunForm.BeginInvoke(sampleRunForm.status_barStaticItemCaptionChange_Delegate, "準備");

			if (sample != null && sample.allowNextSampleRunToRun.WaitOne(0, true) == true)				// Do not close because MessageBox & ^C
			{
				sequenceForm.BeginInvoke(sequenceForm.openOrCloseSampleRunForm_Delegate, sampleRun, false);
			}

			// Pairs with the increment made just before the AI thread started.
			mainForm.count_Running_DetectorDataList--;
		}
		/// <summary>
		/// Idempotent: only resets a signalled event. Every polling loop sees the reset on its next
		/// pass.
		/// </summary>
		public void StopToRun()
		{
			if (isNotAskedToStop.WaitOne(0, true) == true)
			{
				isNotAskedToStop.Reset();
			}
		}

		/// <summary>
		/// Searches the already collected points for end points, holding the mutex throughout. For
		/// each unresolved detector, Sensitivity_Amplitude_Der2 starts at the calibration value +
		/// 10, or 110 without devices, and drops by 10 each outer round. The first try therefore
		/// equals the calibration value, for example 30, then 20, then 10. A drop below 10 marks
		/// the detector out of limit, with both sensitivities set to -1. The outer loop ends when
		/// every detector is detected or out of limit, which the falling threshold guarantees.
		/// </summary>
		public void UpdateEndPoint()
		{
			SequenceForm sequenceForm = (SequenceForm)Get_ParentObject("SequenceForm");
			MainForm mainForm = null;
			if (sequenceForm != null)
			{
				mainForm = sequenceForm.mainForm;
			}
			else
			{
				mainForm = (MainForm)Get_ParentObject("MainForm");
			}
			Sequence sequence = (Sequence)sampleRun.Get_ParentObject("Sequence");

			tobeExclusivelyUsed.WaitOne();
			// check the atrributes first
			for (int k = 0; k < this.Count; k++)
			{
				DetectorData detectorData = this[k];
				detectorData.endPointDetected = false;
				// Both flags are cleared so a previous result does not carry into this search.
				detectorData.endPointDetected_WaittingToStop = false;		// lag of time to get to end point
				
				if (mainForm.used_DeviceList.Count > 0)
				{
					CalibrationData calibrationData = mainForm.used_DeviceList[detectorData.pCInterfacePos].calibrationDataList[detectorData.deviceChannel];
					detectorData.Sensitivity_Amplitude_Der2 = calibrationData.sensitivity_Amplitude_Der2 + 10;
				}
				else
				{
					detectorData.Sensitivity_Amplitude_Der2 = 110;
				}

				detectorData.outOfLimitSensitivity = false;
			}

			bool toExit = false;
			
			while (toExit == false)
			{
				for (int k = 0; k < this.Count; k++)
				{
					DetectorData detectorData = this[k];
					CalibrationData calibrationData = (mainForm.used_DeviceList.Count > 0) ? mainForm.used_DeviceList[detectorData.pCInterfacePos].calibrationDataList[detectorData.deviceChannel] : new CalibrationData(null);	// no device: a calibration's defaults
					
					if ((detectorData.endPointDetected == false) && (detectorData.outOfLimitSensitivity == false))
					{
						detectorData.Sensitivity_Amplitude_Der2 = detectorData.Sensitivity_Amplitude_Der2 - 10;
						if (detectorData.Sensitivity_Amplitude_Der2 < 10)
						{
							detectorData.outOfLimitSensitivity = true;

							detectorData.Sensitivity_Amplitude_Der2 = -1;
							detectorData.Sensitivity_TitrationVolume = -1;
							continue;
						}

						// The volume sensitivity starts 0.1 above its base and the inner loop
						// subtracts 0.1 before each pass. A base of 0.5 is therefore tried first,
						// then about 0.4, and so on down to about 0.
						if (mainForm.used_DeviceList.Count > 0)
						{
							detectorData.Sensitivity_TitrationVolume = calibrationData.sensitivity_TitrationVolume + 0.1f;
						}
						else
						{
							detectorData.Sensitivity_TitrationVolume = 0.6f;
						}

						// for the same signal, a finer sensitivity
						while ((detectorData.endPointDetected == false) && (detectorData.Sensitivity_TitrationVolume >= 0.1f))
						{
							detectorData.Sensitivity_TitrationVolume = detectorData.Sensitivity_TitrationVolume - 0.1f;

							// Scratch indices are reset before every pass so each sensitivity is
							// judged on a clean scan.
							detectorData.detectorPointList_AIBf1.Clear();
							detectorData.detectorPointList_AIBf2.Clear();
							detectorData.start_sensitivity_Amplitude_Der2_IndexInList = -1;
							detectorData.end_sensitivity_Amplitude_Der2_IndexInList = -1;
							// The scan starts at index 4 so that i - 3 is always a valid point.
							for (int i = 4; i < detectorData.detectorPointList.Count; i++)
							{
								if (detectorData.detectorPointList.Count >= 4)
								{
									// pH mode works in two stages. The first point past
									// pH_EndPoint, in the direction of pH_toStop, sets
									// EndPointTitrationVolume to its volume. A later point past
									// pH_toStop then marks detection. With pH_EndPoint 7 and
									// pH_toStop 8, the first response above 7 sets the volume and
									// the next one above 8 finishes.
									if (calibrationData.autoEndPointDetermination == false)		// use PH to determine
									{
										if (detectorData.endPointDetected_WaittingToStop == false)
										{
											if (!(((calibrationData.pH_toStop > calibrationData.pH_EndPoint) && (detectorData.detectorPointList[i].response > calibrationData.pH_EndPoint)) || 
												((calibrationData.pH_toStop < calibrationData.pH_EndPoint) && (detectorData.detectorPointList[i].response < calibrationData.pH_EndPoint))))
											{
												continue;
											}

											detectorData.EndPointTitrationVolume = detectorData.detectorPointList[i].time;
											detectorData.endPointDetected_WaittingToStop = true;

											detectorData.RecalculateAssay();
										}
										else
										{
											if (!(((calibrationData.pH_toStop > calibrationData.pH_EndPoint) && (detectorData.detectorPointList[i].response > calibrationData.pH_toStop)) || 
												((calibrationData.pH_toStop < calibrationData.pH_EndPoint) && (detectorData.detectorPointList[i].response < calibrationData.pH_toStop))))
											{
												continue;
											}

											detectorData.endPointDetected = true;

											break;
										}
									}
									else										// use Der2 to determine
									{
										// Three first derivatives over the last three intervals
										// give two second derivatives. Their absolute difference
										// is stored on point i - 2 as its amplitude.
										detectorData.der1_PtPrev1 = (detectorData.detectorPointList[i].response - detectorData.detectorPointList[i - 1].response) / (detectorData.detectorPointList[i].time - detectorData.detectorPointList[i - 1].time);
										detectorData.der1_PtPrev2 = (detectorData.detectorPointList[i - 1].response - detectorData.detectorPointList[i - 2].response) / (detectorData.detectorPointList[i - 1].time - detectorData.detectorPointList[i - 2].time);
										detectorData.der1_PtPrev3 = (detectorData.detectorPointList[i - 2].response - detectorData.detectorPointList[i - 3].response) / (detectorData.detectorPointList[i - 2].time - detectorData.detectorPointList[i - 3].time);

										detectorData.der2_PtPrev2 = (detectorData.der1_PtPrev1 - detectorData.der1_PtPrev2) / (detectorData.detectorPointList[i - 1].time - detectorData.detectorPointList[i - 2].time);
										detectorData.der2_PtPrev3 = (detectorData.der1_PtPrev2 - detectorData.der1_PtPrev3) / (detectorData.detectorPointList[i - 2].time - detectorData.detectorPointList[i - 3].time);

										detectorData.detectorPointList[i - 2].amplitude_Der2 = System.Math.Abs(detectorData.der2_PtPrev2 - detectorData.der2_PtPrev3);

										// The first point above the threshold fixes the start
										// index, and each later point above it moves the end
										// index.
										if (detectorData.start_sensitivity_Amplitude_Der2_IndexInList == -1)
										{
											if (detectorData.detectorPointList[i - 2].amplitude_Der2 > detectorData.sensitivity_Amplitude_Der2)
											{
												detectorData.start_sensitivity_Amplitude_Der2_IndexInList = i - 2;
											}
										}
										else
										{
											if (detectorData.detectorPointList[i - 2].amplitude_Der2 > detectorData.sensitivity_Amplitude_Der2)
											{
												detectorData.end_sensitivity_Amplitude_Der2_IndexInList = i - 2;
											}
											else
											{
												if (detectorData.end_sensitivity_Amplitude_Der2_IndexInList != -1)
												{
													// The end point is confirmed once a point below the
													// threshold lies more than
													// sensitivity_TitrationVolume past the end index. It
													// is placed midway between the start and end
													// volumes: start 10.0 and end 10.6 give 10.3.
													if ((detectorData.detectorPointList[i - 2].time - detectorData.detectorPointList[detectorData.end_sensitivity_Amplitude_Der2_IndexInList].time) > detectorData.sensitivity_TitrationVolume)
													{
														detectorData.EndPointTitrationVolume = ((detectorData.detectorPointList[detectorData.end_sensitivity_Amplitude_Der2_IndexInList].time - detectorData.detectorPointList[detectorData.start_sensitivity_Amplitude_Der2_IndexInList].time) / 2f) + detectorData.detectorPointList[detectorData.start_sensitivity_Amplitude_Der2_IndexInList].time;						
														detectorData.endPointDetected = true;
														detectorData.RecalculateAssay();
														break;
													}
												}											
											}
										}
									}
								}
							}
						}

						// Scratch state is cleared after each detector's search so the live AI
						// code starts from -1 indices.
						detectorData.detectorPointList_AIBf1.Clear();
						detectorData.detectorPointList_AIBf2.Clear();
						detectorData.start_sensitivity_Amplitude_Der2_IndexInList = -1;
						detectorData.end_sensitivity_Amplitude_Der2_IndexInList = -1;
					}
				}

				bool toFinish = true;
				for (int k = 0; k < this.Count; k++)
				{
					DetectorData detectorData = this[k];
					if ((detectorData.endPointDetected == false) && (detectorData.outOfLimitSensitivity == false))
					{
						toFinish = false;
						break;
					}
				}

				if (toFinish == true)
				{
					toExit = true;
				}
			}

			tobeExclusivelyUsed.ReleaseMutex();

			return;
		}

		/// <summary>
		/// Writes a fixed-width text summary: title, sequence name, a header row, then one row per
		/// detector. Columns are left-padded to widths 6, 12, 16, 10, 10, 22, 30 and 12. pH and
		/// volume are rounded to one decimal and the assay to two, so a pH of 7.46 prints as 7.5.
		/// The generation time is written last.
		/// </summary>
		public void ExportRawData_Txt(string filePathName)
		{
			Sequence sequence = (Sequence)Get_ParentObject("Sequence");

			// FileMode.Create replaces an existing report; FileShare.Read lets others read the
			// file while it is being written.
			Stream stream =  new FileStream(filePathName, FileMode.Create, FileAccess.Write, FileShare.Read);
			StreamWriter streamWriter = new StreamWriter(stream);
			try
			{
				streamWriter.WriteLine("{0}", "滴定數據摘要報告表");
				streamWriter.WriteLine("{0}", sequence.Name);
				streamWriter.WriteLine("{0}", "----------------------------------------------------------------------------");
				
				string line = "  批次        序號            名稱      原PH    當量點體積        定量結果%           日期時間                 有當量點";
				streamWriter.WriteLine("{0}", line);

				streamWriter.WriteLine("{0}", "----------------------------------------------------------------------------");
				for (int i = 0; i < this.Count; i++)
				{
					line = StringHelper.GetLeftPadddedString(this[i].IndexInList_1_Based_Sample.ToString(), 6) 
						 + StringHelper.GetLeftPadddedString(this[i].IndexInList_1_Based_SummaryTitrationData.ToString(), 12)
						 + StringHelper.GetLeftPadddedString(this[i].Name, 16)
						 + StringHelper.GetLeftPadddedString(Convert.ToString(System.Math.Round(this[i].PH_Original, 1)), 10)
						 + StringHelper.GetLeftPadddedString(Convert.ToString(System.Math.Round(this[i].EndPointTitrationVolume, 1)), 10)
						 + StringHelper.GetLeftPadddedString(Convert.ToString(System.Math.Round(this[i].Assay, 2)), 22)
						 + StringHelper.GetLeftPadddedString(Convert.ToString(this[i].RunDateTime), 30)
						 + StringHelper.GetLeftPadddedString(Convert.ToString(this[i].EndPointDetected), 12)
					;
					streamWriter.WriteLine("{0}", line);
				}
				streamWriter.WriteLine("{0}", "----------------------------------------------------------------------------");

				streamWriter.WriteLine("{0}", "製表時間: " + System.DateTime.Now.ToString());
			}
			catch (Exception)
			{	
				// An exception while writing is swallowed here after the writer and stream are
				// closed.
				streamWriter.Close();
				stream.Close();
			}
			streamWriter.Close();
			stream.Close();
		}
	}	// DetectorDataList
}
