namespace ElvaRo.WinForms.Charting.Axes
{
    /// <summary>
    /// This event is fired, when getting new text data
    /// </summary>
    public class SupplyCustomAngleStringEventArgs : ChartEventArgs
    {
        #region Fields

        /// <summary>
        /// The angle
        /// </summary>
        public double Angle;

        /// <summary>
        /// The angle text
        /// </summary>
        public string AngleAsString;

        /// <summary>
        /// The label angle
        /// </summary>
        public double LabelAngle;
        #endregion
        /// <summary>
        /// Both angles start as NaN and the text as empty. All three fields are public and
        /// writable.
        /// </summary>
        public SupplyCustomAngleStringEventArgs()
        {
            Angle = double.NaN;
            AngleAsString = "";
            LabelAngle = double.NaN;
        }



    }
}
