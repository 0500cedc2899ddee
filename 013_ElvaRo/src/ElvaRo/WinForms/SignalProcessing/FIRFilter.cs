using System;
using System.IO;
using System.Windows.Forms;

using IntPtr = System.IntPtr;
using Int16 = System.Int16;
using Int32 = System.Int32;

namespace ElvaRo.WinForms.SignalProcessing
{
    /// <summary>
    /// Finite Impulse Response (FIR) digital filter supporting on-line usage.
    /// </summary>
    ///<remarks>
    ///<para>
    ///  This filter introduces a constant delay in the filtered signal. 
    ///  The delay can be obtained with GetDelay method. However, it is
    ///  possible to compensate the delay by calling the FilterData -method, 
    ///  first with the data to be filtered and then 2 times with zeros as 
    ///  input, where 2 is rounded up from the half of the number of factors in 
    ///  the filter (e.g. if the number is 21, then zeros = 2).
    ///</para>
    ///<b>Filtering forward and backwards.</b>
    ///<para>
    ///  It is also possible to cancel the delay completely by filtering the data
    ///  backwards. This can be made very easily as follows:
    ///</para>
    /// <example>
    /// <code>
    /// FIRFilter bwfilter = new FIRFilter(filterFactors);
    /// FIRFilter fwfilter = new FIRFilter(filterFactors);
    /// double[] filteredData;
    /// 
    ///        byte[] bytes = System.IO.File.ReadAllBytes(file_name2);
    /// byte[] realdatarev = new byte[bytes.Length - HDR];
    ///double[] indata;
    ///double[] outdata;
    ///double[] resultdata;
    /// 
    ///for (int n = 0; n < bytes.Length - HDR; n++)
    ///{
    ///     realdatarev[n] = bytes[n + HDR];
    ///}
    ///Array.Reverse(realdatarev);
    ///             
    ///indata = bwfilter.Convert(realdatarev, realdatarev.Length);
    ///
    ///outdata = fwfilter.Convert(indata, indata.Length);
    ///
    ///resultdata = new double[outdata.Length - bwfilter.GetDelay()];
    ///
    ///for (int n = 0; n < resultdata.Length; n++)
    ///{
    ///     resultdata[n] = outdata[n + bwfilter.GetDelay()];
    ///}
    ///
    ///myChart4.ViewXY.SeriesList[0].Clear();
    ///myChart4.ViewXY.SeriesList[0].Points = resultdata;
    /// </code>
    /// </example>
    public class FIRFilter
    {
        /// <summary>
        /// Each filter has its own FilterRoutines for its license check.
        /// </summary>
        private FilterRoutines filterRoutines = new FilterRoutines();

        #region constructor and destructor
        /// <summary>
        /// Creates a new FIRFilter.
        /// </summary>
        /// <param name="factors">Finite impulse response filter factors.</param>
        public FIRFilter(double[] factors) { this.SetFactors(factors); }
        /// <summary>
        /// Creates a new FIRFilter.
        /// </summary>
        public FIRFilter() { }
        #endregion

        #region SetFactors
        /// <summary>
        /// Sets the finite impulse response filter factors.
        /// </summary>
        /// <param name="factors">Finite impulse response filter factors.</param>
        public void SetFactors(double[] factors)
        {
            // Factors are applied only when the check passes with a code below 1. Otherwise the
            // previous factors are kept, and a new filter stays unconfigured, so FilterData
            // returns false.
            if (this.filterRoutines.IsLicensed(out int icode) && icode < 1)
            {
                this.countinput = 0;
                this.positioninput = 0;
                // A null factors array throws here. The array is stored by reference, so later
                // changes by the caller affect the filtering.
                this.countfactors = factors.Length;
                // The buffer holds twice the factor count, but the ring position wraps at
                // countfactors, so only the first half is used for samples.
                this.buffersize = this.countfactors * 2;
                this.values = new double[this.buffersize];
                for (int inx = 0; inx < this.buffersize; inx++)
                    this.values[inx] = 0;
                this.factors = factors;
            }
        } //SetFactors
        #endregion
        /// <summary>
        /// Resets the state of the filter.
        /// </summary>
        ///<remarks>Clears the contents of the input buffer etc. In effect, 
        /// after this operation the filter behaves exactly the same way as 
        /// when just constructed. If one has several FIRFilter instances, usually 
        /// the best way to reset the whole filterbank, is to reconstruct 
        /// all the instances.
        ///</remarks>
        public void Reset()
        {
            this.countinput = 0;
            this.positioninput = 0;
            // Before factors are set, buffersize is 0, so this loop does nothing and values may
            // still be null.
            for(int index=0;index<this.buffersize;index++)
                this.values[index] = 0;
        } //Reset
        /// <summary>
        /// Gets the filter factors.
        /// </summary>
        /// <returns>An array of filter factors.</returns>
        public double[] GetFactors()
        {
            return this.factors;
        } //GetFactors

