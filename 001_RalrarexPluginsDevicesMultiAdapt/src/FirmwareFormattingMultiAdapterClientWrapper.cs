/*
 * Wraps an IMultiAdapterClient and forwards every call to it unchanged, except
 * ReadSoftwareVersion. That result is reduced to a plain dot-separated number string before it is
 * returned. Disposing the wrapper disposes the inner client.
 */
using System;
using System.Linq;
using Lorsavo.MultiAdapter.MultiAdapterClientLibrary;

namespace Ralrarex.Plugins.Devices.MultiAdapter
{
    public class FirmwareFormattingMultiAdapterClientWrapper : IMultiAdapterClient
    {
        private readonly IMultiAdapterClient _client;

        public FirmwareFormattingMultiAdapterClientWrapper(IMultiAdapterClient client)
        {
            _client = client;
        }

        public void Dispose()
        {
            _client.Dispose();
        }

        public string ReadProductName()
        {
            return _client.ReadProductName();
        }

        public string ReadSoftwareVersion()
        {
            return CleanUpVersionString(_client.ReadSoftwareVersion());
        }

        public string ReadSerialNumber()
        {
            return _client.ReadSerialNumber();
        }

        public string ReadUniqueIdentifier()
        {
            return _client.ReadUniqueIdentifier();
        }

        public void SetCommunicationMode(CommunicationMode communicationMode)
        {
            _client.SetCommunicationMode(communicationMode);
        }

        public CommunicationMode GetCommunicationMode()
        {
            return _client.GetCommunicationMode();
        }

        public void ConfigureFlex(bool rxInvert, bool txInvert, FlexTxAmplitude txAmplitude, byte rxThreshold, FlexGndPin gndPin, ushort transientPeriodMs, ushort rxSuppressionUs, bool idleCurrentRefHigh = false)
        {
            _client.ConfigureFlex(rxInvert, txInvert, txAmplitude, rxThreshold, gndPin, transientPeriodMs, rxSuppressionUs, idleCurrentRefHigh);
        }

        public void SetFlexSupply(ushort txIdleMv)
        {
            _client.SetFlexSupply(txIdleMv);
        }

        public void ConfigureSingleWire(SingleWireOutputPin outputPin, SingleWirePullResistor pullResistor, bool invertCommunicationLine)
        {
            _client.ConfigureSingleWire(outputPin, pullResistor, invertCommunicationLine);
        }

        public void ConfigureRS485(bool rxInvert, bool txInvert)
        {
            _client.ConfigureRS485(rxInvert, txInvert);
        }

        public void ConfigureSerialPort(UartBaudrate baudrate, UartParity parity, UartStopbits stopbits)
        {
            _client.ConfigureSerialPort(baudrate, parity, stopbits);
        }

        public void EnableCommunication()
        {
            _client.EnableCommunication();
        }

        public void DisableCommunication()
        {
            _client.DisableCommunication();
        }

        public void EnablePowerSupply()
        {
            _client.EnablePowerSupply();
        }

        public void DisablePowerSupply()
        {
            _client.DisablePowerSupply();
        }

        public void SetPowerSupplyLevel(int voltageInMv)
        {
            _client.SetPowerSupplyLevel(voltageInMv);
        }

        public void ConfigureInterByteGap(int delay, int gapCount)
        {
            _client.ConfigureInterByteGap(delay, gapCount);
        }

        public int GetPowerSupplyLevel()
        {
            return _client.GetPowerSupplyLevel();
        }

        public int GetPowerSupplyOutputVoltage()
        {
            return _client.GetPowerSupplyOutputVoltage();
        }

        public int GetSensorSupplyVoltage()
        {
            return _client.GetSensorSupplyVoltage();
        }

        public int GetUsbVoltage()
        {
            return _client.GetUsbVoltage();
        }

        public int GetSensorCurrent()
        {
            return _client.GetSensorCurrent();
        }

        public int GetProductConfig()
        {
            return _client.GetProductConfig();
        }

        public int GetInterByteDelay()
        {
            return _client.GetInterByteDelay();
        }

        public int GetInterByteGapCount()
        {
            return _client.GetInterByteGapCount();
        }

        public Error GetErrorState()
        {
            return _client.GetErrorState();
        }

        public void ResetErrorState()
        {
            _client.ResetErrorState();
        }

        public ErrorEvent GetErrorEvent()
        {
            return _client.GetErrorEvent();
        }

        public void EnableDebugMode()
        {
            _client.EnableDebugMode();
        }

        public void DisableDebugMode()
        {
            _client.DisableDebugMode();
        }

        public bool IsDebugModeEnabled()
        {
            return _client.IsDebugModeEnabled();
        }

        public void Reset()
        {
            _client.Reset();
        }

        /// <summary>
        /// Reduces a raw version string to digits and dots, with leading zeros removed from each
        /// part. Traced for v01.14.10-165bcad8: cutting at the first dash gives v01.14.10, keeping
        /// digits and dots gives 01.14.10, there is nothing to trim, and parsing each part gives
        /// 1.14.10.
        /// </summary>
        private static string CleanUpVersionString(string masterInfoVersion)
        {
            try
            {
                var slimVersionString = masterInfoVersion;

                // Remove everything behind the dash looking like "-165bcad8" using only the first part which typically looks like v01.14.10
                var dashIndex = slimVersionString.IndexOf('-');
                // Without a dash the whole string is kept. A dash at index 0 empties it, and an
                // empty string passes through the later steps as an empty result.
                if (dashIndex >= 0)
                {
                    slimVersionString = slimVersionString.Substring(0, dashIndex);
                }

                // Allow only dot separated numbers in string
                slimVersionString = new string(slimVersionString.Where(c => char.IsDigit(c) || c == '.').ToArray());

                // Remove trailing dots
                slimVersionString = slimVersionString.TrimEnd('.');

                // Remove redundant leading zeros to match 1.14.10 instead of 01.14.10
                var formattedParts = slimVersionString
                    .Split('.')
                    .Select(stringPart => int.TryParse(stringPart, out var intNumber)
                        ? intNumber.ToString() // Remove redundant leading zeros by converting the string back to a number
                        : stringPart); // Value is no number - keep as it was

                // The parts are parsed only here, as Join enumerates them. Letters are dropped
                // rather than treated as separators, so 1a2 becomes 12. A trailing dot is trimmed
                // earlier because it would otherwise return as an empty last part. Empty parts
                // from doubled or leading dots fail TryParse and pass through unchanged, as do
                // parts too long for an int.
                var version = string.Join(".", formattedParts);
                return version;
            }
            catch
            {
                // A null input throws inside the try and comes back as null; any other failure
                // also returns the raw input.
                return masterInfoVersion;
            }
        }
    }
}
