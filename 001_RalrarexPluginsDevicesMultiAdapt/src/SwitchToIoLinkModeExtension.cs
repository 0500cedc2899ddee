/*
 * Wraps a delegate as a communication-mode extension labelled for IO-Link. SwitchMode runs
 * whatever delegate was passed to the constructor and stored in _switchToFlex.
 */
using System;
using Ralrarex.Common.MultiAdapter;

namespace Ralrarex.Plugins.Devices.MultiAdapter
{
    public class SwitchToIoLinkModeExtension : ISwitchCommunicationModeExtension
    {
        private readonly Action _switchToFlex;

        public SwitchToIoLinkModeExtension(Action switchToFlex)
        {
            _switchToFlex = switchToFlex;
        }

        public string DisplayName => "Switch to IO-Link";
        public string IconResourceKey => "GIoLink";

        public void SwitchMode()
        {
            _switchToFlex.Invoke();
        }
    }
}
