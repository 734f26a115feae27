/*
 * Holds one detector channel's titration curve as time and response points, and derives what is
 * shown, stored and exported about it. Points arrive in one of two ways: parsed from a text file,
 * or moved one at a time out of detectorPointList_AIBf1. Each moved point is checked for the end
 * point, either by pH thresholds or by second-derivative amplitude, and the assay is then
 * recomputed. UpdatePeakIdentification runs the three-step peak scan (Initial, DO, Finallize)
 * while holding the peak mutex and then the list's tobeExclusivelyUsed mutex. Display ranges, text
 * or spreadsheet exports and stream serialization all read the same detectorPointList and
 * peakList.
 */
namespace ProTitration
{
    /// <summary>
    /// Most fields are public and are shared with the owning list, the curve controls and the
    /// transfer loop. Writing a field directly skips the setters below, which raise change notices
    /// and set MemberModified.
    /// </summary>
    [System.Serializable]
    public class DetectorData : MBRObj
    {
        #region Variables and Constructors
        /// <summary>
        /// The constructor's parent, cast to DetectorDataList. Peak identification locks that
        /// list's tobeExclusivelyUsed mutex through this field.
        /// </summary>
        public DetectorDataList detectorDataList = null;

        //These variables keep record of the previously calculated derivatives during the loading.
        public float newVolume_Latest = -1.0f;
        /// <summary>
        /// Rewritten for each new point once four exist. der1_PtPrev1 is the slope between the last
        /// two points; PtPrev2 and PtPrev3 are the slopes one and two intervals earlier.
        /// </summary>
        public float der1_PtPrev1 = -1.0f;
        public float der1_PtPrev2 = -1.0f;
        public float der1_PtPrev3 = -1.0f;
        /// <summary>
        /// Second derivatives: der2_PtPrev2 comes from der1_PtPrev1 and der1_PtPrev2, and
        /// der2_PtPrev3 from der1_PtPrev2 and der1_PtPrev3. Each is divided by the time step of the
        /// earlier interval.
        /// </summary>
        public float der2_PtPrev2 = -1.0f;
        public float der2_PtPrev3 = -1.0f;

        /// <summary>
        /// Indexes into detectorPointList of the first and the latest point whose amplitude_Der2
        /// exceeded the calibrated sensitivity, with -1 meaning none yet. The automatic end point
        /// is the midpoint in time between these two points.
        /// </summary>
        public int start_sensitivity_Amplitude_Der2_IndexInList = -1;
        public int end_sensitivity_Amplitude_Der2_IndexInList = -1;

        /// <summary>
        /// Points wait in detectorPointList_AIBf1 until
        /// TransferFromADBufferAndCheckForEndPointDetermination moves them, oldest first, into
        /// detectorPointList.
        /// </summary>
        public DetectorPointList detectorPointList_AIBf1 = null;
        public DetectorPointList detectorPointList_AIBf2 = null;
        public DetectorPointList detectorPointList_Simulation = null;

        /// <summary>
        /// The main point list, read by parsing, transfer, peak identification, display and export.
        /// It is the only list created even when the parent is null.
        /// </summary>
        public DetectorPointList detectorPointList = null;

        /// <summary>
        /// Supplies BeginSlope and EndSlope to the peak scan once UpdateSlopes has run.
        /// </summary>
        public PRCS pRCS = null;
        public PeakList peakList = null;
        public DisplayedCurveList displayedCurveList = null;       
        
        public DetectorCurve_UserControl detectorCurve_UserControl = null;
        public TitrationData_UserControl titrationData_UserControl = null;

        // End Point Determination //
        public float sensitivity_Amplitude_Der2 = -1;
        /// <summary>
        /// Like sensitivity_Amplitude_Der2, this value is serialized and exposed through a setter.
        /// The automatic end point check does not read these two fields; it takes its thresholds
        /// from the channel's CalibrationData.
        /// </summary>
        public float sensitivity_TitrationVolume = -1;

        // End Point Detection
        public bool outOfLimitSensitivity = false;

        //Temp Variables
        public string importRawData_FilaPathName = "";

        public bool importingRawData = false; // For Simulation
        public int IndexForGetAD_detectorPointList_Simulation = 0; // For Simulation

        /// <summary>
        /// Both indexes are zero-based. pCInterfacePos selects the device in
        /// mainForm.used_DeviceList, and deviceChannel selects the CalibrationData within that
        /// device; DeviceChannel_1_Based shows the channel one higher.
        /// </summary>
        public int deviceChannel = 0;
        public int pCInterfacePos = 0;
        public float pH_Original = 0f;
        /// <summary>
        /// endPointDetected halts the transfer loop. endPointDetected_WaittingToStop is the middle
        /// state of the manual mode: it is set once the end point pH has been passed and before the
        /// stop pH is reached.
        /// </summary>
        public bool endPointDetected = false;
        public float endPointTitrationVolume = -1f;
        public bool endPointDetected_WaittingToStop = false;
        /// <summary>
        /// Written by RecalculateAssay from endPointTitrationVolume and the run's quantitation
        /// settings.
        /// </summary>
        public float assay = 0f;

        /// <summary>
        /// Backing field for OwnerList; while it is null, OnRecordChanged does nothing.
        /// </summary>
        private DetectorDataList ownerList = null;

        /// <summary>
        /// Starts at -1 and is returned as is by IndexInList_1_Based_SummaryTitrationData.
        /// </summary>
        public int indexInList_1_Based_SummaryTitrationData = -1;

        // Peak Identification
        public int index_DetectorPoint_PI = 0;
        public Peak curPeak_PI = null;
        public Peak previousAcceptdPeak_PI = null;
        public Peak pendingPeak_PI = null;
        /// <summary>
        /// Set by the first falling slope inside curPeak_PI. From then on the next field tracks the
        /// lowest slope seen, so the peak can end when the slope climbs back up.
        /// </summary>
        public bool negativeValueDetected_der_First_0 = false;
        public float minimumValue_Afetr_negativeValueDetected_der_First_0 = 0f;
        /// <summary>
        /// Held by UpdatePeakIdentification for a whole scan; ImportRawData takes it and releases
        /// it at once to wait for a running scan. Any code that holds both locks must take this one
        /// before the list's tobeExclusivelyUsed mutex, as UpdatePeakIdentification does.
        /// </summary>
        public System.Threading.Mutex toUse_DO_PeakIdentificationProcess = new System.Threading.Mutex();
        /// <summary>
        /// Both start at -1 and are reset to -1 by Initial_DO_PeakIdentification; the scan methods
        /// here do not otherwise assign them.
        /// </summary>
        public float minResponse_DO_PeakIdentification = -1f;
        public float maxResponse_DO_PeakIdentification = -1f;
        #endregion

        #region Constructors, Initialization

        /// <summary>
        /// A parent that is not a DetectorDataList throws InvalidCastException at the cast, while
        /// null is accepted. With a null parent only detectorPointList is built; AIBf1, AIBf2,
        /// pRCS, peakList and displayedCurveList stay null, so members that touch them need a real
        /// parent.
        /// </summary>
        public DetectorData(object parent)
            : base(parent)
        {
            detectorDataList = (DetectorDataList)parent;
            detectorPointList = new DetectorPointList(this);
            if (parent == null)
            {
                return;
            }
            detectorPointList_AIBf1 = new DetectorPointList(this);
            detectorPointList_AIBf2 = new DetectorPointList(this);
            pRCS = new PRCS(this);
            peakList = new PeakList(this, PeakList.enum_Usage.Generic);
            displayedCurveList = new DisplayedCurveList(this);
        }

        /// <summary>
        /// Builds every list whatever the parent, then pre-fills count_displayedCurveList curves
        /// labelled by 1-based channel. Axes alternate sides starting on the left, so a count of 3
        /// gives left, right, left. Only the first two curves get a set color, black then blue.
        /// </summary>
        public DetectorData(object parent, int count_displayedCurveList)
            : base(parent)
        {
            detectorDataList = (DetectorDataList)parent;
            detectorPointList = new DetectorPointList(this);
            detectorPointList_AIBf1 = new DetectorPointList(this);
            detectorPointList_AIBf2 = new DetectorPointList(this);
            pRCS = new PRCS(this);
            peakList = new PeakList(this, PeakList.enum_Usage.Generic);
            displayedCurveList = new DisplayedCurveList(this);

            bool axisLocatedLeft = true;
            for (int i = 0; i < count_displayedCurveList; i++)
            {
                DisplayedCurve displayedCurve = new DisplayedCurve(displayedCurveList);
                displayedCurve.axisText = "PH(channel: " + (i + 1).ToString() + ")";
                displayedCurve.AxisLocatedLeft = axisLocatedLeft;
                displayedCurve.AxisDisplayed = true;
                if (i == 0)
                {
                    displayedCurve.AxisColor = System.Drawing.Color.Black;
                }
                else if (i == 1)
                {
                    displayedCurve.AxisColor = System.Drawing.Color.Blue;
                }
                displayedCurveList.Add(displayedCurve);
                axisLocatedLeft = !axisLocatedLeft;
            }
        }

        /// <summary>
        /// Raises an ItemChanged notice on the owning list at this record's position, so listeners
        /// see the row as changed. The setters call it before they set MemberModified.
        /// </summary>
        public void OnRecordChanged()
        {
            if (OwnerList != null)
            {
                OwnerList.OnRecordChanged(new System.ComponentModel.ListChangedEventArgs(System.ComponentModel.ListChangedType.ItemChanged, OwnerList.IndexOf(this)));
            }
        }

        internal DetectorDataList OwnerList
        {
            get { return ownerList; }
            set { ownerList = value; }
        }

        /// <summary>
        /// Empties only the points and the peaks; the displayed curves, end point fields and the
        /// AIBf1 buffer keep their contents.
        /// </summary>
        public void Clear_AllData()
        {
            detectorPointList.Clear();
            peakList.Clear();
        }
        #endregion

        #region Serialization
        /// <summary>
        /// Writes the base fields, then nine scalar fields, then the child lists, each with its own
        /// formatter call. DeSerialize reads back in exactly this order and with the same types, so
        /// an added field must go at the same place in both methods. The derivative state, the peak
        /// scan state and the AIBf buffers are not saved.
        /// </summary>
        public void Serialize(System.IO.Stream stream, System.Runtime.Serialization.IFormatter formatter)
        {
            base.Serialize(stream, formatter);
            formatter.Serialize(stream, name);
            formatter.Serialize(stream, deviceChannel);
            formatter.Serialize(stream, pCInterfacePos);
            formatter.Serialize(stream, sensitivity_Amplitude_Der2);
            formatter.Serialize(stream, sensitivity_TitrationVolume);
            formatter.Serialize(stream, pH_Original);
            formatter.Serialize(stream, endPointDetected);
            formatter.Serialize(stream, endPointTitrationVolume);
            formatter.Serialize(stream, assay);
            pRCS.Serialize(stream, formatter);
            peakList.Serialize(stream, formatter);
            displayedCurveList.Serialize(stream, formatter);
            detectorPointList.Serialize(stream, formatter);
        }

