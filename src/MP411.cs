/*
 * Drives a data-acquisition board through the native mp411.dll for analog output, analog input and
 * digital I/O, and keeps per-channel ring buffers of sampled values for incremental reads. MP411
 * opens a handle, sets the DA mode for its subtype, drives both DA outputs to their zero setting,
 * and converts between millivolts and DA/AD counts; hDevice equal to -1 means no open handle. Each
 * channel owns a RawDataBuffer whose latest-written index acts as a cursor: GetAD_Remotable copies
 * what lies between a caller's cursor and that index, and WaitedTriggerCallBack polls the
 * digital-input ring the same way. RawDataBufferList holds these buffers and raises list-changed
 * events when they are added, removed or advance.
 */
using System;
using System.Runtime.InteropServices;
using System.Threading;
using System.Collections;
using System.Windows.Forms;
using System.Runtime.Remoting.Activation;
using System.IO;

namespace ProTitration
{
	/// <summary>
	/// MP411
	/// </summary>
	[Serializable] 
	public class MP411 :Device
	{
		/// <summary>
		/// The CE conversions multiply maxControlVoltage by 1000, putting it on the same millivolt
		/// scale as the DA values, where 10000 is 10 V.
		/// </summary>
		public float maxVoltage=0, minVoltage=0, maxCurrent=0, minCurrent=0, maxControlVoltage=0;
		public int   gain=1;
        /// <summary>
        /// For the CE subtypes, channel 0 readings return this stored setting instead of a measured
        /// value.
        /// </summary>
        public float latest_User_CE_VoltageSetting = 0;

		/// <summary>
		/// Every import returns int; the code treats -1 from MP411_OpenDevice as "no device".
		/// </summary>
		[DllImport("mp411.dll",CallingConvention= CallingConvention.StdCall, CharSet=CharSet.Ansi)] 
			public static extern int MP411_OpenDevice(int dev_num);

		[DllImport("mp411.dll",CallingConvention= CallingConvention.StdCall, CharSet=CharSet.Ansi)] 
			public static extern int MP411_CloseDevice(int hDevice);

		[DllImport("mp411.dll",CallingConvention= CallingConvention.StdCall, CharSet=CharSet.Ansi)] 
			public static extern int MP411_Info(int hDevice, string modle);

		[DllImport("mp411.dll",CallingConvention= CallingConvention.StdCall, CharSet=CharSet.Ansi)] 
			public static extern int MP411_AD(int hDevice, int ch, int gain, int sidi, int naver);
                        
		/// <summary>
		/// addata is marshalled [In,Out], so the DLL fills it with one value per channel from stch
		/// to endch inclusive; the array must hold at least endch-stch+1 entries.
		/// </summary>
		[DllImport("mp411.dll",CallingConvention= CallingConvention.StdCall, CharSet=CharSet.Ansi)] 
			public static extern int MP411_AD_Scan(int hDevice, int stch, int endch, int gain, int sidi, [In,Out]int[] addata);
                        
		[DllImport("mp411.dll",CallingConvention= CallingConvention.StdCall, CharSet=CharSet.Ansi)] 
			public static extern int MP411_DI(int hDevice);

		[DllImport("mp411.dll",CallingConvention= CallingConvention.StdCall, CharSet=CharSet.Ansi)] 
			public static extern int MP411_DO(int hDevice, int dodata);

		[DllImport("mp411.dll",CallingConvention= CallingConvention.StdCall, CharSet=CharSet.Ansi)] 
			public static extern int MP411_DA_Mode(int hDevice1, long dgs0, long dgs1);

		[DllImport("mp411.dll",CallingConvention= CallingConvention.StdCall, CharSet=CharSet.Ansi)] 
			public static extern int MP411_DA_Data(int hDevice, int dch, int dadata);

		/// <summary>
		/// Matches the string against each enum member's name; null or an unknown name falls back
		/// to CE_Control_60KV.
		/// </summary>
		public static MP411.enum_SubType Get_enum_SubType_MP411(string subType)
		{
			if(subType==MP411.enum_SubType.CE_Control_60KV.ToString())
			{
				return MP411.enum_SubType.CE_Control_60KV;
			}
			if(subType==MP411.enum_SubType.CE_Control_30KV.ToString())
			{
				return MP411.enum_SubType.CE_Control_30KV;
			}
			if(subType==MP411.enum_SubType.ch8_5V.ToString())
			{
				return MP411.enum_SubType.ch8_5V;
			}
			if(subType==MP411.enum_SubType.ch16_10V.ToString())
			{
				return MP411.enum_SubType.ch16_10V;
			}
			return MP411.enum_SubType.CE_Control_60KV;
		}

		/// <summary>
		/// Probes a board without keeping it open: the handle is closed whether the 16-channel scan
		/// succeeds or returns a negative code.
		/// </summary>
		public static bool ExistanceAndAvailable(int pCInterfacePos)
		{
			int localHDevice = MP411_OpenDevice(pCInterfacePos);
			if (localHDevice==-1)
			{
				return false;
			}

			int[] localADData = new int[16];
			int localErrCode = MP411_AD_Scan(localHDevice, 0, 15, 0, 0, localADData); 
			if (localErrCode <0)
			{
				MP411_CloseDevice(localHDevice);
				return false;
			}
			MP411_CloseDevice(localHDevice);
			return true;
		}

