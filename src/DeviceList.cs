/*
 * Models the acquisition hardware as three types: a bindable list of devices, a base Device
 * record, and MP9401, which drives one unit through native calls. The Device record holds
 * connection state, channel counts, output levels and synchronisation events. DeviceList raises
 * ListChanged on insert and removal, and on item edits through Device.OnRecordChanged, and marks
 * itself modified. Several of Device's virtual methods switch on deviceType and cast to the
 * concrete class, returning fixed defaults for other types. An MP9401 copies its settings from a
 * Used_Device, builds per-channel lists and opens the unit in its constructor. Reads and writes
 * then use the handle hDevice, which is -1 while no unit is open.
 */
using System;
using System.Collections;
using System.Runtime.Serialization.Formatters.Binary;
using System.ComponentModel;

namespace ProTitration
{
	/// <summary>
	/// Summary description for DeviceList.
	/// </summary>
    [Serializable]
    public class DeviceList : CC_CollectionBase, DevExpress.Data.IXtraListNotify
    {
        public System.Threading.Mutex tobeExclusivelyUsed = new System.Threading.Mutex(); // 2009/09/11

        public DeviceList(object parent)
            : base(parent)
		{
		}

        /// <summary>
        /// After each insertion the added Device gets this list as its owner, so its later
        /// OnRecordChanged calls reach this list's ListChanged event; values that are not a Device
        /// are inserted without an owner.
        /// </summary>
        protected override void OnInsertComplete(int index, object value)
        {
            base.OnInsertComplete(index, value);
            Device device = value as Device;
            if (device != null)
                device.OwnerList = this;
            OnRecordChanged(new ListChangedEventArgs(ListChangedType.ItemAdded, index));
            MemberModified = true;
        }
        /// <summary>
        /// Removal is reported as ItemDeleted with the index the device had before it was removed.
        /// </summary>
        protected override void OnRemoveComplete(int index, object value)
        {
            base.OnRemoveComplete(index, value);
            OnRecordChanged(new ListChangedEventArgs(ListChangedType.ItemDeleted, index));
            MemberModified = true;
        }
        /// <summary>
        /// ListChanged is raised only when a handler is attached; with none, the call does nothing.
        /// </summary>
        protected internal void OnRecordChanged(ListChangedEventArgs e)
        {
            if (ListChanged != null)
                ListChanged(this, e);
        }
        /// <summary>
        /// Returns the index that List.Add gives the new device.
        /// </summary>
        public int Add(Device device)
        {
            MemberModified = true;
            return List.Add(device);

        }
        public bool Contains(Device device)
        {
            return List.Contains(device);
        }
        public void Remove(Device device)
        {
            List.Remove(device);
            MemberModified = true;
        }
        public void Clear()
        {
            List.Clear();
            MemberModified = true;
        }
        public void Insert(int index, Device device)
        {
            List.Insert(index, device);
            MemberModified = true;
        }
        public int IndexOf(object value)
        {
            return List.IndexOf(value);
        }

        public Device this[int index]
        {
            get
            {
                return (Device)List[index];
            }
            set
            {
                List[index] = value;
            }
        }

        /// <summary>
        /// return next Device object. If it's the last one, return null.
        /// </summary>
        /// <param name="device"></param>
        /// <returns></returns>
        public Device NextDevice(Device device)
        {
            // IndexOf gives -1 for a device not in the list, which fails the first test and yields
            // null. With three devices, index 1 returns this[2] and index 2 returns null.
            int index = IndexOf(device);
            if (index >= 0 && index + 1 < this.Count)  // if it is the tail, no next data object
                return this[index + 1];
            else
                return null;

        }
        public Device PreviousDevice(Device device)
        {
            // For the head (index 0) and for a device not in the list (index -1) the test fails,
            // so null is returned.
            int index = IndexOf(device);
            if (index - 1 >= 0)  // if it is the head, no previous data object
                return this[index - 1];
            else
                return null;
        }

        // ListChanged
        public event System.ComponentModel.ListChangedEventHandler ListChanged;

