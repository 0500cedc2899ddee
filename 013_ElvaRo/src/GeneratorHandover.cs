using System.Threading;
using ElvaRo.WinForms.SignalProcessing;

// Data collection
internal struct GeneratorHandover // generator handover
{
    internal int floatCount;                                    // amount of floats to be converted in 2xN complex array
    internal int complexLength;                                 // length of complex data
    internal int replicateCount;                                // amount of replicates of each frequency - for accuracy
    internal double frequencyResolution;                        // frequency resolution while averaging
    internal double[] outputSegment;
    /// <summary>
    /// This is a struct, but its arrays are references, so copies of the handover share these
    /// component arrays and the output segment with the main window. Edits made on either side are
    /// visible to the other.
    /// </summary>
    internal SineComponent[] sines;                             // link to the SineComponent in the main window
    internal int sineCount;                                     // amount of SineComponents to generate simultaneously
    internal TriangleComponent[] triangles;                     // link to the TriangleComponent in the main window
    internal int triangleCount;                                 // amount of TriangleComponents to generate simul
    internal SquareComponent[] squares;                         // link to the SquareComponent in the main window
    internal int squareCount;                                   // amount of SquareComponents
    internal RandomNoiseComponent[] noises;                     // link to the RandomNoiseComponent in the main window
    internal int noiseCount;                                    // amount of simul RandomNoiseComponents
    internal FrequencySineSweepComponent[] frequencySweeps;     // link to the array of FrequencySineSweepComponents in the main window
    internal int frequencySweepCount;
    internal AmplitudeSineSweepComponent[] amplitudeSweeps;     // link to the array of AmplitudeSineSweepComponents in the main window
    internal int amplitudeSweepCount;
    /// <summary>
    /// A ManualResetEvent stays signaled after Set until Reset is called, so a thread that starts
    /// waiting after generation finished still returns at once. Every copy of this struct refers to
    /// the same event.
    /// </summary>
    internal ManualResetEvent generationDone;                   // event that indicates that generation of the time data array has been completed
}
/// <summary>
/// This is a value type, so each copy carries its own count and index. Changing a copy leaves the
/// sender's request unchanged.
/// </summary>
internal struct ConversionRequest
{
    public int floatCount;
    public int resultIndex;
};
