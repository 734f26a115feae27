/*
 * Sets one digital output channel of a device to a requested level as soon as it is constructed
 * and, for a timed pulse, flips that channel back after a delay. The constructor picks the MP9401
 * or MP401 output call by deviceType. Unless the period text is "Remain", it then starts a
 * one-shot timer whose Elapsed handler writes the opposite level to the same channel. Device.DO
 * creates one handler for each request.
 */
using System;

namespace ProTitration
{
    /// <summary>
    /// As this Class might change its status by caller by caller (you know MarshalByRefObject), we need to make process to instantiate this object
    /// separately. i.e) See PeakListTimedChecker()/DeviceMonitor Window/ DetectorWindow
    /// Considering this, DOHandler class is designed.
    /// </summary>
    [Serializable]
    public class DOHandler : MarshalByRefObject
    {
        public Device device;
        public int channelIndexIn_Device;
        public Device.enum_DOState dOState;

        public ObjectTimer period_Timer;

        public DOHandler(Device device, int channelIndexIn_Device, Device.enum_DOState dOState, string period)
        {
            this.device = null;
            period_Timer = null;

            this.device = device;
            this.channelIndexIn_Device = channelIndexIn_Device;
            this.dOState = dOState;


            // Device types other than MP9401 and MP401 get no write here, yet the timer below is
            // still started for them.
            switch (device.deviceType)
            {
                case Device.enum_DeviceType.MP9401:
                    ((MP9401)device).DO(channelIndexIn_Device, dOState);
                    break;
                case Device.enum_DeviceType.MP401:
                    ((MP401)device).DO(channelIndexIn_Device, dOState);
                    break;
            }

            if (period != Device.enum_DOType.Remain.ToString()) // if remain, no timer to reset the status.
            {
                period_Timer = new ObjectTimer(1000 * Convert.ToDouble(period), this);
                // With AutoReset false the timer fires once, so the channel is flipped back a
                // single time.
                period_Timer.AutoReset = false;
                period_Timer.Elapsed += new System.Timers.ElapsedEventHandler(OnTimedEvent_period_Timer);
                period_Timer.Enabled = true;
            }
            return;
        }

        public void OnTimedEvent_period_Timer(object source, System.Timers.ElapsedEventArgs e)
        {
            // The opposite level starts as High and becomes Low only when the stored level was
            // High, so Low flips to High and High flips to Low.
            Device.enum_DOState oppsite_dOState = Device.enum_DOState.High;
            if (dOState == Device.enum_DOState.High)
                oppsite_dOState = Device.enum_DOState.Low;

            switch (device.deviceType)
            {
                case Device.enum_DeviceType.MP9401:
                    ((MP9401)device).DO(channelIndexIn_Device, oppsite_dOState);
                    break;
                case Device.enum_DeviceType.MP401:
                    ((MP401)device).DO(channelIndexIn_Device, oppsite_dOState);
                    break;
                default:
                    break;
            }
            return;
        }
    }
}
