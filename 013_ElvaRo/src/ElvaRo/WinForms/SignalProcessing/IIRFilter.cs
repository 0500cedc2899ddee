using System.Linq;
using System.Windows.Forms;

namespace ElvaRo.WinForms.SignalProcessing
{
  /// <summary>
  /// Infinite Impulse Response (IIR) Digital Filter supporting on-line usage.
  /// </summary>
  ///<remarks>
  ///<para>
  ///  The IIR can handle only sample by sample data input using the 
  ///  FilterData -methods. The maximum available filter order is 4th order 
  ///  same order recursion and numerator polynomial.
  ///</para>
  ///<para>
  ///  The filter provides direct I type filtering, that means the numerator and
  ///  denominator coefficients has two different length (order + 1) vectors.
  ///  The corner frequencies of the filters can be calculated off-line with 
  ///  matlab using digital filter design functionality and transforming s-domain 
  ///  analog filter to z-domain digital filter. 
  ///</para> 
  ///<para>  
  /// Note: Matlab general digital transfer function is defined as 
  /// <code>
  /// A(1)Y(n) = B(1)X(1+n) + B(2)X(n) + ... + B(NB+1)X(1+n-nb) 
  ///              - A(2)Y(n-1) - ... - A(NA+1)Y(1+n-na)
  /// </code>
  /// where s-domain transfer function is
  /// <code>
  ///            B(1)S^nb + B(2)S^(nb-1) + ... + B(nb+1)
  ///    H(S) =-------------------------------------------
  ///            A(1)S^na + A(2)S^(na-1) + ... + A(na+1).
  /// </code>
  /// and therefore  in this LC filter, na is 4 and nb 4 at most, and the 
  /// A coefficients with the highest exponents are the 'factor' value 
  /// for both numerator and denominator (hence is removed from the constructor)
  ///</para>
  ///<para>
  ///  Example constructor usage:
  ///<code>
  /// double[] numAndDen = { -0.010554729811666, 0.021109459623333, -0.010554729811666, 1, 
  ///                        -1.981297826304409, 0.981743876282062};
  /// IIRFilter DUT = new IIRFilter(numAndDen, 10000, 10000);
  /// SUT.FilterData(randomdata, out filtereddata);
  /// </code>
  ///</para>
  ///<para>
  ///  Example setfactors usage where gain was not given inside the numerator vector (See a note above):
  ///<code>
  /// double[] rr = { -0.010554729811666, 0.021109459623333, -0.010554729811666};
  /// double[] bb = { 0, 0, 0, 0 };
  ///
  /// IIRFilter DUT = new IIRFilter();
  /// DUT.SetABFactors(rr, bb, -10000, 10000, 0.5);
  /// filtereddata = DUT.FilterData(randomdata);
  ///</para>
  ///</remarks>
  public class IIRFilter
  {
        /// <summary>
        /// Each filter has its own FilterRoutines for its license check.
        /// </summary>
        FilterRoutines filterRoutines = new FilterRoutines();
        #region Constructor & Destructor
        /// <summary>
        /// Constructor with given filter coefficients.
        /// </summary>
        /// <param name="filterNumsAndDenoms">Matlab style a and b coefficients enabling digital filter's high and low corner frequencies.</param>
        /// <param name="unstableOutputLimitMin">If calculated value is below this, system is unstable and a zero is outputted.</param>
        /// <param name="unstableOutputLimitMax">If calculated value is above this, system is unstable and a zero is outputted.</param>
        public IIRFilter(double[] filterNumsAndDenoms, double unstableOutputLimitMin, double unstableOutputLimitMax)
        {
            this.SetFactors(filterNumsAndDenoms, unstableOutputLimitMin, unstableOutputLimitMax);
        } //Constructor
    