		/// <summary>
		/// Filled in the constructor with exactly availableChannels entries each.
		/// </summary>
		public RemotableFloatList samplingRateList=null,
			gainList=null;

		public Thread startToCheck_ProcessProgressing_Device_ExistanceCheck=null;

		/// <summary>
		/// Starts signalled; a signalled event means no check or connect attempt is in progress, so
		/// waiters pass straight through.
		/// </summary>
		public ManualResetEvent notchecking_Device_Existance = new ManualResetEvent(true);

		public Thread startToConnect=null;

		public ManualResetEvent notTryToConnect = new ManualResetEvent(true);


		/// <summary>
		/// SetSubTypeData must run before the loops because it sets availableChannels. Missing
		/// entries take defaults: with 8 channels and 3 stored sampling rates, channels 3 to 7 get
		/// 10, and missing gains get 1.
		/// </summary>
		public MP411(object parent, Used_Device used_Device):base(parent)
		{
			this.deviceType = enum_DeviceType.MP411;
			this.SubType = used_Device.subType;
			this.SetSubTypeData(used_Device);
			this.PCInterfacePos = used_Device.PCInterfacePos;

			this.samplingRateList = new RemotableFloatList(this);
			for(int i=0; i<this.availableChannels; i++)
			{
				if(i<used_Device.samplingRateList.Count)
				{
					this.samplingRateList.Add(new RemotableFloat(this.samplingRateList, used_Device.samplingRateList[i].floatValue));
				}
				else
				{
					this.samplingRateList.Add(new RemotableFloat(this.samplingRateList, 10));
				}
			}
			this.gainList = new RemotableFloatList(this);
			for(int i=0; i<this.availableChannels; i++)
			{
				if(i<used_Device.gainList.Count)
				{
					this.gainList.Add(new RemotableFloat(this.gainList, used_Device.gainList[i].floatValue));
				}
				else
				{
					this.gainList.Add(new RemotableFloat(this.gainList, 1));
				}
			}
			// One RawDataBuffer per channel, so the index passed to GetAD_Remotable and
			// WaitedTriggerCallBack selects that channel's ring.
			for(int i=0; i<availableChannels; i++)
			{//rawDataBuffer => increase speed with read different channel at one time
				this.rawDataBufferList.Add(new RawDataBuffer(this.rawDataBufferList));
			}
			TryToConnect();
		}

		//constructor for doing Service Action
		public MP411(Used_Device used_Device):base(null)
		{
			// Opens the handle directly, without touching the events or digital outputs; if
			// opening fails it returns with hDevice at -1 and no DA setup.
			this.deviceType = enum_DeviceType.MP411;
			this.SubType = used_Device.subType;
			this.SetSubTypeData(used_Device);
			this.PCInterfacePos = used_Device.PCInterfacePos;
			this.hDevice=MP411_OpenDevice(this.pCInterfacePos);
			if(this.hDevice==-1)
			{
				return;
			}
			if((MP411.enum_SubType)this.subType==MP411.enum_SubType.ch8_5V)
			{
				MP411_DA_Mode(hDevice, 1, 1); //register hDevice is bipolar output
			}
			else
			{
				MP411_DA_Mode(hDevice, 0, 0);
			}
			//DA register 0
			MP411_DA_Data(hDevice, 0, CalcDAData(0, 0)); 
			//DA register 1
			MP411_DA_Data(hDevice, 1, CalcDAData(1, 0)); 
		}

		/// <summary>
		/// notTryToConnect is reset on entry and set again on every return path, so waiters block
		/// only while an attempt runs. An existing handle is kept as is; otherwise a failed open
		/// resets device_Exist, and a successful one clears all digital outputs, sets the DA mode
		/// and writes the zero settings.
		/// </summary>
		public void TryToConnect()
		{
			notTryToConnect.Reset();
			if(hDevice!=-1)
			{
				notTryToConnect.Set();
				device_Exist.Set();
				return;
			}
			
			hDevice=MP411_OpenDevice(pCInterfacePos);
			if(hDevice==-1)
			{
				notTryToConnect.Set();
				device_Exist.Reset();
				return;
			}

			//DO state
			ClearDOutStates(this.dOutStates);
			MP411_DO(hDevice, GetDoutState_Port(this.dOutStates)); // switch DO on off 

			// Only ch8_5V is scaled bipolar by CalcDAData; the other subtypes are unipolar.
			if((MP411.enum_SubType)this.subType==MP411.enum_SubType.ch8_5V)
			{
				MP411_DA_Mode(hDevice, 1, 1); //register hDevice is bipolar output
			}
			else
			{
				MP411_DA_Mode(hDevice, 0, 0);
			}
			//DA register 0
			MP411_DA_Data(hDevice, 0, this.CalcDAData(0, 0)); 
			//DA register 1
			MP411_DA_Data(hDevice, 1, this.CalcDAData(1, 0)); 
			device_Exist.Set();
			notTryToConnect.Set();
		}
		

		/// <summary>
		/// gain copied here is the value passed to every AD read and scan.
		/// </summary>
		public void SetSubTypeData(Used_Device used_Device)
		{
			this.minVoltage= used_Device.minVoltage;
			this.maxVoltage= used_Device.maxVoltage;
			this.minCurrent= used_Device.minCurrent;
			this.maxCurrent= used_Device.maxCurrent;
			this.maxControlVoltage= used_Device.maxControlVoltage;
			this.availableChannels=used_Device.availableChannels;
			this.availableChannels_DI= used_Device.availableChannels_DI;
			this.availableChannels_DO= used_Device.availableChannels_DO;
			this.gain= used_Device.gain;
		}