        /// <summary>
        /// Return true, if all devices are valid. False, otherwise.
        /// </summary>
        /// <returns></returns>
        public bool IsAllDeviceValid()
        {
            // An empty list counts as not valid.
            if (Count == 0)
                return false;

            // Only the stored handle is checked: a device counts as invalid when hDevice is -1,
            // and no hardware is queried.
            for (int pos = 0; pos < Count; pos++)
                if (this[pos].hDevice == -1)
                    return false;

            return true;
        }
    }

    /// <summary>
	/// Device class.
	/// </summary>
    [Serializable]
    public class Device : MBRObj
    {
        public enum enum_RemoteCallerType { Detector_Scheduler, DeviceMonitor_Scheduler };
        public enum enum_DeviceType { None, MP9401, MP401, MP411 }; // 2009/09/09 added None
        public enum enum_PCPortType { RS232, USB, PCI };
        public enum enum_DOState { Low, High };
        /// <summary>
        /// DOHandler compares its period text to Remain.ToString(); any other text is treated as a
        /// number of seconds for a timed reset.
        /// </summary>
        public enum enum_DOType { Remain, Period }


        /// <summary>
        /// TryToConnect sets this once the unit is opened and polled ready, and resets it when
        /// opening fails or polling runs out.
        /// </summary>
        public System.Threading.ManualResetEvent device_Exist = new System.Threading.ManualResetEvent(false); //2009/09/14 used to sepcify whether the device exists now. if false, the device is not valid now. WaitHanle.WaitOne() always keeps not-signaled.
        /// <summary>
        /// MP9401 overwrites this and the DI and DO counts from Used_Device, and sizes its
        /// per-channel lists by this value.
        /// </summary>
        public int availableChannels = 2; // this is actual channel value considering samplingRate. ex. MP401, ch 4 Ch5~8 --> disabled, MP401 with 16 bit -->4 available channels/ MP401 with 24 bit -->2 available channels
        public int availableChannels_DI = 2;
        public int availableChannels_DO = 3;

        public enum_DeviceType deviceType = enum_DeviceType.MP9401;
        public object subType = 0; // 2009/09/01
        public enum_PCPortType pCPortType = enum_PCPortType.USB;
        public int pCInterfacePos = 0; // the resourced No in one interface (for example, 1st MP9401 is mounted to USB) --> SelectedMP9401-1.
        /// <summary>
        /// -1 means no open handle; TryToConnect, DisConnect, IsAllDeviceValid and
        /// MP9401.IsDeviceValid all test for it.
        /// </summary>
        public int hDevice = -1;
        /// <summary>
        /// TryToConnect requests speed 0 when this is 10 or less and speed 1 otherwise.
        /// </summary>
        public int samplingRate = 10;
        /// <summary>
        /// Holds one boxed int per output bit, 0 or 1; the constructor creates 16 entries, and
        /// GetDoutState_Port packs them into one port value.
        /// </summary>
        public ArrayList dOutStates; //2009/09/14 deviceMonitor control

        public System.Diagnostics.Process device_ExistanceCheck_Process = null;
        public string name = "";
        /// <summary>
        /// MP9401.GetAD takes this mutex, waiting up to 3 seconds for it.
        /// </summary>
        public System.Threading.Mutex tobeExclusivelyUsed = new System.Threading.Mutex(); // 2009/09/11
        public RawDataBufferList rawDataBufferList = null;

        /// <summary>
        /// StopToRun resets this to request a stop, and does nothing if it is already reset.
        /// </summary>
        public System.Threading.ManualResetEvent isNotAskedToStop = null; //.WaitOne(): signaled, if not ask from parent 
        /// <summary>
        /// StopToRun blocks on this event after requesting a stop.
        /// </summary>
        public System.Threading.ManualResetEvent isNotRunning_startToRun = new System.Threading.ManualResetEvent(true);
        public System.Threading.ManualResetEvent isNotRunning_startToConnect = new System.Threading.ManualResetEvent(true);

        public int parent_randomID = 0;
        public int trigerCallBack_randomID = 0;

        public System.Threading.Mutex tobeExclusivelyUsed_ExitWaitedTriggerCallBack = new System.Threading.Mutex();
        public System.Threading.ManualResetEvent finished_ExitWaitedTriggerCallBack = new System.Threading.ManualResetEvent(false);

