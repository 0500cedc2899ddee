/*
 * Device extension offering a mode switch with its button label and icon key.
 */
using Ralrarex.Common.Interfaces;

namespace Ralrarex.Plugins.Devices.MultiAdapter;

public interface ISwitchCommunicationModeExtension : IApiExtension
{
    string DisplayName { get; }
    string IconResourceKey { get; }

    void SwitchMode();
}
