/*
 * Holds one titration sequence: its samples, a shared detector channel list and quantitation
 * settings, which it saves to and loads from a single binary file in a fixed order. StartToRun
 * works through the samples one at a time, normally on a background thread, using two
 * ManualResetEvents. allowNextSampleToRun gates each sample start and is reset when a sample is
 * launched. isNotAskedToStop keeps the loop alive until StopToRun or completion resets it. The
 * helper methods walk every SampleRun of every Sample, loading each run from file before working
 * on it and releasing it afterwards.
 */
using Microsoft.Win32;
using System;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using System.Runtime.Serialization.Formatters.Binary;
using System.Threading;

namespace ProTitration
{
	[Serializable]
	public class Sequence : MBRObj
	{
		/// <summary>
		/// Raises an ItemChanged notification on the owning list at this sequence's index, so bound
		/// views refresh; does nothing when the sequence is in no list.
		/// </summary>
		public void OnRecordChanged()
		{
			if (this.OwnerList != null)
				this.OwnerList.OnRecordChanged(new System.ComponentModel.ListChangedEventArgs(ListChangedType.ItemChanged, this.OwnerList.IndexOf(this)));
		}

		public enum enum_StartType
		{
			Titration, MeasureOnly
		};

		public enum_StartType startType = enum_StartType.Titration;

		private SequenceList ownerList = null;
		public SampleList sampleList = null;
		public SequenceForm sequenceForm = null;
		public Used_DeviceList usedDetectorList = null;
		public QuantitationSettings quantitationSettings = null;

		public string folderToSaveTo = "";

		public System.Threading.ManualResetEvent allowNextSampleToRun = new System.Threading.ManualResetEvent(true); // check if next sample is allowed to run, set=Allowed, reset=Not allow
		public System.Threading.ManualResetEvent isNotAskedToStop = new System.Threading.ManualResetEvent(true); // there is a macro for stop, check if it is "not asked to stop"
		public System.Threading.Thread startToRun = null; // allow sample startToRun here
		public Sample runningSample = null;

		/// <summary>
		/// The parent must be a SequenceForm, or the cast throws. The constructor seeds six MP401
		/// channels, indices 0 to 5, all on interface position 0 with automatic peak identification
		/// off.
		/// </summary>
		public Sequence(object parent)
			: base(parent)
		{
			this.sampleList = new SampleList(this);
			this.sequenceForm = (SequenceForm)parent;

			this.usedDetectorList = new Used_DeviceList(this);

			this.quantitationSettings = new QuantitationSettings(this);

			Used_Device uDet = null;
			for (int i = 0; i < 6; ++i)
			{
                uDet = new Used_Device(this.usedDetectorList, Device.enum_DeviceType.MP401, MP401.enum_SubType.ch6_24bit, false);
                uDet.PCInterfacePos = 0;
                uDet.ChannelIndexIn_Device = i;
                uDet.Auto_DoPeakIdentification = false;

				this.usedDetectorList.Add( uDet );
			}

			SequenceForm oSeqForm = (SequenceForm)this.Get_ParentObject("SequenceForm");
			MainForm mainForm = oSeqForm.mainForm;
		}


		/// <summary>
		/// Writes the file only when MemberModified is set; otherwise the sample list is asked to
		/// serialize with a null stream and formatter. FileMode.Create overwrites any earlier
		/// sequence_structure.bin.
		/// </summary>
		public void Serialize()
		{ // Serialize my structure to sequence_structure.bin file
			if (this.MemberModified == true)
			{
				string filePath = this.folderToSaveTo + "\\sequence_structure.bin";
				Stream stream = new FileStream(filePath, FileMode.Create, FileAccess.Write, FileShare.Read);
				try
				{
					BinaryFormatter formatter = new BinaryFormatter();

					// The write order here (base, detectors, quantitation, samples) must match the
					// read order in DeSerialize.
					base.Serialize(stream, formatter);

					this.usedDetectorList.Serialize(stream, formatter);
					this.quantitationSettings.Serialize(stream, formatter);

					this.MemberModified = true; // In calling of following Serialize, PCInterface will be saved, so set "true" here
					this.sampleList.Serialize(stream, formatter);
				}
				finally
				{
					stream.Close();
				}
			}
			else
			{
				this.sampleList.Serialize(null, null);
			}
			// Cleared in both branches, so an unmodified sequence is not rewritten next time.
			this.MemberModified = false;
		}