        /// <summary>
        /// Each cast expects the boxed type that Serialize wrote (float stays float, int stays
        /// int), so a stream with another layout fails with InvalidCastException. The child lists
        /// must already exist, which the constructors guarantee when the parent is not null.
        /// </summary>
        public void DeSerialize(System.IO.Stream stream, System.Runtime.Serialization.IFormatter formatter)
        {
            base.DeSerialize(stream, formatter);
            name = (string)formatter.Deserialize(stream);
            deviceChannel = (int)formatter.Deserialize(stream);
            pCInterfacePos = (int)formatter.Deserialize(stream);
            sensitivity_Amplitude_Der2 = (float)formatter.Deserialize(stream);
            sensitivity_TitrationVolume = (float)formatter.Deserialize(stream);
            pH_Original = (float)formatter.Deserialize(stream);
            endPointDetected = (bool)formatter.Deserialize(stream);
            endPointTitrationVolume = (float)formatter.Deserialize(stream);
            assay = (float)formatter.Deserialize(stream);
            pRCS.DeSerialize(stream, formatter);
            peakList.DeSerialize(stream, formatter);
            displayedCurveList.DeSerialize(stream, formatter);
            detectorPointList.DeSerialize(stream, formatter);
        }
        #endregion

        #region Properties
        /// <summary>
        /// Found by the parent's IndexOf on every read, so the value follows insertions and
        /// removals in the list.
        /// </summary>
        public int IndexInList
        {
            get { return ((DetectorDataList)parent).IndexOf(this); }
        }

        /// <summary>
        /// This 1-based position is the Channel number written into both export headings.
        /// </summary>
        public int IndexInList_1_Based
        {
            get { return ((DetectorDataList)parent).IndexOf(this) + 1; }
        }

        public int IndexInList_1_Based_SummaryTitrationData
        {
            get { return indexInList_1_Based_SummaryTitrationData; }
        }

        /// <summary>
        /// Returns -1 when there is no Sample above this object, as for a run that has no sample.
        /// </summary>
        public int IndexInList_1_Based_Sample
        {
            get
            {
                Sample sample = (Sample)Get_ParentObject("Sample");
                if (sample != null)
                {
                    return sample.IndexInList_1_Based;
                }
                return -1;
            }
        }

        /// <summary>
        /// The setter wraps both the no-change return and the update in CheckToLoadedFormFile and
        /// CheckToReleaseFromFile, so every call pairs the two. It needs a SampleRun ancestor,
        /// since sampleRun is used without a null check. Unlike the numeric setters it raises no
        /// OnRecordChanged.
        /// </summary>
        public string Name
        {
            get { return name; }
            set
            {
                SampleRun sampleRun = (SampleRun)Get_ParentObject("SampleRun");
                sampleRun.CheckToLoadedFormFile();
                if (Name == value)
                {
                    sampleRun.CheckToReleaseFromFile();
                    return;
                }
                name = value;
                MemberModified = true;
                sampleRun.CheckToReleaseFromFile();
            }
        }

        /// <summary>
        /// Gives the run's runDateTime as text in the current culture. Without a SampleRun ancestor
        /// it shows the present time, so the value then changes on every read.
        /// </summary>
        public string RunDateTime
        {
            get
            {
                SampleRun sampleRun = (SampleRun)Get_ParentObject("SampleRun");
                if (sampleRun != null)
                {
                    return sampleRun.runDateTime.ToString();
                }
                return System.DateTime.Now.ToString();
            }
        }

        /// <summary>
        /// This zero-based setter marks the record modified but, unlike DeviceChannel_1_Based,
        /// raises no change notice.
        /// </summary>
        public int DeviceChannel
        {
            get { return deviceChannel; }
            set
            {
                if (DeviceChannel == value)
                {
                    return;
                }
                deviceChannel = value;
                MemberModified = true;
            }
        }

        /// <summary>
        /// Stores one less than the value given, so setting 1 stores 0, the first channel. The
        /// early return compares in 1-based terms, which matches the zero-based check in
        /// DeviceChannel.
        /// </summary>
        public int DeviceChannel_1_Based
        {
            get { return deviceChannel + 1; }
            set
            {
                if (DeviceChannel_1_Based == value)
                {
                    return;
                }
                deviceChannel = value - 1;
                OnRecordChanged();
                MemberModified = true;
            }
        }

        public int PCInterfacePos
        {
            get { return pCInterfacePos; }
            set
            {
                if (PCInterfacePos == value)
                {
                    return;
                }
                pCInterfacePos = value;
                OnRecordChanged();
                MemberModified = true;
            }
        }

        /// <summary>
        /// This setter and the ones below share one rule. An equal value returns at once; a new
        /// value is stored, OnRecordChanged is raised, and then MemberModified is set.
        /// </summary>
        public float Sensitivity_Amplitude_Der2
        {
            get { return sensitivity_Amplitude_Der2; }
            set
            {
                if (Sensitivity_Amplitude_Der2 == value)
                {
                    return;
                }
                sensitivity_Amplitude_Der2 = value;
                OnRecordChanged();
                MemberModified = true;
            }
        }

        public float Sensitivity_TitrationVolume
        {
            get { return sensitivity_TitrationVolume; }
            set
            {
                if (Sensitivity_TitrationVolume == value)
                {
                    return;
                }
                sensitivity_TitrationVolume = value;
                OnRecordChanged();
                MemberModified = true;
            }
        }

        public float PH_Original
        {
            get { return pH_Original; }
            set
            {
                if (PH_Original == value)
                {
                    return;
                }
                pH_Original = value;
                OnRecordChanged();
                MemberModified = true;
            }
        }

        /// <summary>
        /// The transfer loop writes the endPointDetected field itself rather than this setter, so
        /// detection there raises no OnRecordChanged.
        /// </summary>
        public bool EndPointDetected
        {
            get { return endPointDetected; }
            set
            {
                if (EndPointDetected == value)
                {
                    return;
                }
                endPointDetected = value;
                OnRecordChanged();
                MemberModified = true;
            }
        }

        /// <summary>
        /// The transfer loop sets the end point through this property, so the change notice is
        /// raised before RecalculateAssay runs.
        /// </summary>
        public float EndPointTitrationVolume
        {
            get { return endPointTitrationVolume; }
            set
            {
                if (EndPointTitrationVolume == value)
                {
                    return;
                }
                endPointTitrationVolume = value;
                OnRecordChanged();
                MemberModified = true;
            }
        }

        /// <summary>
        /// RecalculateAssay writes through this setter, so an unchanged result neither raises a
        /// notice nor marks the record modified.
        /// </summary>
        public float Assay
        {
            get { return assay; }
            set
            {
                if (Assay == value)
                {
                    return;
                }
                assay = value;
                OnRecordChanged();
                MemberModified = true;
            }
        }
        #endregion

        #region Displayed Ranges
        /// <summary>
        /// Resets the time axis and fits one shared response range over every displayed channel. It
        /// holds the list's tobeExclusivelyUsed mutex and releases it on both return paths. Curve i
        /// is paired with channel i by position in both lists, so the curve list has to line up
        /// with dataList.
        /// </summary>
        public void InitialDisplayedRanges(DisplayedCurveList displayedCurveList)
        {
            SampleRun sampleRun = (SampleRun)Get_ParentObject("SampleRun");
            DetectorDataList dataList = (DetectorDataList)Get_ParentObject("DetectorDataList");
            dataList.tobeExclusivelyUsed.WaitOne();

            // A null argument means this object's own displayedCurveList; the other range methods
            // use the same rule.
            DisplayedCurveList curves = null;
            if (displayedCurveList != null)
            {
                curves = displayedCurveList;
            }
            else
            {
                curves = this.displayedCurveList;
            }

            // With no points, the time axis opens at its minimum and ends at the run time, but
            // never below 10. A run time of 4 gives an end of 10; a run time of 25 gives 25. The
            // response axes are left untouched on this path.
            if (detectorPointList.Count == 0)
            {
                curves.displayedTimeAxis.displayedBegin = curves.displayedTimeAxis.minimum;
                if (sampleRun.RunTime >= 10f)
                {
                    curves.displayedTimeAxis.displayedEnd = sampleRun.RunTime;
                }
                else
                {
                    curves.displayedTimeAxis.displayedEnd = 10f;
                }
                curves.displayedTimeAxis.maximum = curves.displayedTimeAxis.displayedEnd;
                dataList.tobeExclusivelyUsed.ReleaseMutex();
                return;
            }

            // With points, the floor for the time axis end is 5 instead of 10. In both cases the
            // axis maximum follows the displayed end.
            curves.displayedTimeAxis.displayedBegin = curves.displayedTimeAxis.minimum;
            if (sampleRun.RunTime >= 5f)
            {
                curves.displayedTimeAxis.displayedEnd = sampleRun.RunTime;
            }
            else
            {
                curves.displayedTimeAxis.displayedEnd = 5f;
            }
            curves.displayedTimeAxis.maximum = curves.displayedTimeAxis.displayedEnd;

            // -1 means no channel has contributed yet. The first displayed channel with points
            // sets both bounds, and later channels can only widen them.
            float displayedBegin = -1f;
            float displayedEnd = -1f;
            for (int i = 0; i < curves.Count; i++)
            {
                DisplayedCurve curve = curves[i];
                DetectorData detectorData = dataList[i];
                if (detectorData.detectorPointList.Count != 0 && curve.CurveDisplayed)
                {
                    // The data range is first widened to cover the curve's minimum_DaqDefault to
                    // maximum_DaqDefault. It then gets a 10% margin on each side and is clipped to
                    // the curve's minimum and maximum. Example: data from 3 to 9, with defaults
                    // inside that span, gives a margin of 0.6 and a range of 2.4 to 9.6.
                    float minResponse = detectorData.GetMinimumResponse();
                    float maxResponse = detectorData.GetMaximumResponse();
                    if (minResponse > curve.minimum_DaqDefault)
                    {
                        minResponse = curve.minimum_DaqDefault;
                    }
                    if (maxResponse < curve.maximum_DaqDefault)
                    {
                        maxResponse = curve.maximum_DaqDefault;
                    }
                    float margin = (maxResponse - minResponse) / 10f;
                    // A range that is all zero falls back to the curve's full minimum-to-maximum
                    // span. The margin was already computed from the zero range, so it is 0 here.
                    if (minResponse == 0f && maxResponse == 0f)
                    {
                        minResponse = curve.minimum;
                        maxResponse = curve.maximum;
                    }
                    float begin = minResponse - margin;
                    if (begin < curve.minimum)
                    {
                        begin = curve.minimum;
                    }
                    float end = maxResponse + margin;
                    if (end > curve.maximum)
                    {
                        end = curve.maximum;
                    }
                    if (displayedBegin == -1f)
                    {
                        displayedBegin = begin;
                    }
                    else if (displayedBegin > begin)
                    {
                        displayedBegin = begin;
                    }
                    if (displayedEnd == -1f)
                    {
                        displayedEnd = end;
                    }
                    else if (displayedEnd < end)
                    {
                        displayedEnd = end;
                    }
                }
            }

            // The union is widened once more, to the minimum_DaqDefault and maximum_DaqDefault of
            // curves[0], whatever channels contributed.
            DisplayedCurve firstCurve = curves[0];
            if (displayedBegin > firstCurve.minimum_DaqDefault)
            {
                displayedBegin = firstCurve.minimum_DaqDefault;
            }
            if (displayedEnd < firstCurve.maximum_DaqDefault)
            {
                displayedEnd = firstCurve.maximum_DaqDefault;
            }

            // Every displayed channel with points gets the same union, each clipped to its own
            // curve limits through the DisplayedBegin and DisplayedEnd properties.
            for (int i = 0; i < curves.Count; i++)
            {
                DisplayedCurve curve = curves[i];
                DetectorData detectorData = dataList[i];
                if (detectorData.detectorPointList.Count != 0 && curve.CurveDisplayed)
                {
                    curve.DisplayedBegin = displayedBegin;
                    if (curve.DisplayedBegin < curve.minimum)
                    {
                        curve.DisplayedBegin = curve.minimum;
                    }
                    curve.DisplayedEnd = displayedEnd;
                    if (curve.DisplayedEnd > curve.maximum)
                    {
                        curve.DisplayedEnd = curve.maximum;
                    }
                }
            }
            dataList.tobeExclusivelyUsed.ReleaseMutex();
        }

