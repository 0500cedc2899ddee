/*
 * Holds serializable COM-port pair parameters extended with an integer protocol value.
 */
using System;
using Ralrarex.Common.Devices;

namespace Ralrarex.Plugins.Devices.MultiAdapter
{
    [Serializable]
    public class MultiAdapterDeviceConnectionParameters : CompositeUsbComPortParameters
    {
        public int Protocol { get; set; }

        /// <summary>
        /// Cloning builds a new instance of this derived type, so the copy keeps both ports and
        /// Protocol.
        /// </summary>
        public override object Clone()
        {
            return new MultiAdapterDeviceConnectionParameters
            {
                ComPort1 = ComPort1,
                ComPort2 = ComPort2,
                Protocol = Protocol
            };
        }
    }
}
