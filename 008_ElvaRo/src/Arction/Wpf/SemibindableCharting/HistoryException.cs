namespace Arction.Wpf.SemibindableCharting
{
    internal class HistoryException: System.Exception
    {

        #region Private fields

        private string message;

        #endregion

        #region Constructors

        /// <summary>
        /// Construct a new HistoryException.
        /// </summary>
        public HistoryException(string message)
        {
            // The text is kept only here and not passed to the base constructor, so
            // Exception.Message does not return it.
            this.message = message;
        }

        #endregion

        #region Properties

        /// <summary>
        /// Returns the message given at construction.
        /// </summary>
        public string HistoryMessage
        {
            // Handlers must read this property to get the text given at construction.
            get { return this.message; }
        }

        #endregion
    }
}