        /// <summary>
        /// Constructor with empty coefficients.
        /// </summary>
        public IIRFilter()
        {

        } //Constructor
        #endregion
        #region SetFactors
        /// <summary>
        /// Sets the filter coefficients.
        /// </summary>
        /// <param name="filterNumsAndDenoms">Matlab style a and b coefficients enabling digital filter's high and low corner frequencies.</param>
        /// <param name="unstableOutputLimitMin">If calculated value is below this, system is unstable and a zero is outputted.</param>
        /// <param name="unstableOutputLimitMax">If calculated value is above this, system is unstable and a zero is outputted.</param>
        public void SetFactors(double[] filterNumsAndDenoms, double unstableOutputLimitMin, double unstableOutputLimitMax)
        {
            int icode;
            // A failed check clears all factors. A passed check with a code of 1 or more leaves
            // the filter unchanged.
            if (this.filterRoutines.IsLicensed(out icode))
            {
                if (icode < 1)
                {
                    // The array is split in half: the first half goes to factorsA and the second
                    // half to factorsB. With 6 values, each gets 3. For an odd length, the last
                    // value is ignored.
                    this.countfactorsA = filterNumsAndDenoms.Length / 2;
                    this.countfactorsB = this.countfactorsA - 1;

                    int length = this.countfactorsA;
                    int d_length = this.countfactorsA - 1;
                    this.valuesA = new double[length];
                    this.valuesB = new double[d_length];
                    this.outputCeil = unstableOutputLimitMax;
                    this.outputFloor = unstableOutputLimitMin;
                    for (int inx = 0; inx < length; inx++)
                        this.valuesA[inx] = 0;
                    for (int inx = 0; inx < d_length; inx++)
                        this.valuesB[inx] = 0;
                    this.factorsA = new double[this.countfactorsA];
                    for (int inx = 0; inx < this.countfactorsA; inx++)
                        this.factorsA[inx] = filterNumsAndDenoms[inx];
                    this.factorsB = new double[this.countfactorsA];
                    for (int inx = 0; inx < this.countfactorsA; inx++)
                        this.factorsB[inx] = filterNumsAndDenoms[inx + this.countfactorsA];
                    // The gain is inside the numerators here; the orders and taps are set as
                    // SetABFactors sets them.
                    this.gain = 1;
                    numOrder = this.factorsA.Length - 1;
                    denOrder = this.factorsB.Length - 1;
                    this.Reset();
                }
            }
            else
            {
                // After clearing, FilterData returns false because both factor arrays are null.
                this.ClearFactors();
            }
        } //SetFactors

        private void ClearFactors()
        {
            this.valuesB = null;
            this.valuesA = null;
            this.factorsA = null;
            this.factorsB = null;
            this.outputFilter = 0;
            this.countfactorsA = 0;
            this.countfactorsB = 0;
            this.outputFloor = double.MinValue;
            this.outputCeil = double.MaxValue;
        }


        /// <summary>
        /// Constructor with given filter coefficients.
        /// </summary>
        /// <param name="coeffNumerators">Matlab style b coeffs enabling digital filter's high and low corner frequencies.</param>
        /// <param name="coeffDenominators">Matlab style a coeffs enabling digital filter's high and low corner frequencies.</param>
        /// <param name="unstableOutputLimitMin">If calculated value is below this, system is unstable and a zero is outputted.</param>
        /// <param name="unstableOutputLimitMax">If calculated value is above this, system is unstable and a zero is outputted.</param>
        /// <param name="gain">Global gain factor for this IIR filter.</param>
        public IIRFilter(double[] coeffNumerators, double[] coeffDenominators, double unstableOutputLimitMin, double unstableOutputLimitMax, double gain)
        {
            SetABFactors(coeffNumerators, coeffDenominators, unstableOutputLimitMin, unstableOutputLimitMax, gain);
        }


        /// <summary>
        /// Sets the filter coefficients.
        /// </summary>
        /// <param name="coeffNumerators">Matlab style b coeffs enabling digital filter's high and low corner frequencies.</param>
        /// <param name="coeffDenominators">Matlab style a coeffs enabling digital filter's high and low corner frequencies.</param>
        /// <param name="unstableOutputLimitMin">If calculated value is below this, system is unstable and a zero is outputted.</param>
        /// <param name="unstableOutputLimitMax">If calculated value is above this, system is unstable and a zero is outputted.</param>
        /// <param name="gain">Global gain factor for this IIR filter.</param>
        public void SetABFactors(double[] coeffNumerators, double[] coeffDenominators, double unstableOutputLimitMin, double unstableOutputLimitMax, double gain)
        {
            int icode;
            if (this.filterRoutines.IsLicensed(out icode))
            {
                if (icode < 1)
                {
                    // The state sizes follow the numerator length. The numerator and denominator
                    // arrays are stored by reference, not copied.
                    this.countfactorsA = coeffNumerators.Length ;
                    this.countfactorsB = this.countfactorsA -1;
                 
                    int length = this.countfactorsA;
                    int d_length = this.countfactorsA - 1;
                    this.valuesA = new double[length];
                    this.valuesB = new double[d_length];
                    this.outputCeil = unstableOutputLimitMax;
                    this.outputFloor = unstableOutputLimitMin;
                    for (int inx = 0; inx < length; inx++)
                        this.valuesA[inx] = 0;
                    for (int inx = 0; inx < d_length; inx++)
                        this.valuesB[inx] = 0; 
                    this.factorsA = coeffNumerators;
                    this.factorsB = coeffDenominators;
                    this.gain = gain;
                    // The orders are the array lengths minus one. FilterSample applies the
                    // numerators (factorsA) to the inputs and the denominators (factorsB) to the
                    // outputs in Matlab order: index k goes with the sample k steps back.
                    numOrder = this.factorsA.Length - 1;
                    denOrder = this.factorsB.Length - 1;
                    // The taps are resized to match the new orders, which also clears the history.
                    this.Reset();
                }
            }
            else
            {
                this.ClearFactors();
            }
        } //SetFactors