		/// <summary>
		/// Runs DisConnect at finalization, so an open handle gets its outputs zeroed and is
		/// closed.
		/// </summary>
		~MP411()
		{
			DisConnect();
		}

		/// <summary>
		/// Returns false for any argument.
		/// </summary>
		public static bool GetDefault_Auto_DoPeakIdentification(Device used_Device)
		{
			return false;
		}

		public virtual void Serialize(Stream stream, System.Runtime.Serialization.IFormatter formatter)
		{
		}

		public virtual void DeSerialize(string fileFolder, Stream stream, System.Runtime.Serialization.IFormatter formatter, ModiLogList serializeLogList)
		{
		}
  
		public static String[] GetDeviceTaskNames()
		{ 
			return Enum.GetNames(typeof(enum_DeviceTaskNames));
		}

		/// <summary>
		/// Reports only whether a handle is held; it does not query the board.
		/// </summary>
		public override bool IsDeviceValid()
		{
			if(hDevice!=-1)
			{
				return true;
			}
			else
			{
				return false;
			}
		}

		/// <summary>
		/// Maps the setting's share of the voltage span onto the control voltage range, then mV to
		/// 12-bit counts. Example: minVoltage 0, maxVoltage 30, maxControlVoltage 10, setting 15
		/// gives 15/30*10000 = 5000 mV, then 5000/10000*4095 = 2047.5, truncated to 2047.
		/// </summary>
		public int CalcDAVoltageDataFrom_CE_Voltage_Setting(float voltage_Setting)
		{//CE_VoltageSetting between maxvoltage and minvoltage is translated by maxControlVoltage
			float localDAArg;
			localDAArg=voltage_Setting/(maxVoltage-minVoltage)*(maxControlVoltage*1000);//for proper Voltage data setting
			//DA 10000 is 10V
			return (int)((localDAArg)/10000.0*4095);
		}
			
		/// <summary>
		/// Inverse direction for current: counts to mV, mV as a fraction of the control range,
		/// fraction onto minCurrent..maxCurrent. Example: 4095 counts gives 10000 mV; with
		/// maxControlVoltage 10 that is fraction 1, so maxCurrent.
		/// </summary>
		public float Calc_CE_CurrentFrom_DAVoltageData(int voltageData)
		{
			float localDAArg;
			localDAArg=voltageData*10000f/4095;
			//0 ~ maxControlVoltage
			//minCurrent~maxCurrent
			return localDAArg/(maxControlVoltage*1000)*(maxCurrent-minCurrent)+minCurrent;
		}
		/// <summary>
		/// Returns -1 when the subtype matches no branch. The CE and ch16_10V branches map 0..10000
		/// mV to 0..4095, so 2500 mV gives 1023 (1023.75 truncated).
		/// </summary>
		public int CalcDAData(int channel, float voltage_Setting)
		{
			int localDAData=-1;
			if((MP411.enum_SubType)this.subType==MP411.enum_SubType.CE_Control_60KV)
			{
				localDAData=(int)((voltage_Setting)/10000.0*4095);
			}
			else if((MP411.enum_SubType)this.subType==MP411.enum_SubType.CE_Control_30KV)
			{
				localDAData=(int)((voltage_Setting)/10000.0*4095);
			}
			else if((MP411.enum_SubType)this.subType==MP411.enum_SubType.ch8_5V)
			{
				if(channel==1)
				{
					// Channel 1 takes a 0..10000 mV setting and shifts it into the same bipolar
					// span as channel 0, which takes -5000..+5000 mV centred on count 2048.
					// Example: channel 0 at -2500 mV gives -1024+2048 = 1024.
					voltage_Setting=voltage_Setting-5000;
				}
				//5000mV
				localDAData=(int)((voltage_Setting)/5000.0*2048)+2048;
			}  
			else if((MP411.enum_SubType)this.subType==MP411.enum_SubType.ch16_10V)
			{
				localDAData=(int)(voltage_Setting/10000.0*4095);
			}
			return localDAData;
		}
		/// <summary>
		/// Counts back to millivolts; the CE subtypes yield 0 here because GetAD handles their
		/// channels separately.
		/// </summary>
		public float Calc_ADVoltage(int voltageData)
		{
			if((MP411.enum_SubType)this.subType==MP411.enum_SubType.CE_Control_60KV)
			{
				return 0;
			}
			else if((MP411.enum_SubType)this.subType==MP411.enum_SubType.CE_Control_30KV)
			{
				return 0;
			}
			else if((MP411.enum_SubType)this.subType==MP411.enum_SubType.ch8_5V)
			{
				// Example: 3072 counts gives (3072-2048)*5000/2048 = 2500 mV.
				return (voltageData-2048)*5000f/2048;
			}
			else if((MP411.enum_SubType)this.subType==MP411.enum_SubType.ch16_10V)
			{
				return voltageData*10000f/4095;
			}
			return 0;
		}