        #region FilterData
        /// <summary>
        /// Filters one data point at a time. More suitable for on-line processing.
        /// </summary>
        /// <param name="value">Input value.</param>
        /// <param name="filteredValue">Resulting output value.</param>
        /// <remarks>NOTE: the CanOutput property is not up-to-date until the filter has 
        ///gotten as many inputs, as there are factors in the filter divided by 2 rounded 
        ///towards zero. This behaviour is because of caching introduced delay in the 
        ///output data. This is needed for systems that have state variables, such as IIR 
        ///and FIR filters. Resetting of a system clears the cache.
        ///</remarks>
        public bool FilterData(double value, out double filteredValue)
        {
            if (this.factors == null)
            {
                filteredValue = 0;
                return false;
            }

            this.filteroutput = 0;
            // The new sample is written at the ring position, and the position then moves on to
            // the oldest stored sample.
            this.values[this.positioninput] = value;

            if (++this.positioninput >= this.countfactors)
                this.positioninput = 0;

            // This runs a full lap of the ring. The oldest sample meets the last factor and the
            // newest meets factors[0], and the position ends where the next sample goes.
            for (int i = this.countfactors - 1; i >= 0; i--)
            {
                this.filteroutput += this.factors[i] * this.values[this.positioninput];
                if (++this.positioninput >= this.countfactors)
                    this.positioninput = 0;
            }

            // countinput stops at buffersize, so it cannot overflow on long streams.
            if (this.countinput < this.buffersize)
                this.countinput++;

            // Output counts as valid after countfactors/2 inputs. With 21 factors that is after 10
            // samples.
            this.CanOutput = (this.countinput >= this.countfactors / 2);

            filteredValue = this.filteroutput;

            return true;
        } //FilterData