        /// <summary>
        /// Sets only the time axis, from its minimum up to the largest time among displayed curves.
        /// It returns early when the channel of the first curve has no points, and it takes no
        /// mutex. Passing true means a maximum of 0 falls back to sampleRun.runTime.
        /// </summary>
        public void InitialDisplayedRanges_displayedTimeAxis(DisplayedCurveList displayedCurveList)
        {
            DetectorDataList dataList = (DetectorDataList)Get_ParentObject("DetectorDataList");
            DisplayedCurveList curves = null;
            if (displayedCurveList != null)
            {
                curves = displayedCurveList;
            }
            else
            {
                curves = this.displayedCurveList;
            }

            DetectorData detectorData = dataList[curves[0].IndexInList];
            if (detectorData.detectorPointList.Count == 0)
            {
                return;
            }
            curves.displayedTimeAxis.displayedBegin = curves.displayedTimeAxis.minimum;
            curves.displayedTimeAxis.displayedEnd = GetMaximumTime_In_displayedCurveList_detectorPointList(curves, true);
            curves.displayedTimeAxis.maximum = curves.displayedTimeAxis.displayedEnd;
        }
        #endregion

        #region Import, Export
        /// <summary>
        /// Replaces this channel's points with numbers pulled from the text file at
        /// importRawData_FilaPathName, holding the list mutex throughout. Every two numbers found
        /// make one point, the first as time and the second as response, and a trailing odd number
        /// is dropped. Example: "Time,pH" then "0.5, 7.01" then "1.0, 7.20" gives the points (0.5,
        /// 7.01) and (1.0, 7.20).
        /// </summary>
        public void ImportRawData()
        {
            DetectorDataList dataList = (DetectorDataList)parent;
            dataList.tobeExclusivelyUsed.WaitOne();
            System.IO.FileStream fileStream = null;
            // A file that can't be read or a number that can't be converted still closes the
            // file and releases the list mutex.
            try
            {
                Clear_AllData();

                // FileShare.ReadWrite lets the file open even while another program has it open
                // for reading or writing.
                fileStream = new System.IO.FileStream(importRawData_FilaPathName, System.IO.FileMode.Open, System.IO.FileAccess.Read, System.IO.FileShare.ReadWrite);
                System.IO.StreamReader reader = new System.IO.StreamReader(fileStream);
                bool timeRead = false;
                float time = 0f;
                // The closing newline ends a number that ends the file.
                string text = reader.ReadToEnd() + "\n";

                // A small state machine. None means between numbers; MainPart collects a sign,
                // digits and one point; ExpPart collects what follows an "e" or "E" that came
                // after a usable main part. A number is emitted when a character cannot extend it,
                // and a lone ".", "+" or "-" is never emitted.
                enum_RawDataTextParsingStatus status = enum_RawDataTextParsingStatus.None;
                string mainPart = "";
                bool mainSignSet = false;
                bool mainPointSet = false;
                string expPart = "";
                bool expSignSet = false;
                bool expPointSet = false;
                bool numberFound = false;
                string numberString = "";

                for (int index = 0; index < text.Length; index++)
                {
                    char character = text[index];
                    string charString = character.ToString();
                    // A sign only starts or joins the main part before any digit sign or point, and
                    // the exponent right after its "e". A later sign closes the number, so "1-2"
                    // yields 1 and then treats "-" as ended text.
                    if (charString == "+" || charString == "-")
                    {
                        if (status == enum_RawDataTextParsingStatus.None)
                        {
                            status = enum_RawDataTextParsingStatus.MainPart;
                            mainPart += charString;
                            mainSignSet = true;
                        }
                        else if (status == enum_RawDataTextParsingStatus.MainPart)
                        {
                            if (mainPart == "")
                            {
                                mainSignSet = true;
                                mainPart += charString;
                            }
                            else
                            {
                                if (mainPart != "." && mainPart != "+" && mainPart != "-")
                                {
                                    numberString = mainPart;
                                    numberFound = true;
                                }
                                status = enum_RawDataTextParsingStatus.None;
                                mainPart = "";
                                mainSignSet = false;
                                mainPointSet = false;
                            }
                        }
                        else if (status == enum_RawDataTextParsingStatus.ExpPart)
                        {
                            // Only a sign directly after the "e" joins the exponent, which is when
                            // expPart still has length 1.
                            if (expPart.Length == 1)
                            {
                                expSignSet = true;
                                expPart += charString;
                            }
                            else
                            {
                                if (expPart != "." && expPart != "+" && expPart != "-")
                                {
                                    numberString = mainPart + expPart;
                                    numberFound = true;
                                }
                                status = enum_RawDataTextParsingStatus.None;
                                mainPart = "";
                                mainSignSet = false;
                                mainPointSet = false;
                            }
                        }
                    }
                    else if (charString == ".")
                    {
                        // A leading point starts a number, so ".5" reads as 0.5. A second point in
                        // the same part ends the number before it and is itself dropped, so
                        // "1.2.3" yields 1.2 and then 3.
                        if (status == enum_RawDataTextParsingStatus.None)
                        {
                            status = enum_RawDataTextParsingStatus.MainPart;
                            mainPart += charString;
                            mainPointSet = true;
                        }
                        else if (status == enum_RawDataTextParsingStatus.MainPart)
                        {
                            if (!mainPointSet)
                            {
                                mainPointSet = true;
                                mainPart += charString;
                            }
                            else
                            {
                                if (mainPart != "." && mainPart != "+" && mainPart != "-")
                                {
                                    numberString = mainPart;
                                    numberFound = true;
                                }
                                status = enum_RawDataTextParsingStatus.None;
                                mainPart = "";
                                mainSignSet = false;
                                mainPointSet = false;
                            }
                        }
                        else if (status == enum_RawDataTextParsingStatus.ExpPart)
                        {
                            if (!expPointSet)
                            {
                                expPointSet = true;
                                expPart += charString;
                            }
                            else
                            {
                                if (expPart != "." && expPart != "+" && expPart != "-")
                                {
                                    numberString = mainPart + expPart;
                                    numberFound = true;
                                }
                                status = enum_RawDataTextParsingStatus.None;
                                mainPart = "";
                                mainSignSet = false;
                                mainPointSet = false;
                            }
                        }
                    }
                    else if (charString == "E" || charString == "e")
                    {
                        // An "e" outside a number is ignored, so words such as "Time" start no
                        // number. An "e" after a lone sign or point discards that fragment.
                        if (status == enum_RawDataTextParsingStatus.None)
                        {
                            status = enum_RawDataTextParsingStatus.None;
                            mainPart = "";
                            mainSignSet = false;
                            mainPointSet = false;
                        }
                        else if (status == enum_RawDataTextParsingStatus.MainPart)
                        {
                            if (mainPart != "." && mainPart != "+" && mainPart != "-")
                            {
                                status = enum_RawDataTextParsingStatus.ExpPart;
                                expPart = charString;
                                expSignSet = false;
                                expPointSet = false;
                            }
                            else
                            {
                                status = enum_RawDataTextParsingStatus.None;
                                mainPart = "";
                                mainSignSet = false;
                                mainPointSet = false;
                            }
                        }
                        else if (status == enum_RawDataTextParsingStatus.ExpPart)
                        {
                            if (expPart != "." && expPart != "+" && expPart != "-")
                            {
                                // Example: "1.2e-3" followed by a space gives mainPart "1.2" and
                                // expPart "e-3", which parse together as 0.0012.
                                numberString = mainPart + expPart;
                                numberFound = true;
                            }
                            status = enum_RawDataTextParsingStatus.None;
                            mainPart = "";
                            mainSignSet = false;
                            mainPointSet = false;
                        }
                    }
                    else if (char.IsDigit(character))
                    {
                        if (status == enum_RawDataTextParsingStatus.None)
                        {
                            status = enum_RawDataTextParsingStatus.MainPart;
                            mainPart += charString;
                        }
                        else if (status == enum_RawDataTextParsingStatus.MainPart)
                        {
                            mainPart += charString;
                        }
                        else if (status == enum_RawDataTextParsingStatus.ExpPart)
                        {
                            expPart += charString;
                        }
                    }
                    else if (status == enum_RawDataTextParsingStatus.None)
                    {
                        status = enum_RawDataTextParsingStatus.None;
                        mainPart = "";
                        mainSignSet = false;
                        mainPointSet = false;
                    }
                    else if (status == enum_RawDataTextParsingStatus.MainPart)
                    {
                        if (mainPart != "." && mainPart != "+" && mainPart != "-")
                        {
                            numberString = mainPart;
                            numberFound = true;
                        }
                        status = enum_RawDataTextParsingStatus.None;
                        mainPart = "";
                        mainSignSet = false;
                        mainPointSet = false;
                    }
                    else if (status == enum_RawDataTextParsingStatus.ExpPart)
                    {
                        if (expPart != "." && expPart != "+" && expPart != "-")
                        {
                            numberString = mainPart + expPart;
                            numberFound = true;
                        }
                        status = enum_RawDataTextParsingStatus.None;
                        mainPart = "";
                        mainSignSet = false;
                        mainPointSet = false;
                    }

                    // Parsed with the invariant culture, so a comma is never taken as a decimal
                    // separator. timeRead carries a half-finished time and response pair from one
                    // line to the next.
                    if (numberFound)
                    {
                        float value = (float)System.Convert.ToDouble(numberString, System.Globalization.CultureInfo.InvariantCulture);
                        if (!timeRead)
                        {
                            time = value;
                            timeRead = true;
                        }
                        else
                        {
                            DetectorPoint detectorPoint = new DetectorPoint(detectorPointList, time, value);
                            detectorPointList.Add(detectorPoint);
                            timeRead = false;
                        }
                        numberString = "";
                        numberFound = false;
                    }
                }
                reader.Close();
                fileStream.Close();

                // If any of the first 30 points has a Time above 1, the user is asked once whether
                // the source times are in seconds. Yes divides every time by 60 (90 becomes 1.5);
                // No keeps them. Either answer ends the loop, and a file whose first 30 times are
                // all at most 1 is not asked.
                for (int i = 0; i < detectorPointList.Count; i++)
                {
                    if (detectorPointList[i].Time > 1f && i < 30)
                    {
                        if (System.Windows.Forms.MessageBox.Show("Is Second the time uint of your source data", "", System.Windows.Forms.MessageBoxButtons.YesNo) != System.Windows.Forms.DialogResult.Yes)
                        {
                            break;
                        }
                        for (int j = 0; j < detectorPointList.Count; j++)
                        {
                            detectorPointList[j].Time = detectorPointList[j].Time / 60f;
                        }
                        break;
                    }
                }

                // runTime becomes the largest time over the displayed curves, without the run-time
                // fallback, so an import that finds no points sets it to 0.
                SampleRun sampleRun = (SampleRun)Get_ParentObject("SampleRun");
                float maximumTime = GetMaximumTime_In_displayedCurveList_detectorPointList(displayedCurveList, false);
                sampleRun.runTime = maximumTime;
            }
            finally
            {
                if (fileStream != null)
                {
                    fileStream.Close();
                }
                dataList.tobeExclusivelyUsed.ReleaseMutex();
            }

            // Taking and at once releasing the peak mutex waits for any peak pass that is still
            // running. The list mutex is released before, as a peak pass takes the peak mutex
            // first and then the list mutex.
            toUse_DO_PeakIdentificationProcess.WaitOne();
            toUse_DO_PeakIdentificationProcess.ReleaseMutex();
        }