		/// <summary>
		/// The hardware is read even for CE channel 0, whose result is then ignored; any CE channel
		/// other than 0 or 1 yields 0.
		/// </summary>
		public float GetAD(int channelIndexIn_Device)
		{
			int localADData=MP411_AD(this.hDevice, channelIndexIn_Device, this.gain, 0, 0); 
			if((MP411.enum_SubType)this.subType==MP411.enum_SubType.CE_Control_60KV ||
				(MP411.enum_SubType)this.subType==MP411.enum_SubType.CE_Control_30KV)
			{
				if(channelIndexIn_Device==0)
				{
					return latest_User_CE_VoltageSetting;
				}
				else if(channelIndexIn_Device==1)
				{
					return Calc_CE_CurrentFrom_DAVoltageData(localADData);
				}
			}
			else if((MP411.enum_SubType)this.subType==MP411.enum_SubType.ch8_5V ||
				(MP411.enum_SubType)this.subType==MP411.enum_SubType.ch16_10V)
			{
				return Calc_ADVoltage(localADData);
			}
			return 0;

		}

		public bool GetAD(ref float[] ad_volts)
		{// device ad channels(device_Ad_Channels) >= Amp ad channels
			// ad_volts is replaced by a new array of availableChannels entries, so any array the
			// caller passed in is discarded.
			ad_volts = new float[availableChannels];
			int	[] adData = new int[availableChannels];
			int error = MP411_AD_Scan(hDevice, 0, availableChannels-1, gain, 0, adData);
			// Only a return of -1 makes the method report failure.
			if(error == -1)
			{
				return false;
			}
			if((MP411.enum_SubType)this.subType==MP411.enum_SubType.CE_Control_60KV ||
				(MP411.enum_SubType)this.subType==MP411.enum_SubType.CE_Control_30KV)
			{
				// For the CE subtypes only indices 0 and 1 are written and the rest stay 0, so
				// availableChannels must be at least 2.
				ad_volts[0] = latest_User_CE_VoltageSetting;
				ad_volts[1] = Calc_CE_CurrentFrom_DAVoltageData(adData[1]);
			}
			else if((MP411.enum_SubType)this.subType==MP411.enum_SubType.ch8_5V ||
				(MP411.enum_SubType)this.subType==MP411.enum_SubType.ch16_10V)
			{
				for(int i=0; i<availableChannels; i++)
				{
					ad_volts[i]=Calc_ADVoltage(adData[i]);
				}
			}
			return true;
		}

		/// <summary>
		///     normalize
		/// </summary>
		/// <returns>
		///     indexOfRawDetectorPointInDevice
		///     responseAr = raw data
		///     responseDateTimeAr = mp411 thread time stamp, may be read-in ahead this time Device sAr[i][j]
		///                          device(mp411 thread) time stamp for CE_CorrectedCurrent, CE_VoltageSetting_All
		///                          device thread for DI()
		///     indexLatestUpdated_Response_Previous 
		/// </returns>
		/// 
		public static void GetAD(Device device, int channelIndexIn_Device, ref int indexOfRawDetectorPointInDevice, ref float[] responseAr, ref DateTime[] responseDateTimeAr, ref int indexLatestUpdated_Response_Previous, enum_RemoteCallerType remoteCallerType)
		{
			// The cast sits outside the try, so a device that is not an MP411 throws to the caller
			// instead of showing the message boxes.
			MP411 localMP411 = (MP411)device;
			object[] localObjectAr=null;
			try
			{
				localObjectAr = localMP411.GetAD_Remotable(channelIndexIn_Device, indexOfRawDetectorPointInDevice, indexLatestUpdated_Response_Previous, remoteCallerType);
			}
			catch(Exception ex)
			{
				MessageBox.Show("MP411 -- GetAD(Device device ...Exception");
				MessageBox.Show(ex.ToString());
				// Nothing was read: the cursors and arrays stay as the caller passed them.
				return;
			}

			// Slot order follows Get_obAr_GetAD: 0 cursor, 1 values, 2 timestamps, 3 previous
			// latest index.
			indexOfRawDetectorPointInDevice = (int)localObjectAr[0];
			indexLatestUpdated_Response_Previous = (int)localObjectAr[3];
			responseAr = (float[])localObjectAr[1];
			responseDateTimeAr = (DateTime[])localObjectAr[2];
		}

		/// <summary>
		/// Incremental reader of one channel's response ring. A cursor of -1 means first call: both
		/// cursors jump to the latest index and empty arrays come back. If the latest index has not
		/// moved since the previous call, empty arrays come back. Otherwise every slot from the
		/// cursor through the latest index is copied, wrapping at the buffer end. Results travel in
		/// an object array instead of ref parameters.
		/// </summary>
		public object[] GetAD_Remotable(int channelIndexIn_Device, int indexOfRawDetectorPointInDevice, int indexLatestUpdated_Response_Previous, enum_RemoteCallerType remoteCallerType)
		{
			float[] responseAr=new float[0] ;
			DateTime[] responseDateTimeAr=new DateTime[0] ;

