/*
 * One price bar holding a timestamp, open, high, low, close, volume and open interest. GetField
 * selects one of these values by OhlcField.
 */
using System;

namespace ElvaRo.WinForms.Trader
{
    public struct OhlcData
    {
        public DateTime DateTime;

        public double Open;

        public double High;

        public double Low;

        public double Close;

        public ulong Volume;

        public ulong OpenInterest;

        /// <summary>
        /// Returns the value of the specified data type
        /// </summary>
        /// <param name="field"></param>
        /// <returns></returns>
        public double GetField(OhlcField field)
        {
            // Volume and OpenInterest are converted from ulong to double. Any field not matched
            // here, Close included, returns Close.
            if (field == OhlcField.Open)
                return Open;
            else if (field == OhlcField.High)
                return High;
            else if (field == OhlcField.Low)
                return Low;
            else if (field == OhlcField.Volume)
                return Volume;
            else if (field == OhlcField.OpenInterest)
                return OpenInterest;
            else
                return Close;
        }
    }
}