        /// <summary>
        /// Filters the given signal. Note that by default the output signal is resized 
        /// down, when filtering with this method, compared to if only one value is filtered at a time.
        /// <code>filteredData.Length == data.Length - (numberOfFactors / 2)</code>
        /// </summary>
        ///<remarks>
        ///<para>
        ///  Note that the CanOutput property is not up-to-date 
        ///  until the filter has gotten as many inputs, as there 
        ///  are factors in the filter divided by 2 rounded towards zero.
        ///  This behaviour is because of caching introduced delay in the
        ///  output data. This is needed for systems that have state variables, 
        ///  such as IIR and FIR filters. Resetting of a system clears the cache.
        ///  and if countout is equal to 0 then the amount filtered data that can be output,
        ///  is decreased by this same amount.
        ///</para>
        ///<para>
        ///  A far more elegant way of achieving to filter the signal forwards and backwards to get a zero-delay signal,
        ///  is presented as an example for the class in it's class definition.
        ///</para>
        ///<para>
        ///  To compensate the delay introduced by the filter, one can filter 2 times 
        ///  the equivalent of zeroes, where 2 is rounded up from the half of the number of factors in 
        ///  the filter (e.g. if the number of factors is 21, then zeros = 2). 
        ///  This really does work only with Finite Impulse Response filters. With IIR filters,
        ///  it might sometimes be possible to get closer to the desired signal by extrapolating 
        ///  the starting values (the average of the first few source samples backwards in time) 
        ///  instead of using zeros. With this compensation method one can still use the CanOutput 
        ///  method to see if it is calculable to calculate the filtered signal.
        ///</para>
        /// <example>
        /// <code>
        /// FIRFilter FilterObject = new FIRFilter(filterFactors);
        /// double[] filteredData;
        /// 
        /// byte[] bytes = System.IO.File.ReadAllBytes(file_name2);
        /// byte[] realdata = new byte[bytes.Lenght - HDR];
        /// for (int n=0; n<bytes.Lenght - HDR; n++)
        /// {
        ///     realdata[n] = bytes[n+HDR];
        /// }
        /// double[] DataPoints = FilterObject.Convert(realdata, realdata.Lenght);
        /// 
        /// byte[] zerodata = new byte[ZERO];
        /// for (int n=0; n<ZERO; n++)
        /// {
        ///     zerodata[n] = 0;
        /// }
        /// 
        /// filteredData = FilterObject.Convert(zerodata, zerodata.Lenght);
        /// </code>
        /// </example>
        ///</remarks>
        /// <param name="data">Signal vector to be filtered.</param>
        /// <param name="filteredData">The resulting filtered signal vector.</param>
        /// <param name="countout">
        ///   Number of values to output in the beginning of the output signal.
        ///   On default the number of factors in the filter divided by 2 and
        ///   rounded towards zero.
        /// </param>
        public bool FilterData(double[] data, out double[] filteredData, int countout = 0)
        {
            if (this.factors == null)
            {
                filteredData = new double[0];
                return false;
            }

            // A null data array throws here. State is kept across calls, so consecutive blocks
            // filter as one continuous stream.
            int length = data.Length;
            int count = 0;
            double[] output= new double[length];
            
            for (int n = 0; n < length; n++)
            {
                this.filteroutput = 0;
                this.values[this.positioninput] = data[n];

                if (++this.positioninput >= this.countfactors)
                    this.positioninput = 0;

                for (int i = this.countfactors - 1; i >= 0; i--)
                {
                    // A missing or short factors array at this index leaves the term out instead
                    // of failing the whole block.
                    try
                    {
                        this.filteroutput += this.factors[i] * this.values[this.positioninput];
                    }
                    catch (Exception)
                    {

                    }
                    if (++this.positioninput >= this.countfactors)
                        this.positioninput = 0;
                }

                if (this.countinput < this.buffersize)
                    this.countinput++;

                // Samples before the warm-up count are dropped, not zeroed. With 21 factors, the
                // first call on 100 samples returns 90 values, and later calls return full length.
                if (this.countinput >= this.countfactors / 2)
                    output[count++] = this.filteroutput;
            }

            this.CanOutput = (this.countinput >= this.countfactors / 2);
            
            // The output is trimmed to the number of values actually produced.
            if (count != length)
                Array.Resize(ref output, count);
            
            // countout overwrites the first values with zeros. It does not change the length.
            for (int inx = 0; inx < countout && inx < output.Length; inx++)
                output[inx] = 0;
    
            filteredData = output;
            return true;
        } //FilterData
        #endregion

        /// <summary>
        /// Returns the delay introduced by the filter to the 
        /// output signal. It can be cancelled by using the methods
        /// presented as an example in the class reference.
        /// </summary>
        /// <returns>The delay introduced by the filter.</returns>
        public int GetDelay()
        {
            // This is the group delay of a linear-phase filter, in samples. 21 factors give 10.
            return (this.countfactors - 1) / 2;
        } //GetDelay


        #region Private fields
        private int countinput;//counts the amount of data input to the filter.
        private int positioninput;//the position where to record the next data input.
        private int countfactors;
        private int buffersize;
        private double[] values;
        private double[] factors;
        private double filteroutput;
        public bool CanOutput;
        #endregion

    } //FIRFilter
} //namespace ElvaRo.WinForms.SignalProcessing