			try
			{
				// Read once so every branch and copy length below works from the same snapshot
				// even if the buffer advances meanwhile.
				int localIndexLatestUpdated_Response_New = 
					rawDataBufferList[channelIndexIn_Device].IndexLatestUpdated_Response;
						
				if(indexOfRawDetectorPointInDevice == -1)
				{
					indexOfRawDetectorPointInDevice = localIndexLatestUpdated_Response_New;
					indexLatestUpdated_Response_Previous = localIndexLatestUpdated_Response_New;
					
					return Get_obAr_GetAD(indexOfRawDetectorPointInDevice, 
						responseAr, responseDateTimeAr, indexLatestUpdated_Response_Previous);
				}
				else if(localIndexLatestUpdated_Response_New == indexLatestUpdated_Response_Previous)
				{
					return Get_obAr_GetAD(indexOfRawDetectorPointInDevice, 
						responseAr, responseDateTimeAr, indexLatestUpdated_Response_Previous);
				}
				else
				{
					indexLatestUpdated_Response_Previous = localIndexLatestUpdated_Response_New;
					int localArrayLength=0;
					if(indexOfRawDetectorPointInDevice==localIndexLatestUpdated_Response_New)  	
					{
						return Get_obAr_GetAD(indexOfRawDetectorPointInDevice, 
							responseAr, responseDateTimeAr, indexLatestUpdated_Response_Previous);
					}
					else if(indexOfRawDetectorPointInDevice<localIndexLatestUpdated_Response_New)
					{
						//copy raw data
						localArrayLength=localIndexLatestUpdated_Response_New
							-indexOfRawDetectorPointInDevice+1;
						// Example: cursor 10, latest 14 gives length 14-10+1 = 5, slots 10 to 14.
						responseAr=new float[localArrayLength];
						responseDateTimeAr=new DateTime[localArrayLength];
						Array.Copy(this.rawDataBufferList[channelIndexIn_Device].responseAr, 
							indexOfRawDetectorPointInDevice,responseAr,0
							,localArrayLength);
						Array.Copy(this.rawDataBufferList[channelIndexIn_Device].responseDateTimeAr, 
							indexOfRawDetectorPointInDevice,
							responseDateTimeAr,0
							,localArrayLength);
					}
					else
					{
						// Wrapped case. Example with bufferSize_Response 6000: cursor 5998, latest
						// 2 gives message_1 = 5999-5998+1 = 2 (slots 5998, 5999) and message_2 = 3
						// (slots 0 to 2), 5 values in order.
						int message_1_Length=
							rawDataBufferList[channelIndexIn_Device].bufferSize_Response-1
							-indexOfRawDetectorPointInDevice
							+1;
						int message_2_Length=localIndexLatestUpdated_Response_New+1;
						localArrayLength=  
                            message_1_Length
							+message_2_Length;

						responseAr=new float[localArrayLength];
						responseDateTimeAr=new DateTime[localArrayLength];

						//copy raw data
						Array.Copy(this.rawDataBufferList[channelIndexIn_Device].responseAr, 
							indexOfRawDetectorPointInDevice,responseAr
							,0
							,rawDataBufferList[channelIndexIn_Device].bufferSize_Response-1-indexOfRawDetectorPointInDevice
							+1);
						Array.Copy(this.rawDataBufferList[channelIndexIn_Device].responseDateTimeAr, 
							indexOfRawDetectorPointInDevice,
							responseDateTimeAr
							,0
							,rawDataBufferList[channelIndexIn_Device].bufferSize_Response-1-indexOfRawDetectorPointInDevice+1);
						Array.Copy(this.rawDataBufferList[channelIndexIn_Device].responseAr, 
							0,responseAr, message_1_Length,
							message_2_Length);
						Array.Copy(this.rawDataBufferList[channelIndexIn_Device].responseDateTimeAr, 
							0,
							responseDateTimeAr, message_1_Length,
							message_2_Length);
						
					}
					// The next read starts one past the copied data; latest 5999 wraps the cursor
					// to 0.
					indexOfRawDetectorPointInDevice = localIndexLatestUpdated_Response_New+1;
					
					if(indexOfRawDetectorPointInDevice
						>=rawDataBufferList[channelIndexIn_Device].bufferSize_Response)
					{
						indexOfRawDetectorPointInDevice=0;
					}

					return Get_obAr_GetAD(
						indexOfRawDetectorPointInDevice,
						responseAr, responseDateTimeAr, indexLatestUpdated_Response_Previous);

				}
			}
			catch(Exception ex)
			{
				// Appends a time-stamped exception text to a fixed log file, then returns the
				// cursors and arrays as they stood when the exception was thrown.
				string filepath;
				FileStream fileStream;
				StreamWriter sw;
				filepath = "C:\\CEO_Exception_Log_GetAD_Remotable.txt";
				
				fileStream = new FileStream(filepath, FileMode.Append, FileAccess.ReadWrite, FileShare.Read); 
				fileStream.Position = fileStream.Length;
				sw = new StreamWriter(fileStream);
				
				sw.WriteLine(System.DateTime.Now.ToString() + " --- GetAD_Remotable(...)");
				sw.WriteLine(ex.ToString());
				sw.Close();
				fileStream.Close();
				
				return Get_obAr_GetAD(indexOfRawDetectorPointInDevice, 
					responseAr, responseDateTimeAr, indexLatestUpdated_Response_Previous
					);
			}
		}