		/// <summary>
		/// Any exception returns false. Parts read before the failure keep their new values, and
		/// MemberModified is cleared only when all four parts load.
		/// </summary>
		public override bool DeSerialize(Stream stream, System.Runtime.Serialization.IFormatter formatter)
		{
			try
			{
				base.DeSerialize(stream, formatter);
				this.usedDetectorList.DeSerialize(stream, formatter);
				this.quantitationSettings.DeSerialize(stream, formatter);
				this.sampleList.DeSerialize(stream, formatter);
				this.MemberModified = false;
			}
			catch
			{
				return false;
			}

			return true;
		}


		internal SequenceList OwnerList
		{
			get
			{
				return this.ownerList;
			}

			set
			{
				this.ownerList = value;
			}
		}

		/// <summary>
		/// Looks itself up through parent cast to SequenceList, not through OwnerList.
		/// </summary>
		public int IndexInList
		{
			get
			{
				return ((SequenceList)this.parent).IndexOf(this);
			}
		}

		public string Name
		{
			get
			{
				return this.name;
			}

			set
			{
				this.name = value;
				// Marking the sequence modified makes the next Serialize rewrite the file; a
				// change of FolderToSaveTo does not do this.
				this.MemberModified = true;
			}
		}

		public string FolderToSaveTo
		{
			get
			{
				return this.folderToSaveTo;
			}

			set
			{
				if (this.FolderToSaveTo == value)
					return;

				this.folderToSaveTo = value;
			}
		}

		/// <summary>
		/// Flattens all runs in sample order. The list is built with a null parent, and the parent
		/// is set only after filling.
		/// </summary>
		public SampleRunList GetCollectedSampleRunList()
		{
			SampleRunList ret = new SampleRunList(null);
			for (int i = 0; i < this.sampleList.Count; ++i)
			{
				Sample sample = this.sampleList[i];

				for (int j = 0; j < sample.sampleRunList.Count; ++j)
				{
					SampleRun sr = sample.sampleRunList[j];
					ret.Add(sr);
				}
			}

			ret.parent = this;
			return ret;
		}

		public DetectorDataList GetCollectedDetectorDataList()
		{
			DetectorDataList ret = new DetectorDataList(null); // parent = null means do not link to any object's member
			ret.Clear();

			for (int i = 0; i < this.sampleList.Count; ++i)
			{
				Sample sample = this.sampleList[i];

				for (int j = 0; j < sample.sampleRunList.Count; ++j)
				{
					SampleRun sr = sample.sampleRunList[j];

					// Each run is loaded before its detector data is read and released right
					// after.
					sr.CheckToLoadedFormFile();

					for (int k = 0; k < sr.detectorDataList.Count; ++k)
					{
						DetectorData detectorData = sr.detectorDataList[k];
						
						ret.Add(detectorData);

						// Numbering is 1-based and continues across all samples and runs: the
						// third item collected gets 3.
						detectorData.indexInList_1_Based_SummaryTitrationData = ret.Count; // update
					}

					sr.CheckToReleaseFromFile();
				}
			}

			ret.parent = this;
			return ret;
		}

		/// Start
		public void StartToRun()
		{
			// check ChannelIndexIn_Device existence
			bool bChanged = this.CheckToUpdateConfiguredDevices();
			// If any run's detector sources had to be changed, no sample runs. The state is reset
			// so the form can unload.
			if (bChanged == true)
			{
				MessageBox.Show("部份或全部樣品測試內所指定的部份或全部的偵檢器來源不存在, 已被變更");
				this.isNotAskedToStop.Set();
				this.startToRun = null;
				sequenceForm.deviceIsRunning = false;
				return;
			}

			// run every titrationsample for this sequence
			int index = 0; 
			// WaitOne(0) does not block, so the loop polls about every 200 ms until
			// isNotAskedToStop is reset.
			while (this.isNotAskedToStop.WaitOne(0, true))
			{
				// With three samples, index reaches 3 after the third launch. The loop then waits
				// for the gate to open again before ending itself.
				if (index == this.sampleList.Count)
				{
					if (this.allowNextSampleToRun.WaitOne(0, true))
					{
						this.isNotAskedToStop.Reset(); // stop waiting/wait done
						break;
					}

					Thread.Sleep(200);
					continue;
				}

				if (this.allowNextSampleToRun.WaitOne(0, true))  // check to run
				{
					// Closing the gate before launching ensures only one sample starts per
					// opening.
					this.allowNextSampleToRun.Reset();

					this.runningSample = this.sampleList[index];
					this.runningSample.sequence = this;

					this.runningSample.startToRun = new Thread(this.runningSample.StartToRun);
					this.runningSample.startToRun.Start(); // indicate to run next sample
					++index;

					Thread.Sleep(200);
				}
				Thread.Sleep(200);
			}

			// Covers an early stop: the running sample is asked to stop, and the loop waits in 100
			// ms steps until its thread field is cleared.
			if (this.runningSample != null && this.runningSample.startToRun != null)
			{
				this.runningSample.StopToRun();
				while (this.runningSample.startToRun != null)
					Thread.Sleep(100);
			}

			this.runningSample = null;

			// Both events are set again, so a later StartToRun begins from the constructor's
			// state.
			this.allowNextSampleToRun.Set();
			this.isNotAskedToStop.Set();
			this.startToRun = null; // endThread, so that Form unload can continue

			// Saved only after the last sample has finished or stopped.
			this.Serialize();
			sequenceForm.deviceIsRunning = false;
		}

