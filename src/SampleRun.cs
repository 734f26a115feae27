/*
 * Keeps the runs of one sample in a list and stores each run in its own ".sru" file under the
 * parent sequence's folder. The list reports inserts and removals to ListChanged listeners and
 * marks itself modified. A run's detector data is loaded on demand: CheckToLoadedFormFile reads
 * the file on the first outstanding request, and CheckToReleaseFromFile clears the data when the
 * last request ends, so every load call must be paired with a release. Each of these steps, and
 * each read or write of a run, holds the detector data list's tobeExclusivelyUsed with WaitOne and
 * frees it with ReleaseMutex.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Threading;
using System.Drawing.Drawing2D;
using System.Runtime.Serialization ;
using System.Runtime.Serialization.Formatters.Binary ;
using System.IO ;

namespace ProTitration
{
	/// <summary>
	/// List of the runs of a sample.
	/// </summary>
	[Serializable()]
	public class SampleRunList : CC_CollectionBase, DevExpress.Data.IXtraListNotify
	{
		//-----------------------
		//constructor goes here
		//-----------------------
		public SampleRunList(object parent) : base(parent)
		{}

        /// <summary>
        /// With a stream, this writes the base state, then the run count, then each run, the order
        /// DeSerialize expects. With a null stream, no count is written and each run is only asked
        /// to serialize itself.
        /// </summary>
        public override void Serialize(Stream stream, IFormatter formatter)
        {
            if (stream != null)
            {
                base.Serialize(stream, formatter);
                formatter.Serialize(stream, Count);
                for (int i = 0; i < Count; i++)
                {
                    this[i].Serialize(stream, formatter);
                }
            }
            else
            {
                for (int i = 0; i < Count; i++)
                {
                    this[i].Serialize(stream, formatter);
                }
            }
        }

        /// <summary>
        /// Reads in the order Serialize writes: base state, run count, then that many runs.
        /// </summary>
        public bool DeSerialize(Stream stream, IFormatter formatter)
        {
            base.DeSerialize(stream, formatter);

            this.Clear();
            int count = (int)formatter.Deserialize(stream);
            for (int i = 0; i < count; i++)
            {
                // Each run is created with this list as its parent, so its constructor can find
                // the Sample and SequenceForm above it. Because the list was just cleared, this[i]
                // is the run appended here.
                this.Add(new SampleRun(this));
                this[i].DeSerialize(stream, formatter);
            }
            // Add marked the list modified on each pass, so the flag is reset once the stored data
            // has been fully read.
            this.MemberModified = false;

            return true;
        }

        //--------------------notify-------------
        protected override void OnInsertComplete(int index, object value)
        {
            // Setting OwnerList lets SampleRun.OnRecordChanged report its own index back through
            // this list.
            base.OnInsertComplete(index, value);
            SampleRun aSampleRun = value as SampleRun;
            if (aSampleRun != null)
            {
                aSampleRun.OwnerList = this;
            }
            OnRecordChanged(new ListChangedEventArgs(ListChangedType.ItemAdded, index));
            MemberModified = true;
        }

        protected override void OnRemoveComplete(int index, object value)
        {
            base.OnRemoveComplete(index, value);
            // The index reported is where the removed run used to be.
            OnRecordChanged(new ListChangedEventArgs(ListChangedType.ItemDeleted, index));
            MemberModified = true;
        }
        /// <summary>
        /// Shared by the insert and remove hooks and by SampleRun.OnRecordChanged, which sends
        /// ItemChanged.
        /// </summary>
        protected internal void OnRecordChanged(ListChangedEventArgs e)
        {
            if (ListChanged != null)
            {
                ListChanged(this, e);
            }
        }
        public event ListChangedEventHandler ListChanged;

        //--------------------public methods -----------
        public int Add(SampleRun sampleRun)
        {
            // OnInsertComplete sets the flag again after the insert, so either point marks the
            // list dirty.
            MemberModified = true;
            return List.Add(sampleRun);
        }
        public bool Contains(SampleRun sampleRun)
        {
            return List.Contains(sampleRun);
        }
        public void Remove(SampleRun sampleRun)
        {
            List.Remove(sampleRun);
            MemberModified = true;
        }
        public void Clear()
        {
            List.Clear();
            MemberModified = true;
        }
        public void Insert(int index, SampleRun sampleRun)
        {
            List.Insert(index, sampleRun);
            MemberModified = true;
        }
        public int IndexOf(Object value)
        {
            // Returns -1 when the value is not in the list.
            return List.IndexOf(value) ;
        }
        //----------------------------------------------Pre and Next ------------
        public SampleRun NextSampleRun(SampleRun sampleRun)
        {
            // Returns null when the run is absent (index -1) or is the last one. For example, with
            // three runs and index 2, 2 + 1 is not less than 3, so the result is null.
            int index = IndexOf(sampleRun);
            if (index >= 0 && index + 1 < base.Count)
            {
                return this[index + 1];
            }
            else
            {
                return null;
            }
        }

        //------------------------Item property------------------------
        public SampleRun this[int index]
        {
            get
            {
                return (SampleRun)List[index];
            }
            set
            {
                List[index] = value;
            }
        }
	}
}

namespace ProTitration
{
	/// <summary>
	/// One run of a sample with its detector data.
	/// </summary>
    [Serializable()]
    public class SampleRun : MBRObj
    {
        public Sequence.enum_StartType startType = Sequence.enum_StartType.Titration;
        public System.Threading.ManualResetEvent loaded_sampleRunForm = new ManualResetEvent(false);
        public SampleRunForm sampleRunForm = null ;
        private SampleRunList ownerList = null;
        /// <summary>
        /// Set by SampleRunList.OnInsertComplete when the run is inserted.
        /// </summary>
        internal SampleRunList OwnerList { get { return ownerList; } set { ownerList = value; } }
        public void OnRecordChanged()
        {
            if (OwnerList != null)
            {
                // Raises ItemChanged at the run's current position in its owning list.
                OwnerList.OnRecordChanged(new ListChangedEventArgs(ListChangedType.ItemChanged, OwnerList.IndexOf(this)));
            }
        }

        //----------------------data ---------------
        public Used_DeviceList usedDetectorList = null;
		public DetectorDataList detectorDataList = null ;

        public Sample curSample = null;
        public float timeRun = 0F ;//sec
        /// <summary>
        /// Default 15 seconds. The RunTime setter writes to the sample instead of this field when a
        /// sample is present.
        /// </summary>
        public float runTime = 15F ; //sec
        public bool isInWaitingState = false;

        public DateTime runDateTime = System.DateTime.Now;
        public DateTime latestUserInterActiveDateTime = System.DateTime.Now;
        public string fileName = null;
        public string sampleName = null;
        public QuantitationSettings quantitationSettings = null;

        public enum enum_TheoreticalPlateNumberStandard
        { 
            USP = 0,
            EUP = 1,
            JP = 2
        }
        public enum_TheoreticalPlateNumberStandard theoreticalPlateNumberStandard = 
        	enum_TheoreticalPlateNumberStandard.USP;

        /// <summary>
        /// Counts outstanding load requests. The file is read when the count goes from 0 to 1, and
        /// the data is cleared when it goes from 1 back to 0.
        /// </summary>
        private int count_CheckToLoadedFormFile = 0;
        public Image image = null ;
        //---------------constructor------------
        public SampleRun(object parent) : base(parent)
        {
            // Null when no Sample is reachable from the parent chain; SampleName then returns an
            // empty string.
            this.curSample = (Sample)this.Get_ParentObject("Sample");

            //------------usedDetectorList---------
            this.usedDetectorList = new Used_DeviceList(this);
            Used_Device aUsedDevice = null;
            // A SequenceForm must be reachable from the parent chain, because its mainForm is read
            // on the next line.
            SequenceForm aSeqForm = (SequenceForm)this.Get_ParentObject("SequenceForm");
            MainForm aMainForm = aSeqForm.mainForm;
            // Creates six detector slots on interface position 0, with channels 0 to 5, each with
            // automatic peak identification off.
            for (int i = 0; i < 6; i++)
            {
                aUsedDevice = new Used_Device(usedDetectorList,
                    Device.enum_DeviceType.MP401, MP401.enum_SubType.ch6_24bit, false);
                aUsedDevice.PCInterfacePos = 0;
                aUsedDevice.ChannelIndexIn_Device = i;
                aUsedDevice.Auto_DoPeakIdentification = false;
                this.usedDetectorList.Add(aUsedDevice);
            }
            this.detectorDataList = new DetectorDataList(this);
            detectorDataList.sampleRun = this;
            // Sizes the detector data to match the six used devices, inside a load/release pair.
            CheckToUpdateDetectorDataList();

            //--------------quantitationSettings -------------
            this.quantitationSettings = new QuantitationSettings(this);
        }
        
        /// <summary>
        /// When a parent sequence and a stream both exist, only the run's file path goes into the
        /// outer stream. The body goes to that file, and only if the run is modified. Without a
        /// parent sequence, the body is written into the given stream. For example, the second run
        /// of sample "A" in folder "Seq" is written to "Seq\A_R2.sru".
        /// </summary>
        public override void Serialize(Stream stream, IFormatter formatter)
        {
            // Held for the whole write so the detector data cannot change part-way through.
            detectorDataList.tobeExclusivelyUsed.WaitOne();
            Sequence parentSequence = (Sequence)Get_ParentObject("Sequence");
            if (parentSequence != null && stream != null)
            {
                fileName = parentSequence.FolderToSaveTo + "\\"+ this.SampleName+"_R"+IndexInList_1_Based.ToString() + ".sru";
                formatter.Serialize(stream, fileName);
            }
            if(this.MemberModified)
            { 
                Stream fileStream = null ;
                if (parentSequence != null )
                {
                    fileName = parentSequence.FolderToSaveTo + "\\"+ this.SampleName +"_R"+ IndexInList_1_Based.ToString()+".sru" ;
                    fileStream = new FileStream(fileName, FileMode.Create, FileAccess.Write, 
                        FileShare.Read);
                    // The file body always uses a new BinaryFormatter, not the formatter passed
                    // in.
                    formatter = new BinaryFormatter();
                }
                else 
                    fileStream = stream ;
                base.Serialize(fileStream, formatter);
                usedDetectorList.Serialize(fileStream,formatter);
                MemberModified = true;
                detectorDataList.Serialize(fileStream, formatter);
                // DeSerialize and CheckToLoadedFormFile read the fields back in this same order.
                formatter.Serialize(fileStream, this.theoreticalPlateNumberStandard);
                formatter.Serialize(fileStream, this.runTime);
                this.quantitationSettings.Serialize(fileStream, formatter);
                //-----------------close file stream--------
                if (parentSequence != null )
                {
                    fileStream.Close();
                }
                // Cleared so later Serialize calls skip rewriting an unchanged run's file.
                this.MemberModified = false;
            }
            detectorDataList.tobeExclusivelyUsed.ReleaseMutex();
        }

        /// <summary>
        /// Mirrors Serialize. With a parent sequence, the outer stream holds only the file path and
        /// the body comes from that file. Otherwise the body is read from the given stream.
        /// </summary>
        public override bool DeSerialize(Stream stream, IFormatter formatter)
        {
            detectorDataList.tobeExclusivelyUsed.WaitOne();
            Sequence parentSequence = (Sequence) Get_ParentObject("Sequence");
            if (parentSequence != null)
            {
                fileName = (string)formatter.Deserialize(stream);
            }

            Stream fileStream = null ;
            if (parentSequence != null )
            {
                // Opens the path stored in the stream, not a path rebuilt from the current sample
                // name.
                fileStream = new FileStream(this.fileName, FileMode.Open, FileAccess.ReadWrite, 
                    FileShare.Read);
            }
            else 
                fileStream = stream ;
            base.DeSerialize(fileStream, formatter);
            usedDetectorList.DeSerialize(fileStream, formatter);
            detectorDataList.DeSerialize(fileStream, formatter);
            // The run date comes from the loaded detector data, not from the stream.
            this.runDateTime = detectorDataList.dateTimeRun;
            this.theoreticalPlateNumberStandard = (enum_TheoreticalPlateNumberStandard)formatter.Deserialize(fileStream);
            this.runTime = (float)formatter.Deserialize(fileStream);
            this.quantitationSettings.DeSerialize(fileStream, formatter);
            if (parentSequence != null )
            {
                fileStream.Close();
            }
            this.MemberModified = false;
            detectorDataList.tobeExclusivelyUsed.ReleaseMutex();
            return true ;
        }

        /// <summary>
        /// Only the first request (counter 0) on a run with no unsaved changes reads the file.
        /// Later requests, or requests on a modified run, only raise the counter, so in-memory
        /// edits are never overwritten. The read stops after the plate-number standard, leaving
        /// runTime and quantitation settings unread.
        /// </summary>
        public void CheckToLoadedFormFile()
        {
            detectorDataList.tobeExclusivelyUsed.WaitOne();
            if (count_CheckToLoadedFormFile == 0 && this.MemberModified ==false)
            {
                Sequence aSequence = (Sequence)Get_ParentObject("Sequence");
                // The sequence's modified flag is saved here and restored after the read, so
                // loading leaves it unchanged.
                bool oldValue = aSequence != null && aSequence.MemberModified;
                if (aSequence != null)
                {                    
                    // The path is rebuilt from the current sample name and 1-based position, the
                    // same way Serialize builds it.
                    fileName = aSequence.FolderToSaveTo + "\\"+ this.SampleName + "_R"+ IndexInList_1_Based.ToString()+".sru";
                    FileStream aFileStream = new FileStream(this.fileName, FileMode.Open, FileAccess.ReadWrite, FileShare.Read);
                    BinaryFormatter binaryFormatter = new BinaryFormatter();
                    binaryFormatter.Binder = new StoredTypesBinder();
                    base.DeSerialize(aFileStream,binaryFormatter);
                    usedDetectorList.DeSerialize(aFileStream,binaryFormatter);
                    detectorDataList.DeSerialize(aFileStream, binaryFormatter);
                    this.theoreticalPlateNumberStandard = (enum_TheoreticalPlateNumberStandard)binaryFormatter.Deserialize(aFileStream);

                    aFileStream.Close();
                    aSequence.MemberModified = oldValue;
                    MemberModified = false;
                }
                else
                {
                    // Without a sequence, the last stored fileName is used as the path.
                    FileStream aFileStream = new FileStream(this.fileName, FileMode.Open, FileAccess.ReadWrite, FileShare.Read);
                    BinaryFormatter binaryFormatter = new BinaryFormatter();
                    binaryFormatter.Binder = new StoredTypesBinder();
                    base.DeSerialize(aFileStream,binaryFormatter);
                    usedDetectorList.DeSerialize(aFileStream,binaryFormatter);
                    detectorDataList.DeSerialize(aFileStream, binaryFormatter);
                    this.theoreticalPlateNumberStandard = (enum_TheoreticalPlateNumberStandard)binaryFormatter.Deserialize(aFileStream);
                    aFileStream.Close();
                    MemberModified = false;
                }
            }
            this.count_CheckToLoadedFormFile ++;
            detectorDataList.tobeExclusivelyUsed.ReleaseMutex();
        }

        /// <summary>
        /// Only the last outstanding request (counter 1) on an unmodified run frees memory. It
        /// clears each detector's points, peaks and displayed curves, then empties the list. A
        /// modified run keeps its data so it can still be saved. The counter is decremented in
        /// every case.
        /// </summary>
        public void CheckToReleaseFromFile()
        {
            detectorDataList.tobeExclusivelyUsed.WaitOne();
            if (count_CheckToLoadedFormFile == 1 && this.MemberModified ==false)
            {
                Sequence aSequence = (Sequence)Get_ParentObject("Sequence");
                // The sequence's modified flag is saved and then restored after clearing, as in
                // the load.
                bool bakupValue = aSequence != null && aSequence.MemberModified;
                for ( int i=0 ; i<this.detectorDataList.Count; i++)
                {
                    DetectorData aDetectorData = this.detectorDataList[i];
                    aDetectorData.detectorPointList.Clear();
                    aDetectorData.peakList.Clear();
                    aDetectorData.displayedCurveList.Clear();
                }
                this.detectorDataList.Clear();
                if (aSequence != null) aSequence.MemberModified = bakupValue;
                MemberModified = false;
            }
            this.count_CheckToLoadedFormFile --;
            detectorDataList.tobeExclusivelyUsed.ReleaseMutex();
        }

        /// <summary>
        /// Loads the data, grows or shrinks the detector data list to the used-device count (adding
        /// new entries or removing from the end), then copies each device's interface position and
        /// channel by index, refreshes the curves and the form, and releases.
        /// </summary>
        public void CheckToUpdateDetectorDataList()
        {
            this.CheckToLoadedFormFile();

            while (detectorDataList.Count < usedDetectorList.Count)
            {
                detectorDataList.Add(new DetectorData(detectorDataList));
            }

            while (detectorDataList.Count > usedDetectorList.Count)
            {
                detectorDataList.RemoveAt(detectorDataList.Count-1);
            }
            //-------------last synchronize pcinterface and channel
            for (int i = 0; i < detectorDataList.Count; i++)
            {
                detectorDataList[i].PCInterfacePos = usedDetectorList[i].pCInterfacePos;
                detectorDataList[i].DeviceChannel = usedDetectorList[i].channelIndexIn_Device;
                detectorDataList[i].Update_displayedCurveList();
            }
            if (sampleRunForm != null)
                sampleRunForm.Update();
            
            this.CheckToReleaseFromFile(); 
     
        }
        /// <summary>
        /// The per-detector recalculation runs between a load and a release, so the data is in
        /// memory while it runs.
        /// </summary>
        public void RecalculateAssay()
        {
            this.CheckToLoadedFormFile();
            for (int i = 0; i < detectorDataList.Count; i++)
            {
                detectorDataList[i].RecalculateAssay();
            }
            this.CheckToReleaseFromFile();
        }

        public DetectorDataList DetectorDataList { get { return detectorDataList; } 
            // Replacing the list raises ItemChanged in the owning list and marks the run modified.
            set { detectorDataList = value; OnRecordChanged(); MemberModified = true ;} }
        public int IndexInList { get { return ((SampleRunList)this.parent).IndexOf(this); } }
        /// <summary>
        /// Used in file names; for example, index 0 gives "_R1".
        /// </summary>
        public int IndexInList_1_Based { get { return ((SampleRunList)this.parent).IndexOf(this) +1 ; } }
        public string SampleName { get 
                                 { return curSample == null ? "" : curSample.Name; } 
            
		    // Renames the sample, then renames every run's file from curSample.deleteName to the
		    // new name. For example, with deleteName "Old" and new name "New", "Old_R1.sru" is
		    // copied over "New_R1.sru" and then deleted. Afterwards the sequence is saved and the
		    // grid refreshed.
		    set{
                curSample.Name = value ;
                //-----------------设置 fileName-----------name ---------文件也要重命名
                SequenceForm aSequenceForm = (SequenceForm)curSample.Get_ParentObject("SequenceForm");
                Sequence aSequence = aSequenceForm.curSequence;
                for (int i = 0; i < curSample.sampleRunList.Count; i++)
                {
                    SampleRun aSampleRun = curSample.sampleRunList[i];
                    string modifiedOldFileName = aSequence.FolderToSaveTo + "\\" + curSample.deleteName + "_R" + 
                        (aSampleRun.IndexInList_1_Based).ToString() + ".sru";
                    // The copy overwrites any existing file with the new name.
                    File.Copy(modifiedOldFileName, fileName=aSequence.FolderToSaveTo + "\\"+ SampleName +
                                                               "_R"+ aSampleRun.IndexInList_1_Based.ToString() + ".sru", true);
                    File.Delete(aSequence.FolderToSaveTo + "\\" + curSample.deleteName + "_R" + aSampleRun.IndexInList_1_Based.ToString() + ".sru");
                }
                aSequence.Serialize();
                aSequenceForm.gridControl_Sequence.RefreshDataSource();
            }
        }
        //--------设置 ---------------------
        public float RunTime_Sample  //set Time for total  Sample 
        {
            // Every run of the sample is loaded before the change, then marked modified before its
            // release. The release therefore keeps the data in memory, and the next Serialize
            // writes it.
            get { return curSample.RunTime; }
            set 
            {
                for (int i = 0; i < curSample.sampleRunList.Count; i++)
                    curSample.sampleRunList[i].CheckToLoadedFormFile();
                curSample.RunTime = value;
                SequenceForm aSeqForm = (SequenceForm)curSample.Get_ParentObject("SequenceForm") ;
                for (int i = 0; i < curSample.sampleRunList.Count; i++)
                {   //每個樣品測試都要存入新的體積上限
                    curSample.sampleRunList[i].MemberModified = true;
                    curSample.sampleRunList[i].CheckToReleaseFromFile();
                }
                aSeqForm.gridControl_Sequence.RefreshDataSource();   
                MemberModified = true;   
            }
        }

        public float RunTime
        {
            // When a sample is present, the setter changes only the sample's run time, so this
            // field keeps its old value.
            get { return runTime; }
            set 
            { 
                if (curSample != null)
                { curSample.RunTime = value; }
                else
                { runTime = value; }
                
                MemberModified = true;
            }
        }
        /// <summary>
        /// Shows the position among the sample's runs, for example "2/3" for the second of three.
        /// Without a sample, the stored file name is returned.
        /// </summary>
        public string SampleRumINF
        {
            get
            {
                if( curSample == null)
                    return fileName ;

                return this.IndexInList_1_Based.ToString() + "/" + 
                    curSample.sampleRunList.Count.ToString() ;
            }
        }
        public string SampleRum_Image
        {
            get          
            {
                return "";
            }
        }
        /// <summary>
        /// The image is built once and cached, so later calls return it even for a different
        /// rectangle. It is drawn from the first detector only. With no detector data, the result
        /// is a blank bitmap with a thick black border. Each path releases the data it loaded.
        /// </summary>
        public Image GetImage(Rectangle providedRectangle)
        {
            Graphics graphics = null ; 
            if (this.image == null)
            {                
                CheckToLoadedFormFile();  
              
                
                if (detectorDataList.Count == 0 ) 
                {
                    image = new Bitmap(providedRectangle.Width, providedRectangle.Height);
                    graphics = Graphics.FromImage(image);
                    graphics.DrawRectangle(new Pen(new SolidBrush(Color.Black),10F),0,0, providedRectangle.Width, providedRectangle.Height);
                    CheckToReleaseFromFile();
                    return image ;
                }
                image = new Bitmap(providedRectangle.Width, providedRectangle.Height);  
                
                graphics = Graphics.FromImage(image);
                Region  backupRegion = graphics.Clip ;
                // The clip is replaced by a copy, so painting cannot alter the region restored
                // afterwards.
                graphics.Clip = new Region(backupRegion.GetRegionData()) ;
                Matrix backupMatrix = graphics.Transform ;

                //------------get firstone of detectorDataList------------------ 
                DetectorData aDetectorData = detectorDataList[0]; 

                DisplayedCurveList displayedCurveListTemp = new DisplayedCurveList(null);
                // Layout and painting work on a copy of the curves, leaving the detector's own
                // displayed curves unchanged.
                displayedCurveListTemp.CopyFrom(aDetectorData.displayedCurveList, DisplayedCurveList.enum_Purposes_CopyFrom.ForImage) ;

                aDetectorData.InitialDisplayedRanges(displayedCurveListTemp) ;
                GraphicRelateds.ReArrangeLayOut_DisplayedCurveList(displayedCurveListTemp, null, null, providedRectangle, aDetectorData);
                
                displayedCurveListTemp.SetAll_haveToFillGraphPathOfPeaks();
                GraphicRelateds.PaintObjects_DisplayedCurveList(displayedCurveListTemp, 
                    null, graphics, providedRectangle , aDetectorData, Screen.PrimaryScreen.Bounds ,false) ;

                graphics.Clip = backupRegion ;
                graphics.Transform = backupMatrix ;
                CheckToReleaseFromFile();
            }                
            return image ;  
            
        }
        //--------public property ---------------
		public bool Activated { get { return activated; } 
								// The run is marked modified only when the value actually changes.
								set { if(Activated == value)  return ;
                                        else
                                        { 
                                            activated = value; 
                                            MemberModified = true ;
                                        } 
								   } 
								}
    }
}