        /// <summary>
        /// Runs the same parser as ImportRawData without the list mutex, the try/finally, peak
        /// clearing, the time-unit question or the run time update. Its points are created with
        /// this DetectorData as parent, where ImportRawData passes detectorPointList.
        /// </summary>
        public void ImportRawData_Simplfied()
        {
            detectorPointList.Clear();
            System.IO.FileStream fileStream = new System.IO.FileStream(importRawData_FilaPathName, System.IO.FileMode.Open, System.IO.FileAccess.Read, System.IO.FileShare.ReadWrite);
            System.IO.StreamReader reader = new System.IO.StreamReader(fileStream);
            bool timeRead = false;
            float time = 0f;
            // The closing newline ends a number that ends the file.
            string text = reader.ReadToEnd() + "\n";

            enum_RawDataTextParsingStatus status = enum_RawDataTextParsingStatus.None;
            string mainPart = "";
            bool mainSignSet = false;
            bool mainPointSet = false;
            string expPart = "";
            bool expSignSet = false;
            bool expPointSet = false;
            bool numberFound = false;
            string numberString = "";

            for (int index = 0; index < text.Length; index++)
            {
                char character = text[index];
                string charString = character.ToString();
                if (charString == "+" || charString == "-")
                {
                    if (status == enum_RawDataTextParsingStatus.None)
                    {
                        status = enum_RawDataTextParsingStatus.MainPart;
                        mainPart += charString;
                        mainSignSet = true;
                    }
                    else if (status == enum_RawDataTextParsingStatus.MainPart)
                    {
                        if (mainPart == "")
                        {
                            mainSignSet = true;
                            mainPart += charString;
                        }
                        else
                        {
                            if (mainPart != "." && mainPart != "+" && mainPart != "-")
                            {
                                numberString = mainPart;
                                numberFound = true;
                            }
                            status = enum_RawDataTextParsingStatus.None;
                            mainPart = "";
                            mainSignSet = false;
                            mainPointSet = false;
                        }
                    }
                    else if (status == enum_RawDataTextParsingStatus.ExpPart)
                    {
                        if (expPart.Length == 1)
                        {
                            expSignSet = true;
                            expPart += charString;
                        }
                        else
                        {
                            if (expPart != "." && expPart != "+" && expPart != "-")
                            {
                                numberString = mainPart + expPart;
                                numberFound = true;
                            }
                            status = enum_RawDataTextParsingStatus.None;
                            mainPart = "";
                            mainSignSet = false;
                            mainPointSet = false;
                        }
                    }
                }
                else if (charString == ".")
                {
                    if (status == enum_RawDataTextParsingStatus.None)
                    {
                        status = enum_RawDataTextParsingStatus.MainPart;
                        mainPart += charString;
                        mainPointSet = true;
                    }
                    else if (status == enum_RawDataTextParsingStatus.MainPart)
                    {
                        if (!mainPointSet)
                        {
                            mainPointSet = true;
                            mainPart += charString;
                        }
                        else
                        {
                            if (mainPart != "." && mainPart != "+" && mainPart != "-")
                            {
                                numberString = mainPart;
                                numberFound = true;
                            }
                            status = enum_RawDataTextParsingStatus.None;
                            mainPart = "";
                            mainSignSet = false;
                            mainPointSet = false;
                        }
                    }
                    else if (status == enum_RawDataTextParsingStatus.ExpPart)
                    {
                        if (!expPointSet)
                        {
                            expPointSet = true;
                            expPart += charString;
                        }
                        else
                        {
                            if (expPart != "." && expPart != "+" && expPart != "-")
                            {
                                numberString = mainPart + expPart;
                                numberFound = true;
                            }
                            status = enum_RawDataTextParsingStatus.None;
                            mainPart = "";
                            mainSignSet = false;
                            mainPointSet = false;
                        }
                    }
                }
                else if (charString == "E" || charString == "e")
                {
                    if (status == enum_RawDataTextParsingStatus.None)
                    {
                        status = enum_RawDataTextParsingStatus.None;
                        mainPart = "";
                        mainSignSet = false;
                        mainPointSet = false;
                    }
                    else if (status == enum_RawDataTextParsingStatus.MainPart)
                    {
                        if (mainPart != "." && mainPart != "+" && mainPart != "-")
                        {
                            status = enum_RawDataTextParsingStatus.ExpPart;
                            expPart = charString;
                            expSignSet = false;
                            expPointSet = false;
                        }
                        else
                        {
                            status = enum_RawDataTextParsingStatus.None;
                            mainPart = "";
                            mainSignSet = false;
                            mainPointSet = false;
                        }
                    }
                    else if (status == enum_RawDataTextParsingStatus.ExpPart)
                    {
                        if (expPart != "." && expPart != "+" && expPart != "-")
                        {
                            numberString = mainPart + expPart;
                            numberFound = true;
                        }
                        status = enum_RawDataTextParsingStatus.None;
                        mainPart = "";
                        mainSignSet = false;
                        mainPointSet = false;
                    }
                }
                else if (char.IsDigit(character))
                {
                    if (status == enum_RawDataTextParsingStatus.None)
                    {
                        status = enum_RawDataTextParsingStatus.MainPart;
                        mainPart += charString;
                    }
                    else if (status == enum_RawDataTextParsingStatus.MainPart)
                    {
                        mainPart += charString;
                    }
                    else if (status == enum_RawDataTextParsingStatus.ExpPart)
                    {
                        expPart += charString;
                    }
                }
                else if (status == enum_RawDataTextParsingStatus.None)
                {
                    status = enum_RawDataTextParsingStatus.None;
                    mainPart = "";
                    mainSignSet = false;
                    mainPointSet = false;
                }
                else if (status == enum_RawDataTextParsingStatus.MainPart)
                {
                    if (mainPart != "." && mainPart != "+" && mainPart != "-")
                    {
                        numberString = mainPart;
                        numberFound = true;
                    }
                    status = enum_RawDataTextParsingStatus.None;
                    mainPart = "";
                    mainSignSet = false;
                    mainPointSet = false;
                }
                else if (status == enum_RawDataTextParsingStatus.ExpPart)
                {
                    if (expPart != "." && expPart != "+" && expPart != "-")
                    {
                        numberString = mainPart + expPart;
                        numberFound = true;
                    }
                    status = enum_RawDataTextParsingStatus.None;
                    mainPart = "";
                    mainSignSet = false;
                    mainPointSet = false;
                }

                if (numberFound)
                {
                    float value = (float)System.Convert.ToDouble(numberString, System.Globalization.CultureInfo.InvariantCulture);
                    if (!timeRead)
                    {
                        time = value;
                        timeRead = true;
                    }
                    else
                    {
                        DetectorPoint detectorPoint = new DetectorPoint(this, time, value);
                        detectorPointList.Add(detectorPoint);
                        timeRead = false;
                    }
                    numberString = "";
                    numberFound = false;
                }
            }
            reader.Close();
            fileStream.Close();
        }