        // 2010/06/23
        public DevExpress.XtraBars.Docking.DockPanel LinkedDockPanel
        {
            get { return linkedDockPanel; }
            set
            {
                if (LinkedDockPanel == value)
                    return;
                linkedDockPanel = value;
            }
        }
        public DevExpress.XtraBars.Docking.DockPanel linkedDockPanel = null;

        public enum_RemoteCallerType remoteCallerType = enum_RemoteCallerType.Detector_Scheduler;

        /// <summary>
        /// DeviceList.OnInsertComplete sets this; OnRecordChanged reads it.
        /// </summary>
        private DeviceList ownerList = null; // 2009/09/26 this is use to dump into XML
        // We might define a method to fire change in the Device object.
        public void OnRecordChanged()
        {
            if (OwnerList != null)
                OwnerList.OnRecordChanged(new System.ComponentModel.ListChangedEventArgs(ListChangedType.ItemChanged, OwnerList.IndexOf(this)));
        }
        // Device's access rights to DeviceList.
        internal DeviceList OwnerList
        {
            get { return ownerList; }
            set { ownerList = value; }
        }

        // IndexInList
        public int IndexInList
        {
            // Relies on parent being a DeviceList; another parent type throws
            // InvalidCastException, and a device not in the list gives -1.
            get
            {
                return ((DeviceList)this.parent).IndexOf(this);
            }
        }

        public int IndexInList_1_Based // 1 Based
        {
            get
            {
                // A device not in the list gives 0 here.
                return ((DeviceList)this.parent).IndexOf(this) + 1;
            }
        }

        public Device(object parent)
            : base(parent)
		{

            
            // The 16 entries all start at 0 and cover every output bit before any device-specific
            // clearing.
            dOutStates = new ArrayList();
            for (int outPos = 0; outPos < 16; outPos++)
                dOutStates.Add(0);

            pCInterfacePos = 0;
            rawDataBufferList = new RawDataBufferList(this);
            // Starts signaled, meaning no stop has been requested.
            isNotAskedToStop = new System.Threading.ManualResetEvent(true);
		}

        // 2009/09/10
        // virtual keyword added.
        public virtual void Serialize(System.IO.Stream stream, System.Runtime.Serialization.IFormatter formatter)
        {
            // DeSerialize reads these four values back in this same order, so the two methods must
            // be changed together.
            formatter.Serialize(stream, this.samplingRate);
            formatter.Serialize(stream, this.deviceType);
            formatter.Serialize(stream, this.pCPortType);
            formatter.Serialize(stream, this.name);
        }
        public virtual void DeSerialize(System.IO.Stream stream, System.Runtime.Serialization.IFormatter formatter)
        {
            this.samplingRate = (int)formatter.Deserialize(stream);
            this.deviceType = (enum_DeviceType)formatter.Deserialize(stream);
            this.pCPortType = (enum_PCPortType)formatter.Deserialize(stream);
            this.name = (string)formatter.Deserialize(stream);
            
        }

        // This is used when this object is used cross AppDomain and Remoted.
        public void RemoteMethod(string Message)
        {
            System.Windows.Forms.MessageBox.Show(Message);
        }

        /// <summary>
        /// Return MP9401 or MP401.
        /// Override this when more device is to be added.
        /// </summary>
        /// <param name="deviceType"></param>
        /// <returns></returns>
        static public string Get_OEM_DeviceName(enum_DeviceType deviceType)
        {
            // None and any other value fall through to the text at the end.
            if (deviceType == enum_DeviceType.MP9401)
                return "MP9401";
            else if (deviceType == enum_DeviceType.MP401)
                return "MP401";
            else if (deviceType == enum_DeviceType.MP411)
                return "MP411";
            return "Device Type Not Specified";
        }
        /// <summary>
        /// Return the sub type phrase of the device.
        /// Override this when more device is to be added.
        /// </summary>
        /// <param name="device"></param>
        /// <returns></returns>
        static public string GetPhrase_enum_SubType(Device device)
        {
            // Any device type other than these three gives "Not Available".
            if (device.deviceType == enum_DeviceType.MP9401)
                return ((MP9401.enum_SubType)device.subType).ToString();
            else if (device.deviceType == enum_DeviceType.MP401)
                return ((MP401.enum_SubType)device.subType).ToString();
            else if (device.deviceType == enum_DeviceType.MP411)
                return ((MP411.enum_SubType)device.subType).ToString();
            return "Not Available";
        }
        /// <summary>
        /// Override this when more device is to be added.
        /// </summary>
        /// <returns></returns>
        static public string[] GetSupportedDeviceNames()
        {
            // The result includes "None" as well as the three device names.
            return Enum.GetNames(typeof(enum_DeviceType));
        }

