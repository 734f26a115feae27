using System;

namespace ProTitration
{
	/// <summary>
	/// Constants of the MP401 digital outputs as DetectorDataList writes them into dOutStates.
	/// The relay lines are active low, as in MainForm's own writes: LOW (1) lowers the electrode
	/// (Ch1), stirs (Ch2) and rinses (Ch3); HIGH (0) on Ch0 runs the motor.
	/// </summary>
	public class DeviceConstant
	{
		// Digital output lines, used as indexes into dOutStates.
		public enum DeviceChannel1D_MP401
		{
			Ch0 = 0,
			Ch1 = 1,
			Ch2 = 2,
			Ch3 = 3
		}

		// Value stored into dOutStates; DeviceList.GetDoutState_Port sets the bit of every 1.
		public enum DioDevice_DOUT_State
		{
			HIGH = 0,
			LOW = 1
		}
	} // class DeviceConstant
} // namespace ProTitration
