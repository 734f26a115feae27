/*
 * Drives a six-channel acquisition board through native calls into mp401.dll. It can probe whether
 * a board at an interface position answers and calibrates, keep one open handle, and read analog
 * and digital inputs or write digital and analog outputs through that handle. The constructor
 * sizes per-channel sampling-rate, gain and raw-data lists from the saved Used_Device settings,
 * then calls TryToConnect. TryToConnect sets device_Exist and notTryToConnect so IsDeviceValid can
 * wait for the connect result. An hDevice of -1 marks that no board is open, and DA_Volt also
 * refreshes each calibration entry's latest flow rate.
 */
using System;
using System.Windows.Forms;
using System.Runtime.Serialization;
using System.IO;
using System.Threading;
using DevExpress;
using DevExpress.Utils;
using DevExpress.Data;
using DevExpress.XtraEditors;
using DevExpress.XtraGrid.Views.Grid;
using DevExpress.XtraBars;
using DevExpress.XtraVerticalGrid;
using ProTitration;

namespace ProTitration
{
	public class MP401 : Device
	{
		public enum enum_SubType { ch6_24bit }
		/// <summary>
		/// Any string, including null or an unknown name, yields ch6_24bit, since it is the enum's
		/// only member.
		/// </summary>
		public static MP401.enum_SubType Get_enum_SubType_MP401(string subType)
		{
			if (subType == MP401.enum_SubType.ch6_24bit.ToString()) return MP401.enum_SubType.ch6_24bit;
			return MP401.enum_SubType.ch6_24bit;
		}


		/// <summary>
		/// Each entry point uses StdCall, and the callers below treat a return of 0 as success and
		/// an open handle of -1 as failure.
		/// </summary>
		[System.Runtime.InteropServices.DllImport("mp401.dll", CallingConvention = System.Runtime.InteropServices.CallingConvention.StdCall)]
		public static extern int MP401_OpenDevice(int dev_num);
		[System.Runtime.InteropServices.DllImport("mp401.dll", CallingConvention = System.Runtime.InteropServices.CallingConvention.StdCall)]
		public static extern int MP401_CloseDevice(int hDevice);
		[System.Runtime.InteropServices.DllImport("mp401.dll", CallingConvention = System.Runtime.InteropServices.CallingConvention.StdCall)]
		public static extern int MP401_Info(int hDevice, System.Text.StringBuilder modle);
		[System.Runtime.InteropServices.DllImport("mp401.dll", CallingConvention = System.Runtime.InteropServices.CallingConvention.StdCall)]
		public static extern int MP401_ADSET(int hDevice, int channel, int gain, int speed);
		[System.Runtime.InteropServices.DllImport("mp401.dll", CallingConvention = System.Runtime.InteropServices.CallingConvention.StdCall)]
		public static extern int MP401_CAL(int hDevice);
		[System.Runtime.InteropServices.DllImport("mp401.dll", CallingConvention = System.Runtime.InteropServices.CallingConvention.StdCall)]
		public static extern int MP401_CALPOLL(int hDevice);
		[System.Runtime.InteropServices.DllImport("mp401.dll", CallingConvention = System.Runtime.InteropServices.CallingConvention.StdCall)]
		public static extern int MP401_ADDELAY(int hDevice);
		[System.Runtime.InteropServices.DllImport("mp401.dll", CallingConvention = System.Runtime.InteropServices.CallingConvention.StdCall)]
		public static extern int MP401_ADRUN(int hDevice);


		[System.Runtime.InteropServices.DllImport("mp401.dll", CallingConvention = System.Runtime.InteropServices.CallingConvention.StdCall)]
		public static extern int MP401_ADREAD(int hDevice, [System.Runtime.InteropServices.Out()]int[] addata);
		[System.Runtime.InteropServices.DllImport("mp401.dll", CallingConvention = System.Runtime.InteropServices.CallingConvention.StdCall)]
		public static extern int MP401_DI(int hDevice);
		[System.Runtime.InteropServices.DllImport("mp401.dll", CallingConvention = System.Runtime.InteropServices.CallingConvention.StdCall)]
		public static extern int MP401_DO(int hDevice, int dodata);
		[System.Runtime.InteropServices.DllImport("mp401.dll", CallingConvention = System.Runtime.InteropServices.CallingConvention.StdCall)]
		public static extern int MP401_DA(int hDevice, int channel, int dadata);