        //Device Type
        public string DeviceType
        {
            get { return Get_OEM_DeviceName(deviceType); }
            set
            {
                // Only "MP9401" and "MP401" change deviceType; any other text, including "MP411",
                // leaves it as it was.
                if (DeviceType == value)
                    return;
                else if (value == Get_OEM_DeviceName(enum_DeviceType.MP9401))
                    this.deviceType = enum_DeviceType.MP9401;
                else if (value == Get_OEM_DeviceName(enum_DeviceType.MP401))
                    this.deviceType = enum_DeviceType.MP401;
            }
        }

        // PC InterfacePos
        public int PCInterfacePos
        {
            get { return this.pCInterfacePos; }
            set
            {
                if (PCInterfacePos == value)
                    return;
                this.pCInterfacePos = value;
            }
        }
        public int PCInterfacePos_1_Based
        {
            get { return this.pCInterfacePos + 1; }
            set
            {
                if (PCInterfacePos_1_Based == value)
                    return;
                // Stores the 0-based position, so a value of 1 is stored as 0.
                this.pCInterfacePos = value - 1;
            }
        }

        // Sub Type
        public object SubType
        {
            get { return this.subType; }
            set
            {
                // == on object compares references, so an equal value in a different box is still
                // stored.
                if (SubType == value)
                    return;
                this.subType = value;
            }
        }

        //PCPortType
        public string PCPortType
        {
            get { return this.pCPortType.ToString(); }
            set
            {
                // The text must match an enum name exactly, e.g. "USB"; any other text leaves the
                // port type unchanged.
                if (PCPortType == value)
                    return;
                else if (value == enum_PCPortType.RS232.ToString())
                    this.pCPortType = enum_PCPortType.RS232;
                else if (value == enum_PCPortType.USB.ToString())
                    this.pCPortType = enum_PCPortType.USB;
                else if (value == enum_PCPortType.PCI.ToString())
                    this.pCPortType = enum_PCPortType.PCI;
            }
        }

        // Name
        public string Name
        {
            get { return this.name; }
            set
            {
                if (Name == value)
                    return;
                this.name = value;
            }
        }

        // AvailableChannels - will be used by EventObserver
        public int AvailableChannels
        {
            get { return this.availableChannels; }
            set
            {
                if (AvailableChannels == value)
                    return;
                this.availableChannels = value;
            }
        }

        // AvailableChannels - will be used by EventObserver
        public int AvailableChannels_DI
        {
            get { return this.availableChannels_DI; }
            set
            {
                if (AvailableChannels_DI == value)
                    return;
                this.availableChannels_DI = value;
            }
        }

        // AvailableChannels - will be used by EventObserver
        public int AvailableChannels_DO
        {
            get { return this.availableChannels_DO; }
            set
            {
                if (AvailableChannels_DO == value)
                    return;
                this.availableChannels_DO = value;
            }
        }



        public static int GetDinState(int dinStates, int dinPosition)
        {
            // Tests one bit: with dinStates 5 (binary 101), position 2 gives mask 4 and returns 1,
            // while position 1 gives mask 2 and returns 0.
            int pow = 1 << dinPosition;
            if ((dinStates & pow) == pow)
                return 1;
            return 0;
        }

        public int GetDoutState_Port(ArrayList dOutStates)
        {
            // Each entry equal to 1 adds 2 to the power of its index, so entries 1, 0, 1 followed
            // by zeros give 5, and all 16 at 1 give 65535. Entries must be boxed ints or the cast
            // throws.
            int dOutStates_Port = 0;
            for (int index = 0; index < dOutStates.Count; index++)
            {
                if ((int)dOutStates[index] == 1)
                    dOutStates_Port += (int)Math.Pow(2, index);
            }
            return dOutStates_Port;
        }