        /// <summary>
        /// Writes a title line, a sample line and a blank line, then one time-and-response row per
        /// point. The target is either a new text file, which replaces any existing file, or the
        /// first sheet of a new workbook in the spreadsheet application started through COM. If
        /// either target fails to open, a message box is shown and nothing is written.
        /// </summary>
        public void ExportRawData_Txt(string filePathName, GenericIOs.enum_FileFormats fileFormat)
        {
            Sequence sequence = (Sequence)Get_ParentObject("Sequence");
            Sample sample = (Sample)Get_ParentObject("Sample");
            SampleRun sampleRun = (SampleRun)Get_ParentObject("SampleRun");
            System.IO.Stream stream = null;
            System.IO.StreamWriter writer = null;
            object excelApp = new object();
            object workbook, workbooks, worksheets;
            object worksheet = new object();
            object[] args;

            if (fileFormat == GenericIOs.enum_FileFormats.Txt)
            {
                try
                {
                    stream = new System.IO.FileStream(filePathName, System.IO.FileMode.Create, System.IO.FileAccess.Write, System.IO.FileShare.Read);
                    writer = new System.IO.StreamWriter(stream);
                }
                catch (System.Exception ex)
                {
                    string message = "Error: ";
                    message += ex.Message;
                    message += " Line: ";
                    message += ex.Source;
                    System.Windows.Forms.MessageBox.Show(message, "Error");
                    return;
                }
            }
            else if (fileFormat == GenericIOs.enum_FileFormats.Excel)
            {
                try
                {
                    // Late binding through InvokeMember: Workbooks.Add creates a workbook, and
                    // Worksheets.Item with argument 1 picks its first sheet.
                    System.Type excelType = System.Type.GetTypeFromProgID("Excel.Application");
                    excelApp = System.Activator.CreateInstance(excelType);
                    workbooks = excelApp.GetType().InvokeMember("Workbooks", System.Reflection.BindingFlags.GetProperty, null, excelApp, null);
                    workbook = workbooks.GetType().InvokeMember("Add", System.Reflection.BindingFlags.InvokeMethod, null, workbooks, null);
                    worksheets = workbook.GetType().InvokeMember("Worksheets", System.Reflection.BindingFlags.GetProperty, null, workbook, null);
                    args = new object[1];
                    args[0] = 1;
                    worksheet = worksheets.GetType().InvokeMember("Item", System.Reflection.BindingFlags.GetProperty, null, worksheets, args);
                }
                catch (System.Exception ex)
                {
                    string message = "Error: ";
                    message += ex.Message;
                    message += " Line: ";
                    message += ex.Source;
                    System.Windows.Forms.MessageBox.Show(message, "Error");
                    return;
                }
            }

            string line = "";
            // row starts at -1 and is incremented before each write, so the title lands in row
            // index 0. WriteExcelCell takes the column and then the row.
            int row = -1;

            line = "Export Data: ";
            if (sequence != null)
                line = line + "SequenceName: " + sequence.Name;
            row++;
            if (fileFormat == GenericIOs.enum_FileFormats.Txt)
            {
                writer.WriteLine("{0}", line);
            }
            else if (fileFormat == GenericIOs.enum_FileFormats.Excel)
            {
                GenericIOs.WriteExcelCell(worksheet, 0, row, line);
            }

            if (sample == null)         // a run of no sample: its file
                line = sampleRun.SampleRumINF;
            else
            {
                // For a sample the line reads like "SampleName: A(2), Section(1), Channel: 3". A
                // run without a sample uses sampleRun.SampleRumINF and so needs a SampleRun
                // ancestor.
                line = "SampleName: " + sample.Name;
                line = line + "(" + sample.IndexInList_1_Based.ToString() + ")";
                if (sampleRun != null)
                {
                    line = line + ", Section(" + sampleRun.IndexInList_1_Based.ToString() + ")";
                }
            }
            // The channel number is this object's 1-based position in its list, not
            // DeviceChannel_1_Based.
            line = line + ", Channel: " + IndexInList_1_Based.ToString();
            row++;
            if (fileFormat == GenericIOs.enum_FileFormats.Txt)
            {
                writer.WriteLine("{0}", line);
            }
            else if (fileFormat == GenericIOs.enum_FileFormats.Excel)
            {
                GenericIOs.WriteExcelCell(worksheet, 0, row, line);
            }

            line = "";
            row++;
            if (fileFormat == GenericIOs.enum_FileFormats.Txt)
            {
                writer.WriteLine("{0}", line);
            }
            else if (fileFormat == GenericIOs.enum_FileFormats.Excel)
            {
                GenericIOs.WriteExcelCell(worksheet, 0, row, line);
            }

            if (fileFormat == GenericIOs.enum_FileFormats.Txt)
            {
                for (int i = 0; i < detectorPointList.Count; i++)
                {
                    // Times are rounded to 3 decimals and responses to 4, written with a decimal point
                    // as the import reads them.
                    writer.WriteLine(string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0}, {1}", System.Math.Round((double)detectorPointList[i].Time, 3), System.Math.Round((double)detectorPointList[i].Response, 4)));
                }
            }
            else if (fileFormat == GenericIOs.enum_FileFormats.Excel)
            {
                // Data start at row index 3, after the three heading rows, with time in column 0
                // and response in column 1. These cells are converted with Convert.ToString, which
                // formats in the current culture, unlike the invariant text file.
                for (int i = 0; i < detectorPointList.Count; i++)
                {
                    row++;
                    GenericIOs.WriteExcelCell(worksheet, 0, row, System.Convert.ToString(System.Math.Round((double)detectorPointList[i].Time, 3)));
                    GenericIOs.WriteExcelCell(worksheet, 1, row, System.Convert.ToString(System.Math.Round((double)detectorPointList[i].Response, 4)));
                }
            }

            if (fileFormat == GenericIOs.enum_FileFormats.Txt)
            {
                writer.Close();
                stream.Close();
                return;
            }
            // Visible and UserControl are set to true, so the new workbook is left open for the
            // user instead of being saved to filePathName.
            if (fileFormat == GenericIOs.enum_FileFormats.Excel)
            {
                args = new object[1];
                args[0] = true;
                excelApp.GetType().InvokeMember("Visible", System.Reflection.BindingFlags.SetProperty, null, excelApp, args);
                excelApp.GetType().InvokeMember("UserControl", System.Reflection.BindingFlags.SetProperty, null, excelApp, args);
            }
        }

        /// <summary>
        /// Writes the same three heading lines as ExportRawData_Txt, then a header and one row per
        /// peak, showing only the selected entries of displayedPeakPropertyList in list order. In
        /// text form, every field is right-aligned to its TotalCharacters width and fields are
        /// joined by ", ". Opening the text file is not wrapped in try here, so its exceptions
        /// reach the caller.
        /// </summary>
        public void Export_peakList(string filePathName, GenericIOs.enum_FileFormats fileFormat, DisplayedPeakPropertyList displayedPeakPropertyList)
        {
            Sequence sequence = (Sequence)Get_ParentObject("Sequence");
            Sample sample = (Sample)Get_ParentObject("Sample");
            SampleRun sampleRun = (SampleRun)Get_ParentObject("SampleRun");
            System.IO.Stream stream = null;
            System.IO.StreamWriter writer = null;
            object excelApp = new object();
            object workbook, workbooks, worksheets;
            object worksheet = new object();
            object[] args;

            if (fileFormat == GenericIOs.enum_FileFormats.Txt)
            {
                stream = new System.IO.FileStream(filePathName, System.IO.FileMode.Create, System.IO.FileAccess.Write, System.IO.FileShare.Read);
                writer = new System.IO.StreamWriter(stream);
            }
            else if (fileFormat == GenericIOs.enum_FileFormats.Excel)
            {
                try
                {
                    System.Type excelType = System.Type.GetTypeFromProgID("Excel.Application");
                    excelApp = System.Activator.CreateInstance(excelType);
                    workbooks = excelApp.GetType().InvokeMember("Workbooks", System.Reflection.BindingFlags.GetProperty, null, excelApp, null);
                    workbook = workbooks.GetType().InvokeMember("Add", System.Reflection.BindingFlags.InvokeMethod, null, workbooks, null);
                    worksheets = workbook.GetType().InvokeMember("Worksheets", System.Reflection.BindingFlags.GetProperty, null, workbook, null);
                    args = new object[1];
                    args[0] = 1;
                    worksheet = worksheets.GetType().InvokeMember("Item", System.Reflection.BindingFlags.GetProperty, null, worksheets, args);
                }
                catch (System.Exception ex)
                {
                    string message = "Error: ";
                    message += ex.Message;
                    message += " Line: ";
                    message += ex.Source;
                    System.Windows.Forms.MessageBox.Show(message, "Error");
                    return;
                }
            }

            string line = "";
            int row = -1;

            line = "Export Data: ";
            if (sequence != null)
                line = line + "SequenceName: " + sequence.Name;
            row++;
            if (fileFormat == GenericIOs.enum_FileFormats.Txt)
            {
                writer.WriteLine("{0}", line);
            }
            else if (fileFormat == GenericIOs.enum_FileFormats.Excel)
            {
                GenericIOs.WriteExcelCell(worksheet, 0, row, line);
            }

            if (sample == null)         // a run of no sample: its file
                line = sampleRun.SampleRumINF;
            else
            {
                line = "SampleName: " + sample.Name;
                line = line + "(" + sample.IndexInList_1_Based.ToString() + ")";
                if (sampleRun != null)
                {
                    line = line + ", Section(" + sampleRun.IndexInList_1_Based.ToString() + ")";
                }
            }
            line = line + ", Channel: " + IndexInList_1_Based.ToString();
            row++;
            if (fileFormat == GenericIOs.enum_FileFormats.Txt)
            {
                writer.WriteLine("{0}", line);
            }
            else if (fileFormat == GenericIOs.enum_FileFormats.Excel)
            {
                GenericIOs.WriteExcelCell(worksheet, 0, row, line);
            }

            line = "";
            row++;
            if (fileFormat == GenericIOs.enum_FileFormats.Txt)
            {
                writer.WriteLine("{0}", line);
            }
            else if (fileFormat == GenericIOs.enum_FileFormats.Excel)
            {
                GenericIOs.WriteExcelCell(worksheet, 0, row, line);
            }

            // Header row
            line = "";
            row++;
            // column counts only selected properties, so a skipped property leaves no empty cell
            // in the sheet.
            int column = -1;
            for (int i = 0; i < displayedPeakPropertyList.Count; i++)
            {
                DisplayedPeakProperty property = displayedPeakPropertyList[i];
                if (property.Selected)
                {
                    column++;
                    string caption = "";
                    // An empty Caption falls back to propertyName.
                    if (property.Caption == "")
                    {
                        caption = property.propertyName;
                    }
                    else
                    {
                        caption = property.Caption;
                    }
                    if (fileFormat == GenericIOs.enum_FileFormats.Txt)
                    {
                        // Fits the text to TotalCharacters as measured by
                        // STRING.GetLength_UnicodeCategory. Longer text keeps its last characters
                        // through Substring(length - TotalCharacters); shorter text gets leading
                        // spaces. With a width of 6, "Area" becomes "  Area".
                        int length = STRING.GetLength_UnicodeCategory(caption);
                        if (length > property.TotalCharacters)
                        {
                            caption = caption.Substring(length - property.TotalCharacters);
                        }
                        while (STRING.GetLength_UnicodeCategory(caption) < property.TotalCharacters)
                        {
                            caption = " " + caption;
                        }
                    }
                    if (fileFormat == GenericIOs.enum_FileFormats.Excel)
                    {
                        GenericIOs.WriteExcelCell(worksheet, column, row, caption);
                    }
                    if (line == "")
                    {
                        line += caption;
                    }
                    else
                    {
                        line = line + ", " + caption;
                    }
                }
            }
            if (fileFormat == GenericIOs.enum_FileFormats.Txt)
            {
                writer.WriteLine("{0}", line);
            }

            // Peak rows
            PeakList peaks = peakList;
            // Peak rows follow only when there are both peaks and properties. Otherwise only the
            // header line is written, and it is empty if nothing is selected.
            if (peaks.Count > 0 && displayedPeakPropertyList.Count > 0)
            {
                for (int i = 0; i < peaks.Count; i++)
                {
                    Peak peak = peaks[i];
                    line = "";
                    row++;
                    column = -1;
                    for (int j = 0; j < displayedPeakPropertyList.Count; j++)
                    {
                        DisplayedPeakProperty property = displayedPeakPropertyList[j];
                        if (property.Selected)
                        {
                            column++;
                            // GetDisplayedPeakPropertyString gives the text for one property,
                            // which is then padded or cut just as the header is.
                            string value = peak.GetDisplayedPeakPropertyString(property);
                            if (fileFormat == GenericIOs.enum_FileFormats.Txt)
                            {
                                int length = STRING.GetLength_UnicodeCategory(value);
                                if (length > property.TotalCharacters)
                                {
                                    value = value.Substring(length - property.TotalCharacters);
                                }
                                while (STRING.GetLength_UnicodeCategory(value) < property.TotalCharacters)
                                {
                                    value = " " + value;
                                }
                            }
                            if (fileFormat == GenericIOs.enum_FileFormats.Excel)
                            {
                                GenericIOs.WriteExcelCell(worksheet, column, row, value);
                            }
                            if (line == "")
                            {
                                line += value;
                            }
                            else
                            {
                                line = line + ", " + value;
                            }
                        }
                    }
                    if (fileFormat == GenericIOs.enum_FileFormats.Txt)
                    {
                        writer.WriteLine("{0}", line);
                    }
                }
            }

            if (fileFormat == GenericIOs.enum_FileFormats.Txt)
            {
                writer.Close();
                stream.Close();
                return;
            }
            if (fileFormat == GenericIOs.enum_FileFormats.Excel)
            {
                args = new object[1];
                args[0] = true;
                excelApp.GetType().InvokeMember("Visible", System.Reflection.BindingFlags.SetProperty, null, excelApp, args);
                excelApp.GetType().InvokeMember("UserControl", System.Reflection.BindingFlags.SetProperty, null, excelApp, args);
            }
        }
        #endregion

