/*
 * An exception that carries one string, stored by the constructor and read back, unchanged,
 * through the read-only Platform property.
 */
using System;

namespace LightningChart.WinForms.Charting
{
    internal class UnsupportedPlatformException : Exception
    {
        private string _platform;

        public UnsupportedPlatformException(string message)
        {
            _platform = message;
        }

        public string Platform
        {
            get { return _platform; }
        }
    }
}