        public void ClearDOutStates(ArrayList dOutStates)
        {
            // Sets every bit to 1, so with 16 entries the packed port value is 65535.
            for (int index = 0; index < dOutStates.Count; index++)
                dOutStates[index] = 1;
        }


        public void ClearDOutStates_ProTitration_1(ArrayList dOutStates)
        {
            // Leaves only bit 0 high, so the packed port value is 1.
            dOutStates[0] = 1;
            for (int index = 1; index < dOutStates.Count; index++)
                dOutStates[index] = 0;
        }

        // 2009/09/15
        // Override this when more device is to be added.
        public virtual bool IsDeviceValid()
        {
            // Each case casts this to the class that matches deviceType; any other type is
            // reported as not valid.
            switch (deviceType)
            {
                case enum_DeviceType.MP9401:
                    return ((MP9401)this).IsDeviceValid();
                case enum_DeviceType.MP401:
                    return ((MP401)this).IsDeviceValid();
                default:
                    return false;
            }
        }
        // 2009/09/15
        // Override this when more device is to be added.
        public virtual float GetSamplingRate(int channelIndexIn_Device)
        {
            switch (deviceType)
            {
                case enum_DeviceType.MP9401:
                    return (((MP9401)this).GetSamplingRate(channelIndexIn_Device));
                case enum_DeviceType.MP401:
                    return (((MP401)this).GetSamplingRate(channelIndexIn_Device));
                default:
                    // Device types without a case get 10.
                    return 10;
            }
        }
        /// <summary>
        /// Return the digital input port state.
        /// </summary>
        /// <param name="channelIndexIn_Device"></param>
        /// <returns></returns>
        public virtual int GetDI(int channelIndexIn_Device)
        {
            switch (deviceType)
            {
                case enum_DeviceType.MP9401:
                    return (((MP9401)this).GetDI(channelIndexIn_Device));
                case enum_DeviceType.MP401:
                    return (((MP401)this).GetDI(channelIndexIn_Device));
                default:
                    return 0;
            }
        }
        /// <summary>
        /// Return the digital input port state.
        /// </summary>
        /// <returns></returns>
        public virtual int[] GetDI_Port()
        {
            switch (deviceType)
            {
                case enum_DeviceType.MP9401:
                    return (((MP9401)this).GetDI_Port());
                case enum_DeviceType.MP401:
                    return (((MP401)this).GetDI_Port());
                default:
                    // Device types without a case get null rather than an array.
                    return null;
            }
        }
        /// <summary>
        /// Digital output port state. single channel.
        /// </summary>
        /// <param name="dOState"></param>
        /// <returns></returns>
        public virtual bool DO(int channelIndexIn_Device, enum_DOState dOState, string period)
        {
            // The handler writes the level at once and schedules any reset itself; this method
            // returns true whatever the hardware call reports.
            DOHandler dOHandler = new DOHandler(this, channelIndexIn_Device, dOState, period); // 2009/09/16 to use timer based on objectID, dOHandler is created.
            return true;
        }

        
    }

    /// <summary>
    /// Wraps the native mp9401.dll entry points for one unit and keeps its open handle, connection
    /// events, and per-channel sampling-rate, gain and raw-data lists.
    /// </summary>
    [Serializable]
    public class MP9401 : Device
    {

    	/// <summary>
		/// some speciality of MP9401. It is saved into subType.
		/// </summary>
        public enum enum_SubType { ch2_24bit };
        public enum enum_DeviceTaskNames { Start, Stop };

        /// <summary>
        /// All native calls use stdcall; the calls that take a handle need the value from
        /// MP9401_OpenDevice, and the code treats -1 from it as failure.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("mp9401.dll", CallingConvention = System.Runtime.InteropServices.CallingConvention.StdCall)]
        public static extern int MP9401_OpenDevice(int dev_num);

	    [System.Runtime.InteropServices.DllImport("mp9401.dll", CallingConvention = System.Runtime.InteropServices.CallingConvention.StdCall)]
        public static extern int MP9401_CloseDevice(int hDevice);

	    [System.Runtime.InteropServices.DllImport("mp9401.dll", CallingConvention = System.Runtime.InteropServices.CallingConvention.StdCall)]
        public static extern int MP9401_Info(int hDevice, System.Text.StringBuilder modle);

