/*
 * Describes one configured device: the expected model and subtype, how a channel is used, the PC
 * port and interface slot, per-channel sampling rates and gains, voltage and current limits, and
 * an optional calibration list. SetSubTypeData derives channel counts and limits from the model
 * and subtype, then resizes the rate and gain lists. The string properties are meant for editing:
 * their setters parse the text, raise ItemChanged through the owning list and set MemberModified.
 * Serialize and DeSerialize handle the fields in one fixed order. The combo-box builders offer
 * only the subtypes, usages and channel numbers that fit the current model.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.Drawing;
using System.Windows.Forms;
using System.Runtime.Serialization.Formatters;

using DevExpress.XtraBars;
using DevExpress.XtraEditors;


namespace ProTitration
{
    [Serializable]
    public class Used_Device : MBRObj
    {
        /// <summary>
        /// Tells the owning list that this record changed, passing its current index with
        /// ItemChanged. Does nothing while the device has no owner list.
        /// </summary>
        public virtual void OnRecordChanged()
        {
            if ( this.OwnerList != null )
            {
                this.OwnerList.OnRecordChanged( new System.ComponentModel.ListChangedEventArgs( System.ComponentModel.ListChangedType.ItemChanged, OwnerList.IndexOf( this ) ) );

            }
        }

        #region Serializable Member
        /// <summary>
        /// By default the device is an MP9401 with subtype ch2_24bit. The channel counts
        /// initialized below to 16 change only when SetSubTypeData runs, which the one-argument
        /// constructor does not call.
        /// </summary>
        public Device.enum_DeviceType expectedDeviceType = Device.enum_DeviceType.MP9401;
        /// <summary>
        /// Stored as object because it holds a value of whichever subtype enum matches
        /// expectedDeviceType (MP9401, MP401 or MP411). Every reader casts it according to the
        /// current expectedDeviceType, so the two fields must stay consistent.
        /// </summary>
        public object subType = MP9401.enum_SubType.ch2_24bit;

        /// <summary>
        /// The Usage setter and the usage combo box match these members by their ToString names.
        /// </summary>
        public enum enum_Usage
        {
            AI = 0,
            AO = 1,
            DI = 2,
            DO = 3,

            DetectorData = 10,

            CE_VoltageSetting = 20,
            CE_VoltageReading = 21,
            CE_CurrentReading = 22,
        }

        /// <summary>
        /// Defaults to DetectorData, which is also the usage the SubType setter assigns for MP9401
        /// and MP401.
        /// </summary>
        public Used_Device.enum_Usage usage = Used_Device.enum_Usage.DetectorData;

        /// <summary>
        /// pCInterfacePos is zero-based; PCInterfacePos_1_Based shows it plus one.
        /// </summary>
        public Device.enum_PCPortType pCPortType = Device.enum_PCPortType.USB;
        public int pCInterfacePos = 0;

        /// <summary>
        /// Zero-based channel on the device. The _1_Based property shows it shifted by one, and
        /// changing the subtype or the usage resets it to 0.
        /// </summary>
        public int channelIndexIn_Device = 0;

        /// <summary>
        /// Hold one entry per channel for MP9401 and MP401, sized to availableChannels by
        /// CheckToUpdate_samplingRateList_And_gainList. New entries start at 10 for sampling rate
        /// and at 1 for gain.
        /// </summary>
        public RemotableFloatList samplingRateList = null;
        public RemotableFloatList gainList = null;

        public Color lineColor = Color.Black;

        public bool auto_DoPeakIdentification = true;


        /// <summary>
        /// SetSubTypeData overwrites these limits for MP411 subtypes; the ch8_5V and ch16_10V
        /// subtypes set all of them to 0.
        /// </summary>
        public float minVoltage = 0f;
        public float maxVoltage = 60f;
        public float minCurrent = 0f;
        public float maxCurrent = 1.2f;
        public float maxControlVoltage = 10f;

        /// <summary>
        /// Analog, digital-input and digital-output channel counts. availableChannels also sets how
        /// many calibration entries the full constructor creates and how long the rate and gain
        /// lists become.
        /// </summary>
        public int availableChannels = 16;
        public int availableChannels_DI = 16;
        public int availableChannels_DO = 16;
        public int gain = 1;



        /// <summary>
        /// When true, calibrationDataList is written and read by the serializer; when false it is
        /// skipped entirely.
        /// </summary>
        public bool haveCalibrationDataList = false;
        public CalibrationDataList calibrationDataList = null;

        /// <summary>
        /// Generic is the only mode, so DisplayMode always resolves to it.
        /// </summary>
        public enum enum_DisplayMode
        {
            Generic = 0,
        }
        public Used_Device.enum_DisplayMode displayMode = Used_Device.enum_DisplayMode.Generic;
        #endregion


        #region Constructor
        /// <summary>
        /// Creates empty sampling-rate and gain lists but does not apply subtype data, so channel
        /// counts and limits keep their field defaults.
        /// </summary>
        public Used_Device( object parent )
            : base( parent )
        {
            this.samplingRateList = new RemotableFloatList( this );
            this.gainList = new RemotableFloatList( this );

        }

        /// <summary>
        /// Sets the model and subtype before SetSubTypeData, which reads both to derive channel
        /// counts and resize the lists. The calibration list is built afterwards so its length
        /// follows the derived count, for example 6 entries for MP401 ch6_24bit.
        /// </summary>
        public Used_Device( object parent, Device.enum_DeviceType expectedDeviceType, object subType, bool haveCalibrationDataList )
            : base( parent )
        {
            this.expectedDeviceType = expectedDeviceType;
            this.subType = subType;
            this.haveCalibrationDataList = haveCalibrationDataList;

            this.samplingRateList = new RemotableFloatList( this );
            this.gainList = new RemotableFloatList( this );

            this.SetSubTypeData();

            if ( haveCalibrationDataList )
            {
                this.calibrationDataList = new CalibrationDataList( this );
                // For MP411 the count comes from its subtype branch, for example 16 for ch16_10V.
                // An unmatched subtype keeps the default of 16.
                for ( int i = 0; i < this.availableChannels; i++ )
                {
                    this.calibrationDataList.Add( new CalibrationData( this.calibrationDataList ) );
                }
            }
        }
        #endregion

        /// <summary>
        /// Copies the device settings field by field. Name, Descriptions and Selected are not
        /// copied, and this method does not set MemberModified itself.
        /// </summary>
        public void CopyFrom( Used_Device used_Device )
        {
            this.channelIndexIn_Device = used_Device.channelIndexIn_Device;
            this.expectedDeviceType = used_Device.expectedDeviceType;
            this.subType = used_Device.subType;
            this.usage = used_Device.usage;
            this.pCPortType = used_Device.pCPortType;
            this.pCInterfacePos = used_Device.pCInterfacePos;

            // Copies into this object's existing list instances rather than replacing them.
            this.samplingRateList.CopyFrom( used_Device.samplingRateList );
            this.gainList.CopyFrom( used_Device.gainList );
            this.lineColor = used_Device.lineColor;

            this.auto_DoPeakIdentification = used_Device.auto_DoPeakIdentification;

            this.availableChannels = used_Device.availableChannels;
            this.availableChannels_DI = used_Device.availableChannels_DI;
            this.availableChannels_DO = used_Device.availableChannels_DO;
            this.minVoltage = used_Device.minVoltage;
            this.maxVoltage = used_Device.maxVoltage;
            this.minCurrent = used_Device.minCurrent;
            this.maxCurrent = used_Device.maxCurrent;
            this.maxControlVoltage = used_Device.maxControlVoltage;
            this.gain = used_Device.gain;

            this.haveCalibrationDataList = used_Device.haveCalibrationDataList;
            // When the source has no calibration list, this object's current list, if any, is left
            // in place.
            if ( this.haveCalibrationDataList )
            {
                this.calibrationDataList = new CalibrationDataList( this );
                this.calibrationDataList.CopyFrom( used_Device.calibrationDataList );
            }

            this.displayMode = used_Device.displayMode;


        }

        /// <summary>
        /// Derives channel counts from expectedDeviceType and subType, and for MP411 also the
        /// voltage and current limits and the gain, then resizes the per-channel lists. Fields the
        /// matching branch does not assign keep their previous values, so an unmatched type or
        /// subtype changes nothing before the resize.
        /// </summary>
        public void SetSubTypeData()
        {

            if ( this.expectedDeviceType == Device.enum_DeviceType.MP9401 )
            {
                // MP9401 ch2_24bit has 2 analog, 2 digital-in and 3 digital-out channels.
                if ( ( MP9401.enum_SubType )this.subType == MP9401.enum_SubType.ch2_24bit )
                {
                    this.availableChannels = 2;
                    this.availableChannels_DI = 2;
                    this.availableChannels_DO = 3;

                }
            }

            else if ( this.expectedDeviceType == Device.enum_DeviceType.MP401 )
            {
                if ( ( MP401.enum_SubType )this.subType == MP401.enum_SubType.ch6_24bit )
                {
                    this.availableChannels = 6;
                    this.availableChannels_DI = 8;
                    this.availableChannels_DO = 8;
                    
                }
            }

            else if ( this.expectedDeviceType == Device.enum_DeviceType.MP411 )
            {
                // The two CE_Control subtypes set the voltage range to 0..60 or 0..30, the current
                // limit to 1.2 or 0.5, and the control voltage to 10 or 5. Both use 2 channels of
                // each kind.
                if ( ( MP411.enum_SubType )this.subType == MP411.enum_SubType.CE_Control_60KV )
                {
                    this.minVoltage = 0;
                    this.maxVoltage = 60;
                    this.minCurrent = 0;
                    this.maxCurrent = 1.2f;
                    this.maxControlVoltage = 10;
                    this.availableChannels = 2;
                    this.availableChannels_DI = 2;
                    this.availableChannels_DO = 2;
                    this.gain = 1;
                }

                else if ( ( MP411.enum_SubType )this.subType == MP411.enum_SubType.CE_Control_30KV )
                {
                    this.minVoltage = 0;
                    this.maxVoltage = 30;
                    this.minCurrent = 0;
                    this.maxCurrent = 0.5f;
                    this.maxControlVoltage = 5;
                    this.availableChannels = 2;
                    this.availableChannels_DI = 2;
                    this.availableChannels_DO = 2;
                    this.gain = 1;
                }

                else if ( ( MP411.enum_SubType )this.subType == MP411.enum_SubType.ch8_5V )
                {
                    // The plain channel subtypes zero every voltage, current and control limit;
                    // ch8_5V also sets gain to 2.
                    this.maxVoltage = 0;
                    this.minVoltage = 0;
                    this.maxCurrent = 0;
                    this.minCurrent = 0;
                    this.maxControlVoltage = 0;
                    this.availableChannels = 8;
                    this.availableChannels_DI = 16;
                    this.availableChannels_DO = 16;
                    this.gain = 2;
                }

                else if ( ( MP411.enum_SubType )this.subType == MP411.enum_SubType.ch16_10V )
                {
                    this.maxVoltage = 0;
                    this.minVoltage = 0;
                    this.maxCurrent = 0;
                    this.minCurrent = 0;
                    this.maxControlVoltage = 0;
                    this.availableChannels = 16;
                    this.availableChannels_DI = 16;
                    this.availableChannels_DO = 16;
                    this.gain = 1;
                }


            }

            // Runs for every model, but only MP9401 and MP401 lists are actually resized.
            this.CheckToUpdate_samplingRateList_And_gainList();
        }

        /// <summary>
        /// Trims from the end or appends until both lists hold exactly availableChannels entries.
        /// For example, with 2 rates present and availableChannels 6, four entries with value 10
        /// are appended; with 16 present and a target of 2, the last 14 are removed. For MP411 and
        /// any other type the lists are left unchanged.
        /// </summary>
        public void CheckToUpdate_samplingRateList_And_gainList()
        {
            if ( this.expectedDeviceType == Device.enum_DeviceType.MP9401 )
            {
                while ( this.samplingRateList.Count > this.availableChannels )
                {
                    // Always removes the last element, so earlier channels keep their values.
                    this.samplingRateList.Remove( this.samplingRateList[this.samplingRateList.Count - 1] );
                }
                while ( this.samplingRateList.Count < this.availableChannels )
                {
                    // Each new entry is created with the list it joins as its parent.
                    RemotableFloat remotableFloat = new RemotableFloat( this.samplingRateList );
                    remotableFloat.floatValue = 10;
                    this.samplingRateList.Add( remotableFloat );
                }

                while ( this.gainList.Count > this.availableChannels )
                {
                    this.gainList.Remove( this.gainList[this.gainList.Count - 1] );
                }
                while ( this.gainList.Count < this.availableChannels )
                {
                    RemotableFloat remotableFloat = new RemotableFloat( this.gainList );
                    remotableFloat.floatValue = 1;
                    this.gainList.Add( remotableFloat );
                }
            }
            else if ( this.expectedDeviceType == Device.enum_DeviceType.MP401 )
            {
                while ( this.samplingRateList.Count > this.availableChannels )
                {
                    this.samplingRateList.Remove( this.samplingRateList[this.samplingRateList.Count - 1] );
                }
                while ( this.samplingRateList.Count < this.availableChannels )
                {
                    RemotableFloat remotableFloat = new RemotableFloat( this.samplingRateList );
                    remotableFloat.floatValue = 10;
                    this.samplingRateList.Add( remotableFloat );
                }

                while ( this.gainList.Count > this.availableChannels )
                {
                    this.gainList.Remove( this.gainList[this.gainList.Count - 1] );
                }
                while ( this.gainList.Count < this.availableChannels )
                {
                    RemotableFloat remotableFloat = new RemotableFloat( this.gainList );
                    remotableFloat.floatValue = 1;
                    this.gainList.Add( remotableFloat );
                }
            }
        }

        #region Member save and load
        /// <summary>
        /// The field order here defines the stream layout. DeSerialize reads the same values in the
        /// same order, so any new field must be added to both methods at the same position.
        /// </summary>
        public override void Serialize( Stream stream, IFormatter formatter )
        {
            base.Serialize( stream, formatter );

            formatter.Serialize( stream, this.channelIndexIn_Device );
            formatter.Serialize( stream, this.expectedDeviceType );
            // Written as the boxed value of whichever subtype enum it currently holds.
            formatter.Serialize( stream, this.subType );
            formatter.Serialize( stream, this.usage );
            formatter.Serialize( stream, this.pCPortType );
            formatter.Serialize( stream, this.pCInterfacePos );

            this.samplingRateList.Serialize( stream, formatter );
            this.gainList.Serialize( stream, formatter );
            formatter.Serialize( stream, this.lineColor );

            formatter.Serialize( stream, this.auto_DoPeakIdentification );

            formatter.Serialize( stream, this.availableChannels );
            formatter.Serialize( stream, this.availableChannels_DI );
            formatter.Serialize( stream, this.availableChannels_DO );
            formatter.Serialize( stream, this.minVoltage );
            formatter.Serialize( stream, this.maxVoltage );
            formatter.Serialize( stream, this.minCurrent );
            formatter.Serialize( stream, this.maxCurrent );
            formatter.Serialize( stream, this.maxControlVoltage );
            formatter.Serialize( stream, this.gain );

            // The flag is written before the calibration data so the reader knows whether to
            // expect that data.
            formatter.Serialize( stream, this.haveCalibrationDataList );
            if ( this.haveCalibrationDataList )
            {
                this.calibrationDataList.Serialize( stream, formatter );
            }
            formatter.Serialize( stream, this.displayMode );
        }
        /// <summary>
        /// Reads back the layout Serialize writes, returns true, and leaves MemberModified false.
        /// </summary>
        public override bool DeSerialize( Stream stream, IFormatter formatter )
        {
            base.DeSerialize( stream, formatter );

            this.channelIndexIn_Device = ( int )formatter.Deserialize( stream );
            this.expectedDeviceType = ( Device.enum_DeviceType )formatter.Deserialize( stream );
            // The device type must be read first because it decides which enum the subtype is cast
            // to.
            if ( this.expectedDeviceType == Device.enum_DeviceType.MP9401 )
            {
                this.subType = ( MP9401.enum_SubType )formatter.Deserialize( stream );
            }
            else if ( this.expectedDeviceType == Device.enum_DeviceType.MP401 )
            {
                this.subType = ( MP401.enum_SubType )formatter.Deserialize( stream );
            }

            else if ( this.expectedDeviceType == Device.enum_DeviceType.MP411 )
            {
                this.subType = ( MP411.enum_SubType )formatter.Deserialize( stream );
            }

            this.usage = ( Used_Device.enum_Usage )formatter.Deserialize( stream );
            this.pCPortType = ( Device.enum_PCPortType )formatter.Deserialize( stream );
            this.pCInterfacePos = ( int )formatter.Deserialize( stream );

            // The existing lists load their contents in place, so the constructor must already
            // have created them.
            this.samplingRateList.DeSerialize( stream, formatter );
            this.gainList.DeSerialize( stream, formatter );

            this.lineColor = ( Color )formatter.Deserialize( stream );

            this.auto_DoPeakIdentification = ( bool )formatter.Deserialize( stream );

            this.availableChannels = ( int )formatter.Deserialize( stream );
            this.availableChannels_DI = ( int )formatter.Deserialize( stream );
            this.availableChannels_DO = ( int )formatter.Deserialize( stream );
            this.minVoltage = ( float )formatter.Deserialize( stream );
            this.maxVoltage = ( float )formatter.Deserialize( stream );
            this.minCurrent = ( float )formatter.Deserialize( stream );
            this.maxCurrent = ( float )formatter.Deserialize( stream );
            this.maxControlVoltage = ( float )formatter.Deserialize( stream );
            this.gain = ( int )formatter.Deserialize( stream );

            this.haveCalibrationDataList = ( bool )formatter.Deserialize( stream );

            if ( this.haveCalibrationDataList )
            {
                // A fresh list is created before loading, replacing any existing one.
                this.calibrationDataList = new CalibrationDataList( this );
                this.calibrationDataList.DeSerialize( stream, formatter );
            }
            this.displayMode = ( Used_Device.enum_DisplayMode )formatter.Deserialize( stream );


            // Marks the freshly loaded device as unchanged.
            this.MemberModified = false;

            return true;

        }
        #endregion


        #region Data process
        /// <summary>
        /// Backed by activated. A change raises ItemChanged but does not set MemberModified.
        /// </summary>
        public bool Selected
        {
            get
            {
                return this.activated;
            }
            set
            {
                if ( this.Selected != value )
                {
                    this.activated = value;

                    this.OnRecordChanged();
                }
            }
        }


        public virtual string Name
        {
            get
            {
                return this.name;
            }
            set
            {
                // Setting an equal string does nothing; otherwise the owning list is notified and
                // the object is marked modified. The other editable properties below follow the
                // same pattern.
                if ( this.Name != value )
                {
                    this.name = value;
                    this.OnRecordChanged();
                    this.MemberModified = true;
                }
            }
        }

        public virtual string Descriptions
        {
            get
            {
                return this.descriptions;
            }
            set
            {
                if ( this.Descriptions != value )
                {
                    this.descriptions = value;
                    this.OnRecordChanged();
                    this.MemberModified = true;
                }
            }
        }

        /// <summary>
        /// Exposes the model by its OEM display name from Device.Get_OEM_DeviceName; the setter
        /// maps a display name back to the model.
        /// </summary>
        public string ExpectedDeviceType
        {
            get
            {
                return Device.Get_OEM_DeviceName( this.expectedDeviceType );
            }
            set
            {
                if ( this.ExpectedDeviceType != value )
                {
                    MainForm mainForm = ( MainForm )this.Get_ParentObject( "MainForm" );

                    // expectedDeviceType is set before SubType so the SubType setter takes the
                    // branch for the new model. That setter then stores the model's default
                    // subtype and resets the usage and the channel index.
                    if ( value == Device.Get_OEM_DeviceName( Device.enum_DeviceType.MP9401 ) )
                    {
                        this.expectedDeviceType = Device.enum_DeviceType.MP9401;
                        this.pCPortType = Device.enum_PCPortType.USB;
                        this.SubType = MP9401.enum_SubType.ch2_24bit.ToString();

                    }
                    else if ( value == Device.Get_OEM_DeviceName( Device.enum_DeviceType.MP401 ) )
                    {
                        this.expectedDeviceType = Device.enum_DeviceType.MP401;
                        this.pCPortType = Device.enum_PCPortType.USB;
                        this.SubType = MP401.enum_SubType.ch6_24bit.ToString();

                    }
                    else if ( value == Device.Get_OEM_DeviceName( Device.enum_DeviceType.MP411 ) )
                    {
                        this.expectedDeviceType = Device.enum_DeviceType.MP411;
                        this.pCPortType = Device.enum_PCPortType.USB;
                        this.SubType = MP411.enum_SubType.CE_Control_60KV.ToString();

                    }

                    // A name that matches no model leaves the fields as they were, yet the setter
                    // still notifies and marks the object modified.
                    this.OnRecordChanged();
                    
                    this.MemberModified = true;
                }
            }
        }

        /// <summary>
        /// Returns the subtype enum's text for the current model, or "Error" when the model is none
        /// of the three.
        /// </summary>
        public string SubType
        {
            get
            {
                MainForm mainForm = ( MainForm )this.Get_ParentObject( "MainForm" );

                if ( this.expectedDeviceType == Device.enum_DeviceType.MP9401 )
                {
                    return ( ( MP9401.enum_SubType )this.subType ).ToString();
                }
                else if ( this.expectedDeviceType == Device.enum_DeviceType.MP401 )
                {
                    return ( ( MP401.enum_SubType )this.subType ).ToString();
                }
                else if ( this.expectedDeviceType == Device.enum_DeviceType.MP411 )
                {
                    return ( ( MP411.enum_SubType )this.subType ).ToString();
                }
                return "Error";
            }
            set
            {
                // The setter compares against the current subtype text and returns early when it
                // is equal, so no notification is raised. Each branch also picks a usage that fits
                // the new subtype: CE_CurrentReading for the CE_Control subtypes, DetectorData
                // otherwise.
                if ( this.expectedDeviceType == Device.enum_DeviceType.MP9401 )
                {
                    if ( value == ( ( MP9401.enum_SubType )this.subType ).ToString() )
                    {
                        return;
                    }
                    this.subType = MP9401.Get_enum_SubType_MP9401( value );

                    this.usage = Used_Device.enum_Usage.DetectorData;
                }

                else if ( this.expectedDeviceType == Device.enum_DeviceType.MP401 )
                {
                    if ( value == ( ( MP401.enum_SubType )this.subType ).ToString() )
                    {
                        return;
                    }
                    this.subType = MP401.Get_enum_SubType_MP401( value );

                    this.usage = Used_Device.enum_Usage.DetectorData;
                }

                else if ( this.expectedDeviceType == Device.enum_DeviceType.MP411 )
                {
                    if ( value == ( ( MP411.enum_SubType )this.subType ).ToString() )
                    {
                        return;
                    }
                    this.subType = MP411.Get_enum_SubType_MP411( value );
                    if ( ( MP411.enum_SubType )this.subType == MP411.enum_SubType.CE_Control_60KV )
                    {
                        this.usage = Used_Device.enum_Usage.CE_CurrentReading;
                    }
                    else if ( ( MP411.enum_SubType )this.subType == MP411.enum_SubType.CE_Control_30KV )
                    {
                        this.usage = Used_Device.enum_Usage.CE_CurrentReading;
                    }
                    else if ( ( MP411.enum_SubType )this.subType == MP411.enum_SubType.ch8_5V )
                    {
                        this.usage = Used_Device.enum_Usage.DetectorData;
                    }
                    else if ( ( MP411.enum_SubType )this.subType == MP411.enum_SubType.ch16_10V )
                    {
                        this.usage = Used_Device.enum_Usage.DetectorData;
                    }
                }

                // The channel choices depend on subtype and usage, so the index is reset to the
                // first channel. SetSubTypeData is not called here, so channel counts and limits
                // stay as they were until it runs.
                this.channelIndexIn_Device = 0;

                this.OnRecordChanged();
                this.MemberModified = true;
            }
        }

        /// <summary>
        /// Gives the same text as SubType for the three known models and "Not Available" for any
        /// other.
        /// </summary>
        public string SubType_Descriptions
        {
            get
            {
                MainForm mainForm = ( MainForm )this.Get_ParentObject( "MainForm" );
                switch ( this.expectedDeviceType )
                {
                    case Device.enum_DeviceType.MP9401:
                        return ( ( MP9401.enum_SubType )this.subType ).ToString();
                    case Device.enum_DeviceType.MP401:
                        return ( ( MP401.enum_SubType )this.subType ).ToString();
                    case Device.enum_DeviceType.MP411:
                        return ( ( MP411.enum_SubType )this.subType ).ToString();
                    default:
                        return "Not Available";
                }
            }
        }

        /// <summary>
        /// The setter maps RS232, USB or PCI text to the enum. Any other text leaves the port
        /// unchanged but still notifies and marks the object modified.
        /// </summary>
        public string PCPortType
        {
            get
            {
                return this.pCPortType.ToString();
            }
            set
            {
                if ( this.PCPortType != value )
                {
                    if ( value == Device.enum_PCPortType.RS232.ToString() )
                    {
                        this.pCPortType = Device.enum_PCPortType.RS232;
                    }
                    else if ( value == Device.enum_PCPortType.USB.ToString() )
                    {
                        this.pCPortType = Device.enum_PCPortType.USB;
                    }
                    else if ( value == Device.enum_PCPortType.PCI.ToString() )
                    {
                        this.pCPortType = Device.enum_PCPortType.PCI;
                    }

                    this.OnRecordChanged();
                    this.MemberModified = true;
                }
            }
        }

        public int PCInterfacePos
        {
            get
            {
                return this.pCInterfacePos;
            }
            set
            {
                if ( this.PCInterfacePos != value )
                {
                    this.pCInterfacePos = value;

                    this.OnRecordChanged();
                    this.MemberModified = true;
                }
            }
        }

        /// <summary>
        /// Display form of pCInterfacePos: setting 3 stores 2, and reading then returns 3.
        /// </summary>
        public int PCInterfacePos_1_Based
        {
            get
            {
                return this.pCInterfacePos + 1;
            }
            set
            {
                if ( this.PCInterfacePos_1_Based != value )
                {
                    this.pCInterfacePos = value - 1;

                    this.OnRecordChanged();
                    this.MemberModified = true;
                }
            }
        }

        /// <summary>
        /// The setter matches the text against each usage name; text that matches none keeps the
        /// current usage. Any differing text resets channelIndexIn_Device to 0, because the
        /// channels offered for CE_Control subtypes depend on the usage.
        /// </summary>
        public string Usage
        {
            get
            {
                return this.usage.ToString();
            }
            set
            {
                if ( value != this.usage.ToString() )
                {
                    if ( value == Used_Device.enum_Usage.AI.ToString() )
                    {
                        this.usage = Used_Device.enum_Usage.AI;
                    }
                    else if ( value == Used_Device.enum_Usage.AO.ToString() )
                    {
                        this.usage = Used_Device.enum_Usage.AO;
                    }

                    else if ( value == Used_Device.enum_Usage.CE_CurrentReading.ToString() )
                    {
                        this.usage = Used_Device.enum_Usage.CE_CurrentReading;
                    }
                    else if ( value == Used_Device.enum_Usage.CE_VoltageReading.ToString() )
                    {
                        this.usage = Used_Device.enum_Usage.CE_VoltageReading;
                    }
                    else if ( value == Used_Device.enum_Usage.CE_VoltageSetting.ToString() )
                    {
                        this.usage = Used_Device.enum_Usage.CE_VoltageSetting;
                    }

                    else if ( value == Used_Device.enum_Usage.DetectorData.ToString() )
                    {
                        this.usage = Used_Device.enum_Usage.DetectorData;
                    }

                    else if ( value == Used_Device.enum_Usage.DI.ToString() )
                    {
                        this.usage = Used_Device.enum_Usage.DI;
                    }
                    else if ( value == Used_Device.enum_Usage.DO.ToString() )
                    {
                        this.usage = Used_Device.enum_Usage.DO;
                    }

                    this.channelIndexIn_Device = 0;


                    this.OnRecordChanged();
                    this.MemberModified = true;
                }
            }
        }

        /// <summary>
        /// Builds a new editor item on each call, listing the subtypes valid for the current model:
        /// one for MP9401 and MP401, four for MP411, none for any other model.
        /// </summary>
        public DevExpress.XtraEditors.Repository.RepositoryItemComboBox Get_repositoryItemComboBox_SubType()
        {
            MainForm mainForm = ( MainForm )this.Get_ParentObject( "MainForm" );
            DevExpress.XtraEditors.Repository.RepositoryItemComboBox repositoryItemComboBox_SubType = new DevExpress.XtraEditors.Repository.RepositoryItemComboBox();
            repositoryItemComboBox_SubType.AutoHeight = false;
            repositoryItemComboBox_SubType.Name = "repositoryItemComboBox_SubType";


            if ( this.expectedDeviceType == Device.enum_DeviceType.MP9401 )
            {
                repositoryItemComboBox_SubType.Items.Add( MP9401.enum_SubType.ch2_24bit.ToString() );
            }

            else if ( this.expectedDeviceType == Device.enum_DeviceType.MP401 )
            {
                repositoryItemComboBox_SubType.Items.Add( MP401.enum_SubType.ch6_24bit.ToString() );
            }

            else if ( this.expectedDeviceType == Device.enum_DeviceType.MP411 )
            {
                repositoryItemComboBox_SubType.Items.Add( MP411.enum_SubType.CE_Control_60KV.ToString() );
                repositoryItemComboBox_SubType.Items.Add( MP411.enum_SubType.CE_Control_30KV.ToString() );
                repositoryItemComboBox_SubType.Items.Add( MP411.enum_SubType.ch8_5V.ToString() );
                repositoryItemComboBox_SubType.Items.Add( MP411.enum_SubType.ch16_10V.ToString() );

            }
            return repositoryItemComboBox_SubType;

        }

        /// <summary>
        /// Usage choices follow the subtype: the three CE usages for CE_Control_60KV and
        /// CE_Control_30KV, and only DetectorData otherwise. This matches the usage the SubType
        /// setter assigns.
        /// </summary>
        public DevExpress.XtraEditors.Repository.RepositoryItemComboBox Get_repositoryItemComboBox_Usage()
        {
            MainForm mainForm = ( MainForm )this.Get_ParentObject( "MainForm" );
            DevExpress.XtraEditors.Repository.RepositoryItemComboBox repositoryItemComboBox_Usage = new DevExpress.XtraEditors.Repository.RepositoryItemComboBox();
            repositoryItemComboBox_Usage.AutoHeight = false;
            repositoryItemComboBox_Usage.Name = "repositoryItemComboBox_Usage";


            if ( this.expectedDeviceType == Device.enum_DeviceType.MP9401 )
            {
                repositoryItemComboBox_Usage.Items.Add( Used_Device.enum_Usage.DetectorData.ToString() );
            }

            else if ( this.expectedDeviceType == Device.enum_DeviceType.MP401 )
            {
                repositoryItemComboBox_Usage.Items.Add( Used_Device.enum_Usage.DetectorData.ToString() );
            }

            else if ( this.expectedDeviceType == Device.enum_DeviceType.MP411 )
            {
                if ( ( MP411.enum_SubType )this.subType == MP411.enum_SubType.CE_Control_60KV )
                {
                    repositoryItemComboBox_Usage.Items.Add( Used_Device.enum_Usage.CE_CurrentReading.ToString() );
                    repositoryItemComboBox_Usage.Items.Add( Used_Device.enum_Usage.CE_VoltageSetting.ToString() );
                    repositoryItemComboBox_Usage.Items.Add( Used_Device.enum_Usage.CE_VoltageReading.ToString() );
                }
                else if ( ( MP411.enum_SubType )this.subType == MP411.enum_SubType.CE_Control_30KV )
                {
                    repositoryItemComboBox_Usage.Items.Add( Used_Device.enum_Usage.CE_CurrentReading.ToString() );
                    repositoryItemComboBox_Usage.Items.Add( Used_Device.enum_Usage.CE_VoltageSetting.ToString() );
                    repositoryItemComboBox_Usage.Items.Add( Used_Device.enum_Usage.CE_VoltageReading.ToString() );
                }
                else if ( ( MP411.enum_SubType )this.subType == MP411.enum_SubType.ch8_5V )
                {
                    repositoryItemComboBox_Usage.Items.Add( Used_Device.enum_Usage.DetectorData.ToString() );
                }
                else if ( ( MP411.enum_SubType )this.subType == MP411.enum_SubType.ch16_10V )
                {
                    repositoryItemComboBox_Usage.Items.Add( Used_Device.enum_Usage.DetectorData.ToString() );
                }
            }

            return repositoryItemComboBox_Usage;

        }

        /// <summary>
        /// Offers the integers 1, 5, 10, 50 and 100 only for MP401; every other model gets an empty
        /// list.
        /// </summary>
        public DevExpress.XtraEditors.Repository.RepositoryItemComboBox Get_repositoryItemComboBox_BeginMoterSpeed()
        {
            MainForm mainForm = ( MainForm )this.Get_ParentObject( "MainForm" );
            DevExpress.XtraEditors.Repository.RepositoryItemComboBox repositoryItemComboBox_BeginMoterSpeed = new DevExpress.XtraEditors.Repository.RepositoryItemComboBox();
            repositoryItemComboBox_BeginMoterSpeed.AutoHeight = false;
            repositoryItemComboBox_BeginMoterSpeed.Name = "repositoryItemComboBox_Usage";


            if ( this.expectedDeviceType == Device.enum_DeviceType.MP401 )
            {
                repositoryItemComboBox_BeginMoterSpeed.Items.Add( 1 );
                repositoryItemComboBox_BeginMoterSpeed.Items.Add( 5 );
                repositoryItemComboBox_BeginMoterSpeed.Items.Add( 10 );
                repositoryItemComboBox_BeginMoterSpeed.Items.Add( 50 );
                repositoryItemComboBox_BeginMoterSpeed.Items.Add( 100 );

            }

            return repositoryItemComboBox_BeginMoterSpeed;

        }

        public int ChannelIndexIn_Device
        {
            get
            {
                return this.channelIndexIn_Device;
            }
            set
            {
                if ( value != this.channelIndexIn_Device )
                {
                    this.channelIndexIn_Device = value;

                    this.OnRecordChanged();
                    this.MemberModified = true;
                }
            }
        }

        /// <summary>
        /// Display form of channelIndexIn_Device: setting 1 stores channel 0.
        /// </summary>
        public int ChannelIndexIn_Device_1_Based
        {
            get
            {
                return this.channelIndexIn_Device + 1;
            }
            set
            {
                if ( value != this.ChannelIndexIn_Device_1_Based )
                {
                    this.channelIndexIn_Device = value - 1;

                    this.OnRecordChanged();
                    this.MemberModified = true;
                }
            }
        }

        /// <summary>
        /// Lists channel numbers from 1 to numberOfItem for the current model, subtype and usage.
        /// For example, MP411 ch8_5V gives 1 to 8, and a CE_Control subtype with a CE usage gives
        /// only 1.
        /// </summary>
        public DevExpress.XtraEditors.Repository.RepositoryItemComboBox Get_repositoryItemComboBox_ChannelIndexIn_Device_1_Based()
        {
            MainForm mainForm = ( MainForm )this.Get_ParentObject( "MainForm" );
            DevExpress.XtraEditors.Repository.RepositoryItemComboBox repositoryItemComboBox_ChannelIndexIn_Device_1_Based = new DevExpress.XtraEditors.Repository.RepositoryItemComboBox();
            repositoryItemComboBox_ChannelIndexIn_Device_1_Based.AutoHeight = false;
            repositoryItemComboBox_ChannelIndexIn_Device_1_Based.Name = "repositoryItemComboBox_ChannelIndexIn_Device_1_Based";

            // Stays -1 for combinations no branch matches, such as a CE_Control subtype with
            // DetectorData usage, so the loop adds nothing and the box is empty.
            int numberOfItem = -1;

            if ( this.expectedDeviceType == Device.enum_DeviceType.MP9401 )
            {
                if ( ( MP9401.enum_SubType )this.subType == MP9401.enum_SubType.ch2_24bit )
                {
                    numberOfItem = 2;
                }
            }

            else if ( this.expectedDeviceType == Device.enum_DeviceType.MP401 )
            {
                if ( ( MP401.enum_SubType )this.subType == MP401.enum_SubType.ch6_24bit )
                {
                    numberOfItem = 6;
                }
            }

            else if ( this.expectedDeviceType == Device.enum_DeviceType.MP411 )
            {
                if ( ( ( MP411.enum_SubType )this.subType == MP411.enum_SubType.CE_Control_60KV ) || ( ( MP411.enum_SubType )this.subType == MP411.enum_SubType.CE_Control_30KV ) )
                {
                    if ( this.usage == Used_Device.enum_Usage.CE_CurrentReading )
                    {
                        numberOfItem = 1;
                    }
                    if ( this.usage == Used_Device.enum_Usage.CE_VoltageSetting )
                    {
                        numberOfItem = 1;
                    }
                    if ( this.usage == Used_Device.enum_Usage.CE_VoltageReading )
                    {
                        numberOfItem = 1;
                    }
                }
                else if ( ( MP411.enum_SubType )this.subType == MP411.enum_SubType.ch8_5V )
                {
                    numberOfItem = 8;
                }
                else if ( ( MP411.enum_SubType )this.subType == MP411.enum_SubType.ch16_10V )
                {
                    numberOfItem = 16;
                }
            }
            for ( int i = 1; i <= numberOfItem; i++ )
            {
                repositoryItemComboBox_ChannelIndexIn_Device_1_Based.Items.Add( i );
            }

            return repositoryItemComboBox_ChannelIndexIn_Device_1_Based;

        }

        public Color LineColor
        {
            get
            {
                return this.lineColor;
            }
            set
            {
                if ( this.LineColor != value )
                {
                    this.lineColor = value;

                    this.OnRecordChanged();
                    this.MemberModified = true;
                }
            }
        }

        public bool Auto_DoPeakIdentification
        {
            get
            {
                return this.auto_DoPeakIdentification;
            }
            set
            {
                if ( this.Auto_DoPeakIdentification != value )
                {
                    this.auto_DoPeakIdentification = value;

                    this.OnRecordChanged();
                    this.MemberModified = true;
                }
            }
        }

        /// <summary>
        /// Generic is the only mode, so any text, whether it matches or not, resolves to Generic.
        /// The setter acts only when the stored mode differs.
        /// </summary>
        public string DisplayMode
        {
            get
            {
                return this.displayMode.ToString();
            }
            set
            {
                Used_Device.enum_DisplayMode newDisplayMode = Used_Device.enum_DisplayMode.Generic;
                if ( value == Used_Device.enum_DisplayMode.Generic.ToString() )
                {
                    newDisplayMode = Used_Device.enum_DisplayMode.Generic;

                }

                if ( newDisplayMode != this.displayMode )
                {
                    this.displayMode = newDisplayMode;

                    this.OnRecordChanged();
                    this.MemberModified = true;
                }
            }
        }
        #endregion

        #region Aceess Path
        /// <summary>
        /// Position in the owning list; OwnerList must be set before reading it.
        /// </summary>
        public int IndexInList
        {
            get
            {
                return this.ownerList.IndexOf( this );
            }
        }

        public int IndexInList_1_Based
        {
            get
            {
                return this.ownerList.IndexOf( this ) + 1;
            }
        }
        /// <summary>
        /// OnRecordChanged and the index properties reach the owning list through this.
        /// </summary>
        internal virtual Used_DeviceList OwnerList
        {
            get { return this.ownerList; }
            set { this.ownerList = value; }
        }
        Used_DeviceList ownerList = null;
        #endregion

        #region Grid Related
        /// <summary>
        /// Fixed text for a grid column that does not depend on the device's state.
        /// </summary>
        public string AdvanceSetting
        {
            get
            {
                return "Advance Setting";
            }

        }

        /// <summary>
        /// True when any calibration entry needs confirmation, and false when there is no
        /// calibration list. The setter pushes the value to every entry, then notifies and marks
        /// the object modified even when there is no list.
        /// </summary>
        public bool NeedConfirmToStart
        {
            get
            {
                if (this.calibrationDataList != null )
                {
                    for ( int i = 0; i < this.calibrationDataList.Count; i++ )
                    {
                        if ( this.calibrationDataList[i].needConfirmToStart )
                        {
                            return true;
                        }
                    }
                }

                return false;
            }
            set
            {
                if ( this.calibrationDataList != null )
                {
                    for ( int i = 0; i < this.calibrationDataList.Count; i++ )
                    {
                        this.calibrationDataList[i].NeedConfirmToStart = value;
                    }
                }

                this.OnRecordChanged();
                this.MemberModified = true;
            }
        }

        /// <summary>
        /// Fixed text for a grid column.
        /// </summary>
        public string CalibrationData
        {
            get
            {
                return "CalibrationData";
            }

        }
        #endregion



    }
}