		/// <summary>
		/// Packs the reader's state into the four-slot layout that the static GetAD unpacks.
		/// </summary>
		public object[] Get_obAr_GetAD(int indexOfRawDetectorPointInDevice,
			float[] responseAr, DateTime[] responseDateTimeAr, int indexLatestUpdated_Response_Previous
			)
		{
			object[] obAr_GetAD = new object[4];
			obAr_GetAD[0]=indexOfRawDetectorPointInDevice; //ref Int32 indexOfRawDetectorPointInDevice
			obAr_GetAD[3]=indexLatestUpdated_Response_Previous;
			obAr_GetAD[1]=responseAr; // out float[] responseAr
			obAr_GetAD[2]=responseDateTimeAr; // out DateTime[] responseDateTimeAr
			
			return obAr_GetAD;
		}



		/// <summary>
		/// Polls the channel's DI ring every 200 ms and blocks the calling thread until it returns.
		/// Each time the latest DI index moves, it collects entries from its own cursor through
		/// that index (wrapping), keeps only the newest bufferSize_Di, and returns true if any
		/// collected entry has a change flag of 1. With no change, it signals
		/// finished_ExitWaitedTriggerCallBack and returns false when this object's parent_randomID
		/// and trigerCallBack_randomID equal the arguments. Both checks run only after new DI data
		/// appears.
		/// </summary>
		public bool WaitedTriggerCallBack(int channelIndexIn_Device, int parent_randomID, int trigerCallBack_randomID)
		{
			ArrayList diArList=new ArrayList();
			ArrayList isChangedDiArList=new ArrayList();
			
			int compare_LatestIndexToUpdated_Di=-1;
			int latestIndexToUpdated_Di=-1;

			while(true)
			{
				Thread.Sleep(200);
				int localStartIndex_Device_GetDI = 
					rawDataBufferList[channelIndexIn_Device].IndexLatestUpdated_Di;

				// First pass only records the starting index as a baseline; nothing before it is
				// examined.
				if(compare_LatestIndexToUpdated_Di==-1)
				{
					compare_LatestIndexToUpdated_Di=localStartIndex_Device_GetDI;
					latestIndexToUpdated_Di=localStartIndex_Device_GetDI;
				}
				else if(localStartIndex_Device_GetDI!=latestIndexToUpdated_Di)
				{
					latestIndexToUpdated_Di=
						localStartIndex_Device_GetDI;
					int localArrayLength = 0;
					// When the cursor equals the new latest index nothing is collected yet; that
					// slot is picked up on the next move because the cursor stays put.
					if(compare_LatestIndexToUpdated_Di!=localStartIndex_Device_GetDI)
					{
						if(compare_LatestIndexToUpdated_Di
							<localStartIndex_Device_GetDI)
						{
							localArrayLength = 
								latestIndexToUpdated_Di
								-compare_LatestIndexToUpdated_Di
								+1;
							for(int i=
								compare_LatestIndexToUpdated_Di;
								i<compare_LatestIndexToUpdated_Di+localArrayLength;
								i++)
							{
								diArList.Add
									(rawDataBufferList[channelIndexIn_Device].diAr[i]);
								isChangedDiArList.Add
									(rawDataBufferList[channelIndexIn_Device].diAr_Changed[i]);
							}
						}
						else
						{
							// Example with bufferSize_Di 2000: cursor 1999, latest 1 gives
							// message_1 = 1999-1999+1 = 1 and message_2 = 2, three entries.
							int maxIndex_diAr=rawDataBufferList[channelIndexIn_Device].bufferSize_Di-1;
							int message_1_Length=
								maxIndex_diAr
								-compare_LatestIndexToUpdated_Di
								+1;
							int message_2_Length=latestIndexToUpdated_Di+1;
							localArrayLength=  
								message_1_Length
								+message_2_Length;
                           
							for(int i=compare_LatestIndexToUpdated_Di;
								i<compare_LatestIndexToUpdated_Di+message_1_Length;
								i++)
							{
								diArList.Add(rawDataBufferList[channelIndexIn_Device].diAr[i]);
								isChangedDiArList.Add(rawDataBufferList[channelIndexIn_Device].diAr_Changed[i]);
							}
							for(int i=0;i<message_2_Length;i++)
							{
								diArList.Add(rawDataBufferList[channelIndexIn_Device].diAr[i]);
								isChangedDiArList.Add(rawDataBufferList[channelIndexIn_Device].diAr_Changed[i]);
							}
						}
						compare_LatestIndexToUpdated_Di=
							latestIndexToUpdated_Di+1;
						if(compare_LatestIndexToUpdated_Di
							>=rawDataBufferList[channelIndexIn_Device].bufferSize_Di)
						{
							compare_LatestIndexToUpdated_Di=0;
						}
						// Trims the oldest entries so the lists never exceed one buffer's worth
						// during a long wait.
						if(diArList.Count>rawDataBufferList[channelIndexIn_Device].bufferSize_Di)
						{
							diArList.RemoveRange(0, diArList.Count-rawDataBufferList[channelIndexIn_Device].bufferSize_Di);
							isChangedDiArList.RemoveRange(0, isChangedDiArList.Count-rawDataBufferList[channelIndexIn_Device].bufferSize_Di);

						}

						// Stops at the first flag of 1 found from the end; a single flagged entry
						// is enough. Each element is unboxed as int.
						int changedDiCount=0;
						for(int i=isChangedDiArList.Count-1; i>=0; i--)
						{
							if((int)isChangedDiArList[i]==1)
							{
								changedDiCount++;
								break;
							}
						}
						if(changedDiCount>0)
						{
							break;
						}
						else if(
							this.parent_randomID==parent_randomID &&
							this.trigerCallBack_randomID==trigerCallBack_randomID
							)
						{
							finished_ExitWaitedTriggerCallBack.Set();
							return false;
						}
					}
				}
			}

			return true;
		}