	    [System.Runtime.InteropServices.DllImport("mp9401.dll", CallingConvention = System.Runtime.InteropServices.CallingConvention.StdCall)]
        public static extern int MP9401_SPEED(int hDevice, int speed);

        [System.Runtime.InteropServices.DllImport("mp9401.dll", CallingConvention = System.Runtime.InteropServices.CallingConvention.StdCall)]
        public static extern int MP9401_CAL(int hDevice);

        [System.Runtime.InteropServices.DllImport("mp9401.dll", CallingConvention = System.Runtime.InteropServices.CallingConvention.StdCall)]
        public static extern int MP9401_POLL(int hDevice);

        [System.Runtime.InteropServices.DllImport("mp9401.dll", CallingConvention = System.Runtime.InteropServices.CallingConvention.StdCall)]
        public static extern int MP9401_ADRUN(int hDevice);

        /// <summary>
        /// Fills both raw channel values; GetAD treats a return of 0 as a completed read.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("mp9401.dll", CallingConvention = System.Runtime.InteropServices.CallingConvention.StdCall)]
        public static extern int MP9401_ADREAD(int hDevice, ref int data0, ref int data1);

        [System.Runtime.InteropServices.DllImport("mp9401.dll", CallingConvention = System.Runtime.InteropServices.CallingConvention.StdCall)]
        public static extern int MP9401_DI(int hDevice);

        [System.Runtime.InteropServices.DllImport("mp9401.dll", CallingConvention = System.Runtime.InteropServices.CallingConvention.StdCall)]
        public static extern int MP9401_DO(int hDevice, int dodata);

        [System.Runtime.InteropServices.DllImport("mp9401.dll", CallingConvention = System.Runtime.InteropServices.CallingConvention.StdCall)]
        public static extern int MP9401_WriteEEPROM(int hDevice, int address, int length, byte[] bytes);

        [System.Runtime.InteropServices.DllImport("mp9401.dll", CallingConvention = System.Runtime.InteropServices.CallingConvention.StdCall)]
        public static extern int MP9401_ReadEEPROM(int hDevice, int address, int length, [System.Runtime.InteropServices.Out] byte[] bytes);

        // OEM Functions------ -2009/09/23
        public static MP9401.enum_SubType Get_enum_SubType_MP9401(string subType)
        {
            // Every input, whether it matches or not, yields ch2_24bit.
            if (subType == MP9401.enum_SubType.ch2_24bit.ToString())
                return MP9401.enum_SubType.ch2_24bit;

            else
                return MP9401.enum_SubType.ch2_24bit;
        }



        // You can check whether there's a device to connect. Just use this function.
        // If false return, that means there's no device to connect or the device is occupied by already using other process.
        public static bool ExistanceAndAvailable(int pCInterfacePos)
        {
            // Opens the unit only for this test and closes it on every path before returning.
            int hDevice = MP9401_OpenDevice(pCInterfacePos);
            if (hDevice == -1)
                return false;
            else
            {
                // modle is a buffer that the call fills with the device's model string.
                System.Text.StringBuilder modle = new System.Text.StringBuilder(256);
                MP9401_Info(hDevice, modle);
                // A unit whose model text does not contain "MP9401" is rejected.
                if (modle.ToString().IndexOf("MP9401") < 0)
                {
                    MP9401_CloseDevice(hDevice);
                    return false;
                }

                int speed = 10;
                // The probe requests speed 10 and treats any nonzero return as unavailable.
                int ret = MP9401_SPEED(hDevice, speed);
                if (ret != 0)
                {
                    MP9401_CloseDevice(hDevice);
                    return false;
                }
            }
            MP9401_CloseDevice(hDevice);
            return true;

        }
        // End of OEM Functions------------




        public RemotableFloatList samplingRateList = null;
        public RemotableFloatList gainList = null;

        public System.Threading.Thread startToCheck_ProcessProgressing_Device_ExistanceCheck = null;
        public System.Threading.ManualResetEvent notchecking_Device_Existance = new System.Threading.ManualResetEvent(true); // instantiate_RemoteDeviceMonitor_withThreadStart_forSearch()
        public System.Threading.Thread startToConnect = null;

