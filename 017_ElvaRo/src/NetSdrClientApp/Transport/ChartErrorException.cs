/*
 * Exception type that carries a caller-supplied error text, exposed only through the read-only
 * ErrorText property.
 */
using System;

namespace NetSdrClientApp.Transport
{
    internal class ChartErrorException : Exception
    {
        private string errorText;

        /// <summary>
        /// The text is not passed to the base constructor, so Message keeps its default wording;
        /// read ErrorText instead.
        /// </summary>
        public ChartErrorException(string text)
        {
            errorText = text;
        }

        public string ErrorText
        {
            get
            {
                return errorText;
            }
        }
    }
}
