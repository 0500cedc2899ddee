/*
 * Wraps a delegate as a communication-mode extension labelled for Flex. SwitchMode just runs the
 * delegate, which MultiAdapterIoLinkApi supplies as its SwitchToFlex method.
 */
using System;
using Ralrarex.Common.MultiAdapter;

namespace Ralrarex.Plugins.Devices.MultiAdapter
{
    public class SwitchToFlexModeExtension : ISwitchCommunicationModeExtension
    {
        private readonly Action _switchToFlex;

        public SwitchToFlexModeExtension(Action switchToFlex)
        {
            _switchToFlex = switchToFlex;
        }

        public string DisplayName => "Switch to Flex";
        public string IconResourceKey => "GFlex";

        public void SwitchMode()
        {
            _switchToFlex.Invoke();
        }
    }
}