        /// <summary>
        /// TryToConnect resets this on entry and sets it on every exit path, so IsDeviceValid can
        /// wait until a connection attempt finishes.
        /// </summary>
        public System.Threading.ManualResetEvent notTryToConnect = new System.Threading.ManualResetEvent(true);

        public MP9401(object parent, Used_Device used_Device)
            : base(parent)
		{
            deviceType = enum_DeviceType.MP9401;

            // 2009/09/01
            this.SubType = used_Device.subType;
            // The channel counts come from used_Device before the loops below, which are sized by
            // availableChannels.
            SetSubTypeData(used_Device);

            PCInterfacePos = used_Device.PCInterfacePos;

            samplingRateList = new RemotableFloatList(this);
            // Copies each stored rate that exists and fills the rest with 10, so stored rates [50]
            // with two channels give [50, 10].
            for (int index = 0; index < availableChannels; index++)
            {
                if (index < used_Device.samplingRateList.Count)
                    samplingRateList.Add(new RemotableFloat(samplingRateList, used_Device.samplingRateList[index].floatValue));
                else
                    samplingRateList.Add(new RemotableFloat(samplingRateList, 10));
            }

            gainList = new RemotableFloatList(this);
            for (int index = 0; index < availableChannels; index++)
            {
                // Channels without a stored gain default to 1.
                if (index < used_Device.gainList.Count)
                    gainList.Add(new RemotableFloat(gainList, used_Device.gainList[index].floatValue));
                else
                    gainList.Add(new RemotableFloat(gainList, 1));
            }

            for (int index = 0; index < availableChannels; index++)
            {
                // Adds one raw data buffer for each analog channel.
                rawDataBufferList.Add(new RawDataBuffer(rawDataBufferList));
            }

            // Connecting happens inside the constructor, so construction can block for the whole
            // poll loop in TryToConnect.
            TryToConnect(); // invoke ConnectToDevice()
		}

        public void TryToConnect()
        {
            notTryToConnect.Reset();

            // A handle that is already open is kept; the method only signals the events again.
            if (hDevice != -1)
            {
                notTryToConnect.Set();
                device_Exist.Set();
                return;
            }

            hDevice = MP9401_OpenDevice(pCInterfacePos);
            if (hDevice == -1)
            {
                notTryToConnect.Set();
                device_Exist.Reset();
                return;
            }

            // Every output bit is set to 1 and written before calibration, so the port starts at
            // its all-high value.
            ClearDOutStates(dOutStates); //2009/09/14
            MP9401_DO(hDevice, GetDoutState_Port(dOutStates)); // initial status

            if (samplingRate <= 10)
            {
                MP9401_SPEED(hDevice, 0);// default = 0 : 象输 10Hz
            }
            else
            {
                MP9401_SPEED(hDevice, 1);// default = 0 : 象输 10Hz
            }

            // After calibration MP9401_POLL is called until it returns 0, at most 21 times with a
            // 200 ms sleep after each call, about 4.2 seconds in all.
            MP9401_CAL(hDevice);
            // 昲莆檜 瞪猥腮 陽梱雖(廛傘栒)..
            int poll = 1, count = 0;
            while (poll != 0 && count <= 20)
            {
                poll = MP9401_POLL(hDevice); // Read data from MP without delay check.
                count++;

                System.Threading.Thread.Sleep(200);
            }
            // On timeout the handle is closed, so a later connect can open the device again.
            if (count > 20)					// 4檣阡 寞寥
            {
                MP9401_CloseDevice(this.hDevice);
                this.hDevice = -1;
                this.notTryToConnect.Set();
                device_Exist.Reset();
                return;
            }

            // Both events are signaled here only after a poll returned 0 within the first 20
            // tries.
            device_Exist.Set(); //signaled
            notTryToConnect.Set();
        }

        public void SetSubTypeData(Used_Device used_Device)
        {
            availableChannels = used_Device.availableChannels;
            availableChannels_DI = used_Device.availableChannels_DI;
            availableChannels_DO = used_Device.availableChannels_DO;
        }

        /// <summary>
        /// Finalization closes any open handle through DisConnect.
        /// </summary>
        ~MP9401()
        {
            DisConnect();
        }