        #endregion
        #region Reset
        /// <summary>
        /// Sets all state variables to zero.
        /// </summary>
        /// <remarks>
        /// <para>
        ///   The filter system contains state history variables (y(k-1),x(k-1))
        ///   that is set to zero with this private function. That is use to get back
        ///   zero state when reseting the system.
        /// </para>
        /// </remarks>
        public void Reset()
        {
            // The input taps follow the numerator order and the output taps the denominator order.
            FilterXTap = new double[numOrder+1];
            FilterYTap = new double[denOrder+1];
        } //Reset
        #endregion

        #region FilterData
        /// <summary>
        /// Filters the given signal and returns the resulting one.
        /// </summary>
        ///<remarks>
        ///<para>
        ///  NOTE that in IIR filter, if the order of numerator and denominator is equal, the result will 
        ///  be as many sampes as there is in the input!! 
        ///</para>
        /// </remarks>
        /// <param name="data">Signal vector to be filtered.</param>
        /// <param name="filteredData">The resulting filtered signal vector.</param>
        public bool FilterData(double[] data, out double[] filteredData)
        {
            filteredData = null;

            // A null input or unset factors returns false, with filteredData set to null.
            if (data == null ||factorsA == null || factorsB == null)
                return false;

            int length = data.Length;

            double[] output = new double[length];

            // The output has the same length as the input. History carries over between calls
            // until Reset.
            for (int n = 0; n < length; n++)
                output[n] = FilterSample(data[n]);

            filteredData = output;

            return true;
        } //FilterData

        /// <summary>
        /// Processes one sample. Both tap lines shift one place toward index 0 and their history is
        /// summed, then the scaled new input is added.
        /// </summary>
        private double FilterSample(double sample)
        {
            outputFilter = 0;
            // With equal orders, both histories shift in one loop. Otherwise each line shifts over
            // its own order.
            if (numOrder == denOrder)
            {
                for (int inx = 0; inx < numOrder; inx++)
                {
                    FilterXTap[inx] = FilterXTap[inx + 1];
                    outputFilter += FilterXTap[inx] * factorsA[numOrder - inx];
                    FilterYTap[inx] = FilterYTap[inx + 1];
                    outputFilter -= FilterYTap[inx] * factorsB[denOrder - inx];
                }
            }
            else
            {
                for (int inx = 0; inx < numOrder; inx++)
                {
                    FilterXTap[inx] = FilterXTap[inx + 1];
                    outputFilter += FilterXTap[inx] * factorsA[numOrder - inx];
                }
                for (int inx = 0; inx < denOrder; inx++)
                {
                    FilterYTap[inx] = FilterYTap[inx + 1];
                    outputFilter -= FilterYTap[inx] * factorsB[denOrder - inx];
                }
            }
        
            // The input is divided by gain before it is stored. A gain of zero would fill the taps
            // with infinity or NaN.
            FilterXTap[numOrder] = sample / gain;
            outputFilter += FilterXTap[numOrder] * factorsA[0];

            // The output is stored as the newest y history for the next sample. outputFloor and
            // outputCeil are not applied here.
            FilterYTap[denOrder] = outputFilter;

            return outputFilter;
        }
        #endregion
        #region Private fields
        private double[] factorsA;
        private double[] factorsB;
        private double[] valuesA;
        private double[] valuesB;
        private double outputFilter;
        private int countfactorsA;
        private int countfactorsB;

        /// <summary>
        /// These defaults fit order 4 with 5 taps, until SetFactors or SetABFactors sets them.
        /// </summary>
        private double[] FilterXTap = new double[5];
        private double[] FilterYTap = new double[5];
        private int denOrder = 4;
        private int numOrder = 4;
        private double gain = 647.8994419892349;

        private double outputFloor = double.MinValue;
        private double outputCeil = double.MaxValue;
        #endregion

  } //IIRFilter
} //namespace ElvaRo.WinForms.SignalProcessing