        #region Displayed Curves
        /// <summary>
        /// Rebuilds the curve list with one DetectorCurve entry per channel in the parent list,
        /// after disposing the old zoom and scroll controls. A single channel is labelled "PH";
        /// with several, each gets "PH,Detector:" and its 1-based number. Every axis spans -16 to
        /// 16, and sourceIndex ties curve i to channel i.
        /// </summary>
        public void Update_displayedCurveList()
        {
            displayedCurveList.DisposeZommingAndScrollingControls();
            displayedCurveList.Clear();
            DetectorDataList dataList = (DetectorDataList)parent;
            for (int i = 0; i < dataList.Count; i++)
            {
                DisplayedCurve displayedCurve = new DisplayedCurve(displayedCurveList);
                if (dataList.Count == 1)
                {
                    displayedCurve.axisText = "PH";
                }
                else
                {
                    displayedCurve.axisText = "PH,Detector:" + (i + 1).ToString();
                }
                displayedCurve.sourceIndex = i;
                displayedCurve.AxisColor = System.Drawing.Color.Black;
                displayedCurve.usage = DisplayedCurve.enum_Usages.DetectorCurve;
                displayedCurve.minimum = -16f;
                displayedCurve.maximum = 16f;
                displayedCurve.AxisDisplayed = true;
                // Under integer division, i / 2 * 2 == i holds only for even i, so channels 0, 2
                // and 4 get a left axis and 1 and 3 a right one. For i = 3, 3 / 2 * 2 is 2, so the
                // axis goes right.
                if (i / 2 * 2 == i)
                {
                    displayedCurve.AxisLocatedLeft = true;
                }
                else
                {
                    displayedCurve.AxisLocatedLeft = false;
                }
                displayedCurveList.Add(displayedCurve);
            }
        }

        /// <summary>
        /// Computes the same 10%-margin union as InitialDisplayedRanges, without the
        /// minimum_DaqDefault widening. Returns true when any displayed curve with points would
        /// need a wider range than its current DisplayedBegin to DisplayedEnd. Here curves find
        /// their channel by curve.IndexInList rather than by position, and the list mutex is
        /// released on each of the four return paths.
        /// </summary>
        public bool IsDisplayedResponseRangesExpanded(DisplayedCurveList displayedCurveList)
        {
            DetectorDataList dataList = (DetectorDataList)Get_ParentObject("DetectorDataList");
            dataList.tobeExclusivelyUsed.WaitOne();
            if (detectorPointList.Count == 0)
            {
                dataList.tobeExclusivelyUsed.ReleaseMutex();
                return false;
            }

            DisplayedCurveList curves = null;
            if (displayedCurveList != null)
            {
                curves = displayedCurveList;
            }
            else
            {
                curves = this.displayedCurveList;
            }

            float displayedBegin = -1f;
            float displayedEnd = -1f;
            for (int i = 0; i < curves.Count; i++)
            {
                DisplayedCurve curve = curves[i];
                DetectorData detectorData = dataList[curve.IndexInList];
                if (detectorData.detectorPointList.Count != 0 && curve.CurveDisplayed)
                {
                    float minResponse = detectorData.detectorPointList.GetMinimumResponse();
                    float maxResponse = detectorData.detectorPointList.GetMaximumResponse();
                    float margin = (maxResponse - minResponse) / 10f;
                    // When a channel's minimum and maximum responses are both zero, the fixed span
                    // -2000 to 70000 is used before clipping to the curve's limits.
                    if (minResponse == 0f && maxResponse == 0f)
                    {
                        minResponse = -2000f;
                        maxResponse = 70000f;
                    }
                    float begin = minResponse - margin;
                    if (begin < curve.minimum)
                    {
                        begin = curve.minimum;
                    }
                    float end = maxResponse + margin;
                    if (end > curve.maximum)
                    {
                        end = curve.maximum;
                    }
                    if (displayedBegin == -1f)
                    {
                        displayedBegin = begin;
                    }
                    else if (displayedBegin > begin)
                    {
                        displayedBegin = begin;
                    }
                    if (displayedEnd == -1f)
                    {
                        displayedEnd = end;
                    }
                    else if (displayedEnd < end)
                    {
                        displayedEnd = end;
                    }
                }
            }

            for (int i = 0; i < curves.Count; i++)
            {
                DisplayedCurve curve = curves[i];
                DetectorData detectorData = dataList[curve.IndexInList];
                if (detectorData.detectorPointList.Count != 0 && curve.CurveDisplayed)
                {
                    // Example: a union of 2.4 to 9.6, checked against a curve showing 3 to 10,
                    // returns true because 2.4 lies below 3.
                    if (displayedBegin < curve.DisplayedBegin)
                    {
                        dataList.tobeExclusivelyUsed.ReleaseMutex();
                        return true;
                    }
                    if (displayedEnd > curve.DisplayedEnd)
                    {
                        dataList.tobeExclusivelyUsed.ReleaseMutex();
                        return true;
                    }
                }
            }
            dataList.tobeExclusivelyUsed.ReleaseMutex();
            return false;
        }

        /// <summary>
        /// Applies explicit ranges, where -1 in any argument leaves that bound unchanged. Time
        /// bounds go to the shared time axis; response bounds go only to the curve whose channel is
        /// this object, clipped to that curve's minimum and maximum. Nothing changes while this
        /// channel has no points.
        /// </summary>
        public void SetDisplayedDataRanges(float displayedBegin_Time, float displayedEnd_Time, float displayedBegin_Response, float displayedEnd_Response)
        {
            DisplayedCurveList curves = displayedCurveList;
            DetectorDataList dataList = (DetectorDataList)Get_ParentObject("DetectorDataList");
            dataList.tobeExclusivelyUsed.WaitOne();
            if (detectorPointList.Count == 0)
            {
                dataList.tobeExclusivelyUsed.ReleaseMutex();
                return;
            }
            if (displayedBegin_Time != -1f)
            {
                curves.displayedTimeAxis.displayedBegin = displayedBegin_Time;
            }
            if (displayedEnd_Time != -1f)
            {
                curves.displayedTimeAxis.displayedEnd = displayedEnd_Time;
            }
            for (int i = 0; i < curves.Count; i++)
            {
                DisplayedCurve curve = curves[i];
                DetectorData detectorData = dataList[curve.IndexInList];
                if (detectorData == this)
                {
                    if (detectorData.detectorPointList.Count <= 0 || !curve.CurveDisplayed)
                    {
                        break;
                    }
                    if (displayedBegin_Response != -1f)
                    {
                        if (displayedBegin_Response < curve.minimum)
                        {
                            displayedBegin_Response = curve.minimum;
                        }
                        curve.DisplayedBegin = displayedBegin_Response;
                    }
                    // With no end given, the loop stops after setting the begin. A hidden curve or
                    // an empty channel skips both response bounds.
                    if (displayedEnd_Response == -1f)
                    {
                        break;
                    }
                    if (displayedEnd_Response > curve.maximum)
                    {
                        displayedEnd_Response = curve.maximum;
                    }
                    curve.DisplayedEnd = displayedEnd_Response;
                    break;
                }
            }
            dataList.tobeExclusivelyUsed.ReleaseMutex();
        }
        #endregion

        #region Peak Identification
        /// <summary>
        /// Prepares a full rescan. UpdateSlopes runs first so BeginSlope and EndSlope are current;
        /// then peaks are cleared under the list mutex and the scan state goes back to point 0.
        /// When called from UpdatePeakIdentification, this thread already holds that mutex. A Mutex
        /// lets its owner enter again, and the release here leaves the outer hold in place.
        /// </summary>
        public void Initial_DO_PeakIdentification()
        {
            pRCS.UpdateSlopes();
            detectorDataList.tobeExclusivelyUsed.WaitOne();
            peakList.Clear();
            detectorDataList.tobeExclusivelyUsed.ReleaseMutex();
            index_DetectorPoint_PI = 0;
            curPeak_PI = null;
            previousAcceptdPeak_PI = null;
            pendingPeak_PI = null;
            negativeValueDetected_der_First_0 = false;
            minimumValue_Afetr_negativeValueDetected_der_First_0 = 0f;
            minResponse_DO_PeakIdentification = -1f;
            maxResponse_DO_PeakIdentification = -1f;
        }