		/// <summary>
		/// Reads the whole DI port and extracts one channel's state from it.
		/// </summary>
		public override int GetDI(int channelIndexIn_Device)
		{
			int localDIState=MP411_DI(hDevice);
			return Device.GetDinState(localDIState, channelIndexIn_Device);
		}

		/// <summary>
		/// One port read serves all channels, so every state comes from the same sample.
		/// </summary>
		public override int[] GetDI_Port()
		{
			int[] diStates=new int[AvailableChannels_DI];
			int diPortState = MP411_DI(this.hDevice);
			for(int i=0; i<AvailableChannels_DI; i++)
			{
				diStates[i] = Device.GetDinState(diPortState, i);
			}
			return diStates;
		}

		/// <summary>
		/// Updates the shared dOutStates copy, then writes the whole port, so the other channels
		/// keep their recorded states. A DLL return of 0 means success.
		/// </summary>
		public bool DO(int channelIndexIn_Device, enum_DOState dOState)
		{
			if(dOState==enum_DOState.High)
			{
				dOutStates[channelIndexIn_Device]=1;
			}
			else
			{
				dOutStates[channelIndexIn_Device]=0;
			}
			int localDOReturnState=MP411_DO(hDevice, GetDoutState_Port(dOutStates));
			if(localDOReturnState==0)
			{
				return true;
			}
			return false;

		}


		public int GetDI_PortState()
		{
			return MP411_DI(hDevice);
		}

		/// <summary>
		/// hDevice is cleared before the shutdown steps, so IsDeviceValid reports false from then
		/// on and a second DisConnect does nothing; the saved local handle is used to stop running,
		/// zero both DA outputs and close.
		/// </summary>
		public void DisConnect()
		{
			if(hDevice!=-1)
			{
				int localHDevice = hDevice;
				hDevice = -1;
				StopToRun();
				//DA register 0
				MP411_DA_Data(localHDevice, 0, 	this.CalcDAData(0, 0)); 
				//DA register 1
				MP411_DA_Data(localHDevice, 1, 	this.CalcDAData(1, 0)); 
				MP411_CloseDevice(localHDevice);
			}
		}
  
		/// <summary>
		/// isNotAskedToStop signalled means running is allowed; WaitOne(0) tests it without
		/// blocking. Resetting it asks for a stop, then the call blocks until
		/// isNotRunning_startToRun is signalled. If a stop was already requested, it returns
		/// without waiting.
		/// </summary>
		public void StopToRun()
		{
			if(this.isNotAskedToStop!=null)
			{
				if(this.isNotAskedToStop.WaitOne(0, true))
				{
					//Stop analog
					this.isNotAskedToStop.Reset();
					this.isNotRunning_startToRun.WaitOne();
				}
			}
		}

		/// <summary>
		/// GetDeviceTaskNames exposes these member names as strings.
		/// </summary>
		public enum enum_DeviceTaskNames
		{
			Start,
			Stop
		} 		
		/// <summary>
		/// Get_enum_SubType_MP411 matches stored strings against these names, so renaming a member
		/// changes which stored value it matches.
		/// </summary>
		public enum enum_SubType
		{ 
			CE_Control_60KV, CE_Control_30KV, ch8_5V, ch16_10V
		}
	}
}







namespace ProTitration
{
	/// <summary>
	/// List of per-channel buffers that raises ListChanged events. Inserted RawDataBuffer items get
	/// this list as OwnerList, so their index changes come back as ItemChanged events carrying
	/// their position.
	/// </summary>
	[Serializable] 
	public class RawDataBufferList :  CC_CollectionBase,
								 DevExpress.Data.IXtraListNotify
	{	
		private System.ComponentModel.ListChangedEventHandler ListChangedHandler;

		

		public RawDataBufferList(object parent):base(parent)
		{}

		/// <summary>
		/// Values that are not RawDataBuffer are stored but get no OwnerList link.
		/// </summary>
		protected override void OnInsertComplete(int index, Object value) 
		{
			base.OnInsertComplete(index, value);
			RawDataBuffer rawDataBuffer = value as RawDataBuffer;
			if (rawDataBuffer != null)
				rawDataBuffer.OwnerList = this;
			OnRecordChanged(new System.ComponentModel.ListChangedEventArgs(System.ComponentModel.ListChangedType.ItemAdded, index));
			MemberModified = true;
		}
		
		protected override void OnRemoveComplete(int index, Object value) 
		{
			base.OnRemoveComplete(index, value);
			OnRecordChanged(new System.ComponentModel.ListChangedEventArgs(System.ComponentModel.ListChangedType.ItemDeleted, index));
			MemberModified = true;
		}

		protected internal void OnRecordChanged(System.ComponentModel.ListChangedEventArgs e)
		{
			if(ListChangedHandler != null)
				ListChangedHandler(this, e);
		}

		/// <summary>
		/// Explicit accessors over a private delegate let OnRecordChanged raise the event from this
		/// class and from the buffers.
		/// </summary>
		public event System.ComponentModel.ListChangedEventHandler ListChanged
		{
			add
			{
				ListChangedHandler += value;
			}
			remove
			{
				ListChangedHandler -= value;
			}
		}
      
      /// <summary>
      /// MemberModified is set here and again by OnInsertComplete.
      /// </summary>
      public int Add(RawDataBuffer rawDataBuffer)
      {
         MemberModified = true;
         return List.Add(rawDataBuffer);
      }

      public bool Contains(RawDataBuffer rawDataBuffer)
      {
         return List.Contains(rawDataBuffer);
      } 

      public void Remove(RawDataBuffer rawDataBuffer) 
      {
         List.Remove(rawDataBuffer);
         MemberModified = true;
      }

      public void Clear()
      {
         List.Clear();
         MemberModified = true;
      }

	  public void Insert(int index, RawDataBuffer rawDataBuffer)
      {
         List.Insert(index, rawDataBuffer);
         MemberModified = true;
      }

      public int IndexOf(object value)
      {
         return List.IndexOf(value);
      }

		public RawDataBuffer this[int index] 
		{
			get {
				return (RawDataBuffer)List[index];
			}
			set {
				this.List[index] = value;
			}
		}
      
      /// <summary>
      /// Returns null for the last item or one not in the list.
      /// </summary>
      public RawDataBuffer NextRawDataBuffer(RawDataBuffer rawDataBuffer)
      {
         int i=IndexOf(rawDataBuffer);
         if (i < 0 || i + 1 >= Count)
            return null;
         else
            return this[i + 1];
      }

      /// <summary>
      /// An item not in the list gives IndexOf -1, so i-1 is negative and null comes back, as for
      /// the first item.
      /// </summary>
      public RawDataBuffer PreviousRawDataBuffer(RawDataBuffer rawDataBuffer)
      {
         int i=IndexOf(rawDataBuffer);
         if (i - 1 < 0)
            return null;
         else
            return this[i - 1];
      }
	}
}



