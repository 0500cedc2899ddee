/*
 * Decodes one 4-bit ADPCM code at a time into a sample. The caller owns the AdpcmState that
 * carries the predictor and step index from one call to the next, so a stream's codes must be fed
 * in order through that same state.
 */
namespace TordeZo.Media
{
    /// <summary>
    /// ADPCM stream decoder
    /// </summary>
    internal class AdpcmDecoder
    {
        /// <summary>
        /// Holds 89 step sizes, indexed by StepIndex, which DecodeSample keeps within 0 to 88.
        /// </summary>
        private readonly int[] stepTable;

        /// <summary>
        /// Gives the step-index change for a code, indexed by the code's low three bits, so the
        /// sign bit never affects adaptation.
        /// </summary>
        private readonly int[] indexTable;

        internal int DecodeSample(byte monadicSample, ref AdpcmState states)
        {

            int defaultStep = stepTable[states.StepIndex];
            // Example with StepIndex 0 (step 7) and code 5: diff starts at 7 >> 3 = 0, bit 4 adds
            // 7 and bit 1 adds 7 >> 2 = 1, giving +8. Code 13 gives -8. StepIndex then grows by
            // indexTable[5] = 4.
            int diff = defaultStep >> 3;
            if ((monadicSample & 4) != 0)
            {
                diff += defaultStep;
            }

            if ((monadicSample & 2) != 0)
            {
                diff += defaultStep >> 1;
            }

            if ((monadicSample & 1) != 0)
            {
                diff += defaultStep >> 2;
            }

            if ((monadicSample & 8) != 0)
            {
                diff = -diff;
            }

            states.Predictor += diff;
            if (states.Predictor > 32767)
            {
                states.Predictor = 32767;
            }
            else
            {
                if (states.Predictor < -32768)
                {
                    states.Predictor = -32768;
                }
            }

            states.StepIndex += indexTable[monadicSample & 7];

            if (states.StepIndex < 0)
            {
                states.StepIndex = 0;
            }
            else
            {
                if (states.StepIndex > 88)
                {
                    states.StepIndex = 88;
                }
            }

            // The predictor is clamped to 16 bits, so the shift cannot overflow. Callers divide by
            // 2^31, so 32767 becomes about 0.99997.
            return states.Predictor << 16;
        }

        /// <summary>
        /// ADPCM constructor
        /// </summary>
        public AdpcmDecoder()
        {
            stepTable = [7, 8, 9, 10, 11, 12, 13, 14, 16, 17, 19, 21, 23, 25, 28, 31, 34, 37, 41, 45, 50, 55, 60, 66, 73, 80, 88,
                97, 107, 118, 130, 143, 157, 173, 190, 209, 230, 253, 279, 307, 337, 371, 408, 449, 494, 544, 598, 658, 724,
                796, 876, 963, 1060, 1166, 1282, 1411, 1552, 1707, 1878, 2066, 2272, 2499, 2749, 3024, 3327, 3660, 4026, 4428,
                4871, 5358, 5894, 6484, 7132, 7845, 8630, 9493, 10442, 11487, 12635, 13899, 15289, 16818, 18500, 20350, 22385,
                24623, 27086, 29794, 32767];

            indexTable = [-1, -1, -1, -1, 2, 4, 6, 8];
        }

        /// <summary>
        /// After each DecodeSample, Predictor lies in the signed 16-bit range and StepIndex lies in
        /// 0 to 88. A block header reloads both.
        /// </summary>
        internal struct AdpcmState
        {
            public int StepIndex;
            public int Predictor;
        }
    }

}
