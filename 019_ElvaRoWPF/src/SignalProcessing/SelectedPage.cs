namespace ElvaRo.WPF.SignalProcessing
{
    /// <summary>
    /// Generated signal wave form selector
    /// </summary>
    public enum SelectedPage
    {
        /// <summary>
        /// Page for generating sine wave forms
        /// </summary>
        Sines = 0,
        
        /// <summary>
        /// Page for generating square wave forms
        /// </summary>
        Squares = 1,
        
        /// <summary>
        /// Page for generating triangular wave forms
        /// </summary>
        Triangles = 2,
        
        /// <summary>
        /// Page for generating random noise wave forms
        /// </summary>
        RandomNoises = 3,
        
        /// <summary>
        /// Page for generating frequency sine sweep wave forms
        /// </summary>
        FrequencySineSweeps = 4,
        
        /// <summary>
        /// Page for generating amplitude sine sweep wave forms
        /// </summary>
        AmplitudeSineSweeps = 5,

        /// <summary>
        /// Page for generating composite wave forms consisting of sines and the rest
        /// </summary>
        All = 6
    }
}