		/// <summary>
		/// Only requests the stop; StartToRun notices it at its next poll.
		/// </summary>
		public void StopToRun()
		{
			if (this.isNotAskedToStop.WaitOne(0, true))
				this.isNotAskedToStop.Reset();
		}

		/// <summary>
		/// Checks that a file can be created at this path. It appends "_A" until the name is free
		/// ("x" existing gives "x_A"), creates the file, then deletes it. Any failure returns
		/// false.
		/// </summary>
		public static bool ValidFileName(string fileName)
		{
			string filePath = fileName;

			try
			{
				while (System.IO.File.Exists(filePath))
					filePath = filePath + "_A";

				Stream stream = new FileStream(filePath, FileMode.Create, FileAccess.Write, FileShare.Read);
					stream.Close();
            }
			catch (System.Exception)
			{
				if (fileName != "")
				{
                    try
                    {
                        System.IO.File.Delete(filePath);
                    }
                    catch
                    {
                        return false;
                    }
				}

				return false;
			}
			
			System.IO.File.Delete(filePath);
			return true;
		}

		/// <summary>
		/// Each run's file-backed data is released before the lists are emptied.
		/// </summary>
		public void ClearAllLists()
		{
			for (int i = 0; i < this.sampleList.Count; ++i)
			{
				Sample sample = this.sampleList[i];

				for (int j = 0; j < sample.sampleRunList.Count; ++j)
				{
					SampleRun sr = sample.sampleRunList[j];

					sr.CheckToReleaseFromFile();
				}

				sample.sampleRunList.Clear();
			}

			this.sampleList.Clear();
		}

		/// <summary>
		/// Each run gets a copy of the sequence's detector list, rebuilds its detector data and
		/// refreshes any open run form.
		/// </summary>
		public void CheckToUpdateDetectorDataList_ForAll_SampleRuns()
		{
			for (int i = 0; i < this.sampleList.Count; ++i)
			{
				Sample sample = this.sampleList[i];

				for (int j = 0; j < sample.sampleRunList.Count; ++j)
				{
					SampleRun sr = sample.sampleRunList[j];

					sr.CheckToLoadedFormFile();

					sr.usedDetectorList.CopyFrom(this.usedDetectorList); // plot all detectors, not only the used for end point

					sr.CheckToUpdateDetectorDataList();

					// update chart
					if (sr.sampleRunForm != null)
						sr.sampleRunForm.UpdateContents();
					sr.CheckToReleaseFromFile();
				}
			}
		}

		/// <summary>
		/// Pushes the sequence's quantitation settings into every run and recalculates its assay,
		/// loading and releasing each run around the work.
		/// </summary>
		public void CheckToUpdate_QuantitationSettings_ForAll_SampleRuns()
		{
			for (int i = 0; i < this.sampleList.Count; ++i)
			{
				Sample sample = this.sampleList[i];

				for (int j = 0; j < sample.sampleRunList.Count; ++j)
				{
					SampleRun sr = sample.sampleRunList[j];

					sr.CheckToLoadedFormFile();
					
					sr.quantitationSettings.CopyFrom(this.quantitationSettings);

					sr.RecalculateAssay();

					// update chart
					if (sr.sampleRunForm != null)
						sr.sampleRunForm.UpdateContents();
					sr.CheckToReleaseFromFile();
				}
			}
		}

		public bool CheckToUpdateConfiguredDevices()
		{
			bool bChanged = false;
			// Keeps checking after the first change, so every run gets its devices updated.
			for (int i = 0; i < this.sampleList.Count; ++i)
			{
				Sample sample = this.sampleList[i];

				for (int j = 0; j < sample.sampleRunList.Count; ++j)
				{
					SampleRun sr = sample.sampleRunList[j];

					if (sr.detectorDataList.CheckToUpdateConfiguredDevices() == true)
						bChanged = true ;
				}
			}

			return bChanged;
		}
	}
}