namespace ProTitration
{
	/// <summary>
	/// Holds two fixed-size ring buffers for one channel: response values with timestamps, and DI
	/// states with change flags. Each latest-index field points at the most recently written slot,
	/// and readers keep their own cursors. If filled every 100 ms, 6000 response slots span 600
	/// seconds and 2000 DI slots span 200 seconds.
	/// </summary>
	[Serializable] 
	public class RawDataBuffer : MBRObj
	{  
		public DateTime dateTimeLatestUpdated_Di;

		/// <summary>
		/// The arrays are sized from these fields in the constructor, so changing them later does
		/// not resize the arrays and breaks the wrap arithmetic.
		/// </summary>
		public int bufferSize_Response=6000;
		public float[] responseAr=null;
		public DateTime[] responseDateTimeAr=null;
		public int indexLatestUpdated_Response=0;
		public int dataInterval_Response=100;//100msec = 0.1 second

		public int bufferSize_Di=2000;
		public int[] diAr=null;
		public int[] diAr_Changed=null;
		public int dataInterval_Di=100;//100msec = 0.1 second
		public int indexLatestUpdated_Di=0;

		//MBR
		private RawDataBufferList ownerList=null;

		public RawDataBuffer(object parent):base(parent)
		{
			responseAr=new float[this.bufferSize_Response];
			responseDateTimeAr=new DateTime[this.bufferSize_Response];

			diAr=new int[this.bufferSize_Di];
			diAr_Changed=new int[this.bufferSize_Di];
		}	
     
		internal	 RawDataBufferList OwnerList
		{
			get 
			{
				return ownerList;
			}
			set 
			{
				ownerList = value;
			}
		} 
		
		/// <summary>
		/// Writing the same value is ignored, so listeners only hear real advances.
		/// </summary>
		public int IndexLatestUpdated_Response
		{
			set
			{   
				if(this.IndexLatestUpdated_Response==value)	return;

				this.indexLatestUpdated_Response = value;
				OnRecordChanged();
				this.MemberModified = true;
			}
			get
			{
				return indexLatestUpdated_Response;
			}
		}

		/// <summary>
		/// Slot the next response sample would occupy; latest 5999 gives 0.
		/// </summary>
		public int NextIndexToUpdated_Response
		{
			get
			{
				int localNextIndex = IndexLatestUpdated_Response;
				localNextIndex ++;
				if(localNextIndex >= bufferSize_Response)
				{
					localNextIndex = 0;
				}
				return localNextIndex;
			}
		}

		public int IndexLatestUpdated_Di
		{
			set
			{   
				if(this.IndexLatestUpdated_Di==value)	return;

				this.indexLatestUpdated_Di = value;
				OnRecordChanged();
				this.MemberModified = true;
			}
			get
			{
				return indexLatestUpdated_Di;
			}
		}
		public int NextIndexToUpdated_Di
		{
			get
			{
				int localNextIndex=IndexLatestUpdated_Di;
				localNextIndex++;
				if(localNextIndex >= bufferSize_Di)
				{
					localNextIndex = 0;
				}
				return localNextIndex;
			}
		}

		/// <summary>
		/// Does nothing while the buffer belongs to no list.
		/// </summary>
		public void OnRecordChanged()
      {
         if (this.OwnerList != null)
            this.OwnerList.OnRecordChanged(new System.ComponentModel.ListChangedEventArgs(System.ComponentModel.ListChangedType.ItemChanged, this.OwnerList.IndexOf(this)));
      }

   }

}