		/// <summary>
		/// Opens a temporary handle and returns true only when the open succeeds, the model string
		/// lacks "MP9401", channel 0 setup returns 0 and calibration ends within 20 polls; every
		/// path after a successful open closes the handle.
		/// </summary>
		public static bool ExistanceAndAvailable(int pCInterfacePos)
		{
			int hDevice_temp = MP401_OpenDevice(pCInterfacePos);
			if (hDevice_temp == -1) return false;
			// modle is a buffer that the call fills with the board's model string.
			System.Text.StringBuilder modle = new System.Text.StringBuilder(256);
			MP401_Info(hDevice_temp, modle);
			if (modle.ToString().IndexOf("MP9401") > -1) { MP401_CloseDevice(hDevice_temp); return false; }
			int result = MP401_ADSET(hDevice_temp, 0, 0, 1);
			if (result != 0) { MP401_CloseDevice(hDevice_temp); return false; }
			MP401_CAL(hDevice_temp);
			result = -1;
			// Each poll is followed by a 100 ms sleep, so calibration gets about 2 seconds; a poll
			// returning 0 ends the loop after its sleep.
			for (int tries = 0; tries < 20; tries++)
			{
				result = MP401_CALPOLL(hDevice_temp);
				System.Threading.Thread.Sleep(100);
				if (result == 0) break;
			}
			if (result != 0)
			{
				MP401_CloseDevice(hDevice_temp); return false;
			}
			MP401_CloseDevice(hDevice_temp);
			return true;
		}

		public enum enum_DeviceTaskNames { Start, Stop }

		public RemotableFloatList samplingRateList = null;
		public RemotableFloatList gainList = null;
		public Thread startToCheck_ProcessProgressing_Device_ExistanceCheck = null;
		public ManualResetEvent notchecking_Device_Existance = new ManualResetEvent(true);
		public Thread startToConnect = null;
		/// <summary>
		/// Reset while TryToConnect runs and set again on each of its exits, so IsDeviceValid can
		/// wait for a connect in progress.
		/// </summary>
		public ManualResetEvent notTryToConnect = new ManualResetEvent(true);

