/*
 * Exception that keeps its message in a field, exposed read-only through Text.
 */
using System;

namespace LanneRen.NetCore
{
    internal class ChartException : Exception
    {
        private string text;

        /// <summary>
        /// Text is not passed to base, so Message keeps the default.
        /// </summary>
        public ChartException(string text)
        {
            this.text = text;
        }

        public string Text
        {
            get
            {
                return text;
            }
        }
    }
}