        /// <summary>
        /// default 賅萇 呾衛, peak detection馬 entry(履れ鼻渠檜攪) 雖錳
        /// </summary>
        /// <returns></returns>
        public static bool GetDefault_Auto_DoPeakIdentification()
        {
            return true;
        }

        public virtual void Serialize(System.IO.Stream stream, System.Runtime.Serialization.IFormatter formatter)
        {
            
        }
        // 2009/09/23
        public virtual void DeSerialize(string fileFolder, System.IO.Stream stream, System.Runtime.Serialization.IFormatter formatter, ModiLogList serializeLogList)
        {

        }

        public static string[] GetDeviceTaskNames()
        {
            return Enum.GetNames(typeof(MP9401.enum_DeviceTaskNames));
        }

        public override bool IsDeviceValid()
        {
            // Waits up to 5 seconds for a connection attempt to finish; if it is still running, or
            // no handle was opened, the device is reported as not valid.
            if (notTryToConnect.WaitOne(5000, true))
            {
                if (hDevice != -1)
                    return true;
                return false;
            }
            return false;
        }

        /// <summary>
        /// Read both analog channels and convert them into voltage.
        /// </summary>
        public bool GetAD(ref float ad_volt_0, ref float ad_volt_1)
        {
            // Returns false without reading when the mutex cannot be taken within 3 seconds.
            if (!tobeExclusivelyUsed.WaitOne(3000, true))
                return false;

            MP9401_ADRUN(hDevice);
            int data0 = 0, data1 = 0;
            bool isRead = false;
            // Makes up to 41 reads, each after a 50 ms sleep, so about 2 seconds at most; the
            // output values are left unchanged when no read returns 0.
            for (int retry = 0; retry <= 40 && !isRead; retry++)
            {
                System.Threading.Thread.Sleep(50);
                if (MP9401_ADREAD(hDevice, ref data0, ref data1) == 0)
                {
                    // Maps each raw value linearly around 8388608: 12582912 gives 625, 8388608
                    // gives 0 and 0 gives -1250.
                    ad_volt_0 = (data0 - 8388608) / 8388608f * 1250f;
                    ad_volt_1 = (data1 - 8388608) / 8388608f * 1250f;
                    isRead = true;
                }
            }
            tobeExclusivelyUsed.ReleaseMutex();
            return isRead;
        }

        public override int GetDI(int channelIndexIn_Device)
        {
            // Reads the port once and returns the bit for the requested channel as 0 or 1.
            int dinStates = MP9401_DI(hDevice);
            return Device.GetDinState(dinStates, channelIndexIn_Device);
        }

        public override int[] GetDI_Port()
        {
            // The array has one entry per digital input, all taken from a single port read.
            int[] dinStates_Port = new int[AvailableChannels_DI];
            int dinStates = MP9401_DI(hDevice);
            for (int index = 0; index < AvailableChannels_DI; index++)
                dinStates_Port[index] = Device.GetDinState(dinStates, index);
            return dinStates_Port;
        }

        public bool DO(int channelIndexIn_Device, enum_DOState dOState)
        {
            // Only this channel's entry changes, then the whole port is rewritten from all 16
            // entries; for example, channel 2 High with the rest at 0 writes 4.
            if (dOState == enum_DOState.High)
                dOutStates[channelIndexIn_Device] = 1;
            else
                dOutStates[channelIndexIn_Device] = 0;

            int ret = MP9401_DO(hDevice, GetDoutState_Port(dOutStates));
            // A return of 0 from the native call counts as success.
            if (ret == 0)
                return true;
            return false;
        }

        public int GetDI_PortState()
        {
            return MP9401_DI(hDevice);
        }

        public void DisConnect()
        {
            // Any run is stopped before the handle is closed and reset to -1; with no open handle
            // nothing happens.
            if (hDevice != -1)
            {
                StopToRun();
                MP9401_CloseDevice(hDevice);
                hDevice = -1;
            }
        }

        public void StopToRun()
        {
            // WaitOne(0) only tests the event. If a stop was already requested this does nothing;
            // otherwise it requests one and blocks until isNotRunning_startToRun is signaled.
            if (isNotAskedToStop != null && isNotAskedToStop.WaitOne(0, true))
            {
                isNotAskedToStop.Reset();
                isNotRunning_startToRun.WaitOne();
            }
        }
    }
}