		public MP401(Object parent, Used_Device used_Device)
			: base(parent)
		{
			this.deviceType = enum_DeviceType.MP401;
			this.SubType = used_Device.subType;
			SetSubTypeData(used_Device);
			this.PCInterfacePos = used_Device.PCInterfacePos;
			this.samplingRateList = new RemotableFloatList(this);
			// Channels without a saved rate get 80; with 6 channels and 4 saved rates, channels 4
			// and 5 take 80, and saved entries past the sixth are ignored.
			for (int channel = 0; channel < this.availableChannels; channel++)
			{
				if (channel < used_Device.samplingRateList.Count)
					this.samplingRateList.Add(new RemotableFloat(this.samplingRateList, used_Device.samplingRateList[channel].floatValue));
				else this.samplingRateList.Add(new RemotableFloat(this.samplingRateList, 80.0f));
			}
			this.gainList = new RemotableFloatList(this);
			// Channels without a saved gain get 1.0, filled the same way as the rates.
			for (int channel = 0; channel < this.availableChannels; channel++)
			{
				if (channel < used_Device.gainList.Count)
					this.gainList.Add(new RemotableFloat(this.gainList, used_Device.gainList[channel].floatValue));
				else this.gainList.Add(new RemotableFloat(this.gainList, 1.0f));
			}
			for (int channel = 0; channel < this.availableChannels; channel++) this.rawDataBufferList.Add(new RawDataBuffer(this.rawDataBufferList));

			// Connecting here makes construction wait through up to about 2 seconds of calibration
			// polling when a board opens.
			TryToConnect();
		}
		public void TryToConnect()
		{
			// Reset before any check so waiters block until this attempt ends.
			this.notTryToConnect.Reset();
			// An open handle is kept and only marks the device present, so repeated calls do not
			// reopen the board.
			if (this.hDevice != -1)
			{
				this.notTryToConnect.Set();
				this.device_Exist.Set();
				return;
			}
			this.hDevice = MP401_OpenDevice(this.pCInterfacePos);
			if (this.hDevice == -1)
			{
				this.notTryToConnect.Set();
				this.device_Exist.Reset();
				return;
			}
			// Outputs are put in a known state before calibration: cleared dOutStates are written
			// to the port and both analog channels get speed 0.
			ClearDOutStates_ProTitration_1(this.dOutStates);
			MP401_DO(this.hDevice, this.GetDoutState_Port(this.dOutStates));
			MP401.DA_Volt(this, this.hDevice, 0, 0.0f);
			MP401.DA_Volt(this, this.hDevice, 1, 0.0f);
			MP401_ADSET(this.hDevice, 0, 0, 1);
			MP401_CAL(this.hDevice);
			int nResult = -1;
			for (int tries = 0; tries < 20; tries++)
			{
				nResult = MP401_CALPOLL(this.hDevice);
				System.Threading.Thread.Sleep(100);
				if (nResult == 0) break;
			}
			// When calibration never reports 0, the device is marked absent.
			if (nResult != 0)
			{
				// The handle is closed, so a later connect can open the board again.
				MP401_CloseDevice(this.hDevice);
				this.hDevice = -1;
				this.notTryToConnect.Set();
				this.device_Exist.Reset();
				return;
			}
			this.device_Exist.Set();
			this.notTryToConnect.Set();
		}

		public void SetSubTypeData(Used_Device used_Device)
		{
			// The single subtype has six analog channels, while the digital counts come from the
			// saved settings.
			this.availableChannels = 6;
			this.availableChannels_DI = used_Device.availableChannels_DI;
			this.availableChannels_DO = used_Device.availableChannels_DO;
		}

		~MP401()
		{
			// Finalized only once no run uses the board, and its events may be finalized already:
			// waiting on them here throws on the finalizer thread, so only the board is closed.
			if (this.hDevice != -1)
				MP401_CloseDevice(this.hDevice);
		}
		public static bool GetDefault_Auto_DoPeakIdentification()
		{
			return true;
		}
		/// <summary>
		/// Both methods write and read nothing for this class.
		/// </summary>
		public virtual void Serialize(System.IO.Stream stream, System.Runtime.Serialization.IFormatter formatter)//Serialize
		{
		}
		public virtual void DeSerialize(string fileFolder, System.IO.Stream stream, System.Runtime.Serialization.IFormatter formatter, ModiLogList serializeLogList)//DeSerialize
		{
		}

		public static string[] GetDeviceTaskNames()
		{
			return Enum.GetNames(typeof(enum_DeviceTaskNames));
		}