        /// <summary>
        /// Walks forward from index_DetectorPoint_PI using the slope between each point and the
        /// next. A peak starts when the slope exceeds pRCS.BeginSlope. It ends once the slope has
        /// gone negative and then either rises above BeginSlope again or climbs from its lowest
        /// value to above EndSlope. Returns the begin index of the first peak released in this
        /// call, or -1 if none.
        /// </summary>
        public int DO_PeakIdentification()
        {
            int firstChangedIndex = -1;
            // lastIndex always ends up as Count - 3. With 10 points the scan stops at index 7 and
            // reads index 8 as point1, so index 9, the newest point, is never read.
            int lastIndex = detectorPointList.Count - 1;
            if (detectorPointList.Count - 2 - 1 < lastIndex)
            {
                lastIndex = detectorPointList.Count - 2 - 1;
            }

            while (index_DetectorPoint_PI <= lastIndex)
            {
                DetectorPoint point0 = detectorPointList[index_DetectorPoint_PI];
                DetectorPoint point1 = detectorPointList[index_DetectorPoint_PI + 1];
                // The time step is multiplied by 60 before dividing. Example: responses 4.0 then
                // 4.6 over a time step of 0.01 give 0.6 / 0.6 = 1.0.
                float slope = (point1.Response - point0.Response) / ((point1.Time - point0.Time) * 60f);

                // A finished peak stays pending while a new peak is open, or until the scan has
                // moved past its end by more than a tenth of its width; for a width of 0.5 that is
                // 0.05 in time. A peak that ends sooner can still share a baseline with it.
                if (pendingPeak_PI != null && curPeak_PI == null)
                {
                    float pendingWidth = detectorPointList[pendingPeak_PI.indexInMatrix_End].Time - detectorPointList[pendingPeak_PI.indexInMatrix_Begin].Time;
                    float distanceAfterPending = point0.Time - detectorPointList[pendingPeak_PI.indexInMatrix_End].Time;
                    if (distanceAfterPending / pendingWidth > 0.1f)
                    {
                        pendingPeak_PI.parent = peakList;
                        // A peak is stored only while fewer than 2000 exist and only when its
                        // begin and end differ. firstChangedIndex is still taken from a peak that
                        // was dropped.
                        if (peakList.Count < 2000 && pendingPeak_PI.indexInMatrix_End != pendingPeak_PI.indexInMatrix_Begin)
                        {
                            peakList.Add(pendingPeak_PI);
                            pendingPeak_PI.CalcBasicPeakData(detectorPointList, true, PRCS.enum_BaseLineType.Baseline);
                        }
                        if (firstChangedIndex == -1)
                        {
                            firstChangedIndex = pendingPeak_PI.indexInMatrix_Begin;
                        }
                        pendingPeak_PI = null;
                    }
                }

                // The begin, max and min indexes all start at the current point, and
                // baseLineBeginResponse records that point's response.
                if (curPeak_PI == null && slope > pRCS.BeginSlope)
                {
                    curPeak_PI = new Peak(null);
                    curPeak_PI.indexInMatrix_Begin = index_DetectorPoint_PI;
                    curPeak_PI.indexInMatrix_Max = index_DetectorPoint_PI;
                    curPeak_PI.indexInMatrix_Min = index_DetectorPoint_PI;
                    curPeak_PI.baseLineBeginResponse = detectorPointList[curPeak_PI.indexInMatrix_Begin].Response;
                }
                else if (curPeak_PI != null)
                {
                    // The first falling slope arms the end test and seeds the running minimum.
                    if (!negativeValueDetected_der_First_0 && slope < 0f)
                    {
                        negativeValueDetected_der_First_0 = true;
                        minimumValue_Afetr_negativeValueDetected_der_First_0 = slope;
                    }
                    bool peakEnded = false;
                    // Example with BeginSlope 0.5 and EndSlope -0.1: the slopes 2, 1, -0.3, -0.8,
                    // -0.4, -0.05 end the peak at the last slope. -0.4 is above the minimum -0.8
                    // but not above -0.1, while -0.05 is above -0.1.
                    if (negativeValueDetected_der_First_0 && slope > pRCS.BeginSlope)
                    {
                        peakEnded = true;
                    }
                    else if (negativeValueDetected_der_First_0)
                    {
                        if (slope <= minimumValue_Afetr_negativeValueDetected_der_First_0)
                        {
                            minimumValue_Afetr_negativeValueDetected_der_First_0 = slope;
                        }
                        else if (slope > pRCS.EndSlope)
                        {
                            peakEnded = true;
                        }
                    }

                    if (peakEnded)
                    {
                        negativeValueDetected_der_First_0 = false;
                        // The peak ends at the current point. If nothing is pending it becomes the
                        // pending peak; otherwise the shared-baseline test below runs first.
                        curPeak_PI.indexInMatrix_End = index_DetectorPoint_PI;
                        curPeak_PI.baseLineEndResponse = detectorPointList[curPeak_PI.indexInMatrix_End].Response;
                        if (pendingPeak_PI == null)
                        {
                            pendingPeak_PI = curPeak_PI;
                            pendingPeak_PI.baseLineBeginResponse = detectorPointList[pendingPeak_PI.indexInMatrix_Begin].Response;
                        }
                        else
                        {
                            // pendingSlope runs from the pending baseline start to the pending end
                            // point; currentSlope runs across the new peak's own end points;
                            // commonSlope runs from the pending baseline start to the new peak's
                            // end. If commonSlope lies strictly between the other two, both peaks
                            // share one straight baseline through the new end point.
                            float pendingSlope = (detectorPointList[pendingPeak_PI.indexInMatrix_End].Response - pendingPeak_PI.baseLineBeginResponse) / (detectorPointList[pendingPeak_PI.indexInMatrix_End].Time - detectorPointList[pendingPeak_PI.indexInMatrix_Begin].Time);
                            float currentSlope = (detectorPointList[curPeak_PI.indexInMatrix_End].Response - detectorPointList[curPeak_PI.indexInMatrix_Begin].Response) / (detectorPointList[curPeak_PI.indexInMatrix_End].Time - detectorPointList[curPeak_PI.indexInMatrix_Begin].Time);
                            float commonSlope = (detectorPointList[curPeak_PI.indexInMatrix_End].Response - pendingPeak_PI.baseLineBeginResponse) / (detectorPointList[curPeak_PI.indexInMatrix_End].Time - detectorPointList[pendingPeak_PI.indexInMatrix_Begin].Time);
                            if (commonSlope < pendingSlope && commonSlope > currentSlope)
                            {
                                // Example: pending (1, 4) to (2, 6) and current (2.5, 5) to (3.5,
                                // 5.5) give slopes 2, 0.5 and 0.6. The intercept is 5.5 - 0.6 *
                                // 3.5 = 3.4, so the pending baseline ends at 4.6. The current peak
                                // then begins at the pending end with that response.
                                float intercept = detectorPointList[curPeak_PI.indexInMatrix_End].Response - commonSlope * detectorPointList[curPeak_PI.indexInMatrix_End].Time;
                                pendingPeak_PI.baseLineEndResponse = commonSlope * detectorPointList[pendingPeak_PI.indexInMatrix_End].Time + intercept;
                                curPeak_PI.indexInMatrix_Begin = pendingPeak_PI.indexInMatrix_End;
                                curPeak_PI.baseLineBeginResponse = pendingPeak_PI.baseLineEndResponse;
                            }
                            // The older peak is released under the same 2000 and non-empty rules,
                            // and the new peak takes its place as pending.
                            pendingPeak_PI.parent = peakList;
                            if (peakList.Count < 2000 && pendingPeak_PI.indexInMatrix_End != pendingPeak_PI.indexInMatrix_Begin)
                            {
                                peakList.Add(pendingPeak_PI);
                                pendingPeak_PI.CalcBasicPeakData(detectorPointList, true, PRCS.enum_BaseLineType.Baseline);
                            }
                            if (firstChangedIndex == -1)
                            {
                                firstChangedIndex = pendingPeak_PI.indexInMatrix_Begin;
                            }
                            pendingPeak_PI = curPeak_PI;
                        }
                        // Clearing curPeak_PI lets the next slope above BeginSlope open a new
                        // peak.
                        curPeak_PI = null;
                    }
                }
                index_DetectorPoint_PI++;
            }
            return firstChangedIndex;
        }

        /// <summary>
        /// Closes the scan. The pending peak is released first; then any open peak is cut off at
        /// lastIndex (Count - 3) and released too, with no shared-baseline test between them. The
        /// scan state then returns to point 0, while peakList and the min and max response fields
        /// are kept.
        /// </summary>
        public int Finallize_DO_PeakIdentification()
        {
            int firstChangedIndex = -1;
            int lastIndex = detectorPointList.Count - 1;
            if (detectorPointList.Count - 2 - 1 < lastIndex)
            {
                lastIndex = detectorPointList.Count - 2 - 1;
            }
            index_DetectorPoint_PI = lastIndex;

            if (pendingPeak_PI != null)
            {
                pendingPeak_PI.parent = peakList;
                if (peakList.Count < 2000 && pendingPeak_PI.indexInMatrix_End != pendingPeak_PI.indexInMatrix_Begin)
                {
                    peakList.Add(pendingPeak_PI);
                    pendingPeak_PI.CalcBasicPeakData(detectorPointList, true, PRCS.enum_BaseLineType.Baseline);
                }
                if (firstChangedIndex == -1)
                {
                    firstChangedIndex = pendingPeak_PI.indexInMatrix_Begin;
                }
                pendingPeak_PI = null;
            }
            if (curPeak_PI != null)
            {
                curPeak_PI.indexInMatrix_End = index_DetectorPoint_PI;
                curPeak_PI.baseLineEndResponse = detectorPointList[curPeak_PI.indexInMatrix_End].Response;
                curPeak_PI.parent = peakList;
                if (peakList.Count < 2000 && curPeak_PI.indexInMatrix_End != curPeak_PI.indexInMatrix_Begin)
                {
                    peakList.Add(curPeak_PI);
                    curPeak_PI.CalcBasicPeakData(detectorPointList, true, PRCS.enum_BaseLineType.Baseline);
                }
                if (firstChangedIndex == -1)
                {
                    firstChangedIndex = curPeak_PI.indexInMatrix_Begin;
                }
                pendingPeak_PI = null;
            }
            index_DetectorPoint_PI = 0;
            curPeak_PI = null;
            previousAcceptdPeak_PI = null;
            pendingPeak_PI = null;
            negativeValueDetected_der_First_0 = false;
            minimumValue_Afetr_negativeValueDetected_der_First_0 = 0f;
            return firstChangedIndex;
        }

        /// <summary>
        /// Runs one complete scan with the peak mutex and then the list mutex held, and computes
        /// percent area and percent height of the filtered peaks. Both locks are released before
        /// the run form's controls are refreshed. Needs SampleRun and DetectorDataList ancestors.
        /// </summary>
        public void UpdatePeakIdentification()
        {
            DetectorDataList dataList = (DetectorDataList)Get_ParentObject("DetectorDataList");
            SampleRun sampleRun = (SampleRun)Get_ParentObject("SampleRun");
            toUse_DO_PeakIdentificationProcess.WaitOne();
            dataList.tobeExclusivelyUsed.WaitOne();
            Initial_DO_PeakIdentification();
            DO_PeakIdentification();
            Finallize_DO_PeakIdentification();
            peakList.CalcPercentAreaAndPercentHeightOfFilteredPeaks();
            dataList.tobeExclusivelyUsed.ReleaseMutex();
            toUse_DO_PeakIdentificationProcess.ReleaseMutex();
            if (sampleRun.sampleRunForm != null)
            {
                sampleRun.sampleRunForm.detectorCurve_UC.detectorCurve_DPB.detectorData.displayedCurveList.SetAll_haveToFillGraphPathOfPeaks();
                sampleRun.sampleRunForm.detectorCurve_UC.detectorCurve_DPB.Refresh();
                sampleRun.sampleRunForm.titrationData_UC.gridControl_TitrationData.RefreshDataSource();
            }
            // Both modified flags are set after every scan, whether or not any peak changed.
            sampleRun.MemberModified = true;
            sampleRun.MemberModified_InIndependentFiles = true;
        }
        #endregion

        #region End Point Determination
        /// <summary>
        /// Assay = titratorConc * titratorFactor * endPointTitrationVolume / sampleAmount * 100 *
        /// calculationFactor * conversionFactor. Example: 0.1 * 1 * 5 / 0.5 * 100 gives 100 before
        /// the last two factors. A sampleAmount of 0 gives infinity or NaN under float rules, not
        /// an exception.
        /// </summary>
        public void RecalculateAssay()
        {
            SampleRun sampleRun = (SampleRun)Get_ParentObject("SampleRun");
            Assay = sampleRun.quantitationSettings.titratorConc * sampleRun.quantitationSettings.titratorFactor * endPointTitrationVolume / sampleRun.quantitationSettings.sampleAmount * 100f * sampleRun.quantitationSettings.calculationFactor * sampleRun.quantitationSettings.conversionFactor;
            if (sampleRun.sampleRunForm != null)
            {
                TitrationData_UserControl titrationData_UC = sampleRun.sampleRunForm.titrationData_UC;
                TitrationData_UserControl.Update_titrationData_Delegate update_Delegate = sampleRun.sampleRunForm.titrationData_UC.update_titrationData_Delegate;
                // BeginInvoke queues the grid update onto the control's own thread and returns at
                // once, without waiting for the redraw.
                titrationData_UC.BeginInvoke(update_Delegate, new object[0]);
            }
        }

