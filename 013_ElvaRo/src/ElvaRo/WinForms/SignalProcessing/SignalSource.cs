using System.Threading;

namespace ElvaRo.WinForms.SignalProcessing
{
    using System.ComponentModel;

    /// <summary>
    /// The ThreadType enum.
    /// </summary>
    [Description("Threading type.")]
    public enum ThreadType
    {
        /// <summary> uses Thread for background acquisition </summary>
        Thread = 0,
        /// <summary> uses Timer for background acquisition </summary>
        Timer = 1
    }

    /// <summary>
    /// The SelectedPage enum
    /// </summary>
    public enum SelectedPage : int
    {
        /// <summary>
        /// The Sines.
        /// </summary>
        Sines = 0,

        /// <summary>
        /// The Squares.
        /// </summary>
        Squares = 1,

        /// <summary>
        /// The Triangle.
        /// </summary>
        Triangles = 2,

        /// <summary>
        /// The RandomNoises.
        /// </summary>
        RandomNoises = 3,

        /// <summary>
        /// The FrequencySineSweeps.
        /// </summary>
        FrequencySineSweeps = 4,

        /// <summary>
        /// The AmplitudeSineSweeps.
        /// </summary>
        AmplitudeSineSweeps = 5,

        /// <summary>
        /// The All - to apply for all the items
        /// </summary>
        All = 6
    }

}           // End namespace