		public override bool IsDeviceValid()
		{
			// Waits up to 5 seconds for a running connect; a timeout returns false even when a
			// handle is open.
			if (this.notTryToConnect.WaitOne(5000, true))  ///연결이 되어있으면 true
			{
				if (this.hDevice != -1) return true;
				return false;
			}
			return false;
		}
		public static void DA_Volt(Device device, int hDevice, int channel, float titrationMoterSpeed)
		{
			//channel은 0,1로 구별 0:titration, 1:fan관련된

			float voltage = 5.0f * titrationMoterSpeed / 100.0f;
			MP401_DA(hDevice, channel, (int)((voltage / 10.0) * 4095.0));
			// A null device or one not placed in a list only sets the output, and no flow rates
			// change.
			if (device != null && device.IndexInList != -1)
			{
				MainForm mainForm = (MainForm)device.Get_ParentObject("MainForm");
				if (mainForm != null)
				{
					Used_Device used_Device = mainForm.used_DeviceList[device.IndexInList];
					// The one motor feeds every AD channel, so each channel's entry takes its own
					// flow rate at the speed set.
					for (int i = 0; i < used_Device.calibrationDataList.Count; i++)
					{
						used_Device.calibrationDataList[i].flowRate_Latest = used_Device.calibrationDataList[i].GetFlowRate(titrationMoterSpeed);
					}
				}
			}
		}
		public float GetAD(int channelIndexIn_Device)
		{
			float ad_result = 0;
			// The mutex keeps one select-run-read sequence at a time; if it is not taken within 3
			// seconds, 0 is returned without touching the board.
			if (this.tobeExclusivelyUsed.WaitOne(3000, true))
			{
				MP401_ADSET(hDevice, channelIndexIn_Device, 0, 1);
				MP401_ADDELAY(hDevice);
				MP401_ADRUN(hDevice);
				int count = 0;
				int[] ad = new int[7];
				// Reads every 50 ms for up to 41 tries, about 2 seconds; if no read returns 0, the
				// result stays 0.
				do
				{
					System.Threading.Thread.Sleep(50);
					if (MP401_ADREAD(hDevice, ad) == 0)
					{
						// The raw value is centered on 8388608: raw 12582912 gives
						// (4194304*5)/8388608*1000 = 2500, and raw 0 gives -5000.
						ad_result = (float)((ad[0] - 8388608) * 5.0) / 8388608.0f * 1000.0f;
						break;
					}
					count++;
				} while (count <= 40);
				// Released only inside the branch where the wait succeeded, since a thread must
				// own a mutex to release it.
				this.tobeExclusivelyUsed.ReleaseMutex();
			}
			
			// The time stamp is written even when the lock timed out or no reading arrived.
			MainForm mainForm = (MainForm)this.Get_ParentObject("MainForm");
			if (mainForm != null)
			{
				Used_Device currentUsed_Device = mainForm.used_DeviceList[this.IndexInList];
				currentUsed_Device.calibrationDataList[channelIndexIn_Device].dateTimeGetAD_Latest = DateTime.Now;
			}
			return ad_result;
		}
		public override int GetDI(int channelIndexIn_Device)
		{
			// The whole port is read on each call, and GetDinState picks this channel from it.
			int readData = MP401_DI(hDevice);
			return GetDinState(readData, channelIndexIn_Device);
		}
		public override int[] GetDI_Port()
		{
			int[] state = new int[this.AvailableChannels_DI];
			// One port read serves all channels, so the returned states come from the same
			// instant.
			int readData = MP401_DI(hDevice);
			for (int channel = 0; channel < this.AvailableChannels_DI; channel++)
				state[channel] = GetDinState(readData, channel);
			return state;
		}
		public bool DO(int channelIndexIn_Device, enum_DOState dOState)
		{
			// The cached dOutStates array is changed first, and the whole port is then written
			// from it, so other outputs keep their cached levels.
			if (dOState == enum_DOState.High) this.dOutStates[channelIndexIn_Device] = 1;
			else this.dOutStates[channelIndexIn_Device] = 0;
			int result = MP401_DO(hDevice, this.GetDoutState_Port(this.dOutStates));
			if (result == 0) return true;
			return false;
		}
		public int GetDI_PortState()
		{
			// Returns the raw port word, without splitting it into channels.
			return MP401_DI(hDevice);
		}
		public void DisConnect()
		{
			if (this.hDevice != -1)
			{
				// The run thread is stopped before the handle is closed and set to -1.
				StopToRun();
				MP401_CloseDevice(this.hDevice);
				this.hDevice = -1;
			}
		}
		public void StopToRun()
		{
			// A zero-timeout test: if isNotAskedToStop is null or already reset, this returns at
			// once without waiting.
			if (this.isNotAskedToStop != null && this.isNotAskedToStop.WaitOne(0, true))
			{
				this.isNotAskedToStop.Reset();//run쓰레드에서 wait로 넘어가도록 한다.
				// This wait has no timeout, so the caller blocks until the run thread signals that
				// it has stopped.
				isNotRunning_startToRun.WaitOne();   //쓰레드가 멈출 때 까지 기다린다.
			}
		}
	}
}