        /// <summary>
        /// Moves buffered points one at a time from detectorPointList_AIBf1 into detectorPointList
        /// and checks for the end point after each one. Once endPointDetected is set, no more
        /// points are moved and the rest stay in the buffer. Thresholds come from the
        /// CalibrationData at pCInterfacePos and deviceChannel.
        /// </summary>
        public void TransferFromADBufferAndCheckForEndPointDetermination(MainForm mainForm, SampleRun sampleRun, Sequence sequence)
        {
            DetectorDataList dataList = (DetectorDataList)Get_ParentObject("DetectorDataList");
            CalibrationData calibrationData = mainForm.used_DeviceList[pCInterfacePos].calibrationDataList[deviceChannel];
            float sensitivityAmplitude = calibrationData.sensitivity_Amplitude_Der2;
            float sensitivityVolume = calibrationData.sensitivity_TitrationVolume;

            while (detectorPointList_AIBf1.Count > 0)
            {
                if (endPointDetected)
                {
                    break;
                }
                // The point is copied into a new DetectorPoint owned by detectorPointList before
                // its buffer entry is removed.
                detectorPointList.Add(new DetectorPoint(detectorPointList, detectorPointList_AIBf1[0].time, detectorPointList_AIBf1[0].response));
                detectorPointList_AIBf1.RemoveAt(0);

                // Four points are needed for the three slopes below, and the manual mode waits for
                // them as well.
                if (detectorPointList.Count < 4)
                {
                    continue;
                }

                // The manual mode works in two stages by pH, with the direction set by pH_toStop
                // relative to pH_EndPoint. With pH_EndPoint 8.2 and pH_toStop 9, the first
                // response above 8.2 records its time as the end point volume and recomputes the
                // assay; a later response above 9 sets endPointDetected. If the two thresholds are
                // equal, neither stage fires.
                if (!calibrationData.autoEndPointDetermination)
                {
                    float lastResponse = detectorPointList[detectorPointList.Count - 1].response;
                    if (!endPointDetected_WaittingToStop)
                    {
                        bool endPointPassed = (calibrationData.pH_toStop > calibrationData.pH_EndPoint && lastResponse > calibrationData.pH_EndPoint)
                            || (calibrationData.pH_toStop < calibrationData.pH_EndPoint && lastResponse < calibrationData.pH_EndPoint);
                        if (endPointPassed)
                        {
                            EndPointTitrationVolume = detectorPointList[detectorPointList.Count - 1].time;
                            endPointDetected_WaittingToStop = true;
                            RecalculateAssay();
                        }
                        continue;
                    }
                    bool stopPassed = (calibrationData.pH_toStop > calibrationData.pH_EndPoint && lastResponse > calibrationData.pH_toStop)
                        || (calibrationData.pH_toStop < calibrationData.pH_EndPoint && lastResponse < calibrationData.pH_toStop);
                    if (stopPassed)
                    {
                        endPointDetected = true;
                        break;
                    }
                    continue;
                }

                // Three slopes over the last four points give two second derivatives. Their
                // absolute difference is stored as amplitude_Der2 of the point at count - 3.
                int count = detectorPointList.Count;
                der1_PtPrev1 = (detectorPointList[count - 1].response - detectorPointList[count - 2].response) / (detectorPointList[count - 1].time - detectorPointList[count - 2].time);
                der1_PtPrev2 = (detectorPointList[count - 2].response - detectorPointList[count - 3].response) / (detectorPointList[count - 2].time - detectorPointList[count - 3].time);
                der1_PtPrev3 = (detectorPointList[count - 3].response - detectorPointList[count - 4].response) / (detectorPointList[count - 3].time - detectorPointList[count - 4].time);
                der2_PtPrev2 = (der1_PtPrev1 - der1_PtPrev2) / (detectorPointList[count - 2].time - detectorPointList[count - 3].time);
                der2_PtPrev3 = (der1_PtPrev2 - der1_PtPrev3) / (detectorPointList[count - 3].time - detectorPointList[count - 4].time);
                detectorPointList[count - 3].amplitude_Der2 = System.Math.Abs(der2_PtPrev2 - der2_PtPrev3);

                // The first point above sensitivityAmplitude opens the window, and each later
                // point above it moves the window's end. When a point below it lies more than
                // sensitivityVolume in time past the end, the end point is the window's midpoint.
                // A window that has only a start never yields an end point.
                if (start_sensitivity_Amplitude_Der2_IndexInList == -1)
                {
                    if (detectorPointList[count - 3].amplitude_Der2 > sensitivityAmplitude)
                    {
                        start_sensitivity_Amplitude_Der2_IndexInList = count - 3;
                    }
                }
                else if (detectorPointList[count - 3].amplitude_Der2 > sensitivityAmplitude)
                {
                    end_sensitivity_Amplitude_Der2_IndexInList = count - 3;
                }
                else if (end_sensitivity_Amplitude_Der2_IndexInList != -1 && detectorPointList[count - 3].time - detectorPointList[end_sensitivity_Amplitude_Der2_IndexInList].time > sensitivityVolume)
                {
                    // Example: a start at 4.0 and an end at 4.6 give (4.6 - 4.0) / 2 + 4.0 = 4.3.
                    EndPointTitrationVolume = (detectorPointList[end_sensitivity_Amplitude_Der2_IndexInList].time - detectorPointList[start_sensitivity_Amplitude_Der2_IndexInList].time) / 2f + detectorPointList[start_sensitivity_Amplitude_Der2_IndexInList].time;
                    endPointDetected = true;
                    RecalculateAssay();
                    break;
                }
            }

            // This check runs after the loop in either mode. With at least four points and the
            // newest time past sampleRun.RunTime, StopToRun is called on the whole list.
            if (detectorPointList.Count >= 4 && detectorPointList[detectorPointList.Count - 1].Time > sampleRun.RunTime)
            {
                dataList.StopToRun();
            }
        }
        #endregion

        #region Drawing, Queries
        /// <summary>
        /// Draws a one-pixel black frame, then lets GraphicRelateds re-arrange the layout (only
        /// when haveToReArrangeLayOut is set) and paint the curves. The clip is swapped for a copy
        /// built from its region data, and both clip and transform are restored at the end, so
        /// changes made while painting do not reach the caller's Graphics.
        /// </summary>
        public void Draw_DisplayedCurveList(DisplayedCurveList displayedCurveList, System.Windows.Forms.PictureBox pictureBox_ToDisplay, System.Drawing.Rectangle providedRectangle, System.Drawing.Graphics gf, System.Drawing.Rectangle clippedRectangle, bool haveToReArrangeLayOut, System.Drawing.Rectangle primaryScreen_Bounds)
        {
            System.Drawing.Pen pen = new System.Drawing.Pen(new System.Drawing.SolidBrush(System.Drawing.Color.Black), 1f);
            gf.DrawRectangle(pen, providedRectangle.Left, providedRectangle.Top, providedRectangle.Width, providedRectangle.Height);
            System.Drawing.Region savedClip = gf.Clip;
            gf.Clip = new System.Drawing.Region(savedClip.GetRegionData());
            System.Drawing.Drawing2D.Matrix savedTransform = gf.Transform;
            if (haveToReArrangeLayOut)
            {
                GraphicRelateds.ReArrangeLayOut_DisplayedCurveList(displayedCurveList, null, pictureBox_ToDisplay, providedRectangle, this);
            }
            GraphicRelateds.PaintObjects_DisplayedCurveList(displayedCurveList, null, gf, clippedRectangle, this, primaryScreen_Bounds, false);
            gf.Clip = savedClip;
            gf.Transform = savedTransform;
        }

        /// <summary>
        /// An index outside 0 to Count - 1 returns 0, which looks the same as a real response of 0.
        /// </summary>
        public float GetPointedDetectorPointResponse(int index)
        {
            if (index >= 0 && index < detectorPointList.Count)
            {
                return detectorPointList[index].response;
            }
            return 0f;
        }

        /// <summary>
        /// Returns the largest point time over the displayed curves, looking up each curve's
        /// channel by curve.IndexInList and skipping null entries. With limitedBy_sampleRun_RunTime
        /// false the raw value is returned, which is 0 when nothing is displayed. With it true, a
        /// result of 0 is replaced by sampleRun.runTime.
        /// </summary>
        public float GetMaximumTime_In_displayedCurveList_detectorPointList(DisplayedCurveList displayedCurveList, bool limitedBy_sampleRun_RunTime)
        {
            DetectorDataList dataList = (DetectorDataList)Get_ParentObject("DetectorDataList");
            DisplayedCurveList curves = null;
            if (displayedCurveList != null)
            {
                curves = displayedCurveList;
            }
            else
            {
                curves = this.displayedCurveList;
            }

            float maximumTime = 0f;
            for (int i = 0; i < curves.Count; i++)
            {
                DisplayedCurve curve = curves[i];
                if (curve.CurveDisplayed)
                {
                    DetectorData detectorData = dataList[curve.IndexInList];
                    if (detectorData != null && detectorData.detectorPointList.GetMaximumTime() > maximumTime)
                    {
                        maximumTime = detectorData.detectorPointList.GetMaximumTime();
                    }
                }
            }
            if (!limitedBy_sampleRun_RunTime)
            {
                return maximumTime;
            }
            SampleRun sampleRun = (SampleRun)Get_ParentObject("SampleRun");
            if (maximumTime > 0f)
            {
                return maximumTime;
            }
            return sampleRun.runTime;
        }

        /// <summary>
        /// Returns 99999 for an empty list, and also when every response is at least 99999.
        /// InitialDisplayedRanges calls it only for channels that have points.
        /// </summary>
        public float GetMinimumResponse()
        {
            float minimum = 99999f;
            for (int i = 0; i < detectorPointList.Count; i++)
            {
                if (detectorPointList[i].Response < minimum)
                {
                    minimum = detectorPointList[i].Response;
                }
            }
            return minimum;
        }

        /// <summary>
        /// Mirrors GetMinimumResponse, with -99999 as the result for an empty list.
        /// </summary>
        public float GetMaximumResponse()
        {
            float maximum = -99999f;
            for (int i = 0; i < detectorPointList.Count; i++)
            {
                if (detectorPointList[i].Response > maximum)
                {
                    maximum = detectorPointList[i].Response;
                }
            }
            return maximum;
        }
        #endregion

        /// <summary>
        /// States of the raw-text number parser shared by both import methods.
        /// </summary>
        public enum enum_RawDataTextParsingStatus : int
        {
            None = 0,
            MainPart = 1,
            ExpPart = 2,
        }
    }
}
