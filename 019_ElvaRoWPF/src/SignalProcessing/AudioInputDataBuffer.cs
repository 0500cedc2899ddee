/*
 * Decouples audio capture from its consumers. A capture thread appends interleaved 16-bit samples
 * to a shared short array under m_lockObject. A worker thread started by Start drains that array
 * about every millisecond, splits it into two scaled double channels and raises DataGenerated
 * outside the lock. Start must run before any appends because it allocates the array. StopRequest
 * ends the worker after its current pass, and the worker then clears m_thread so Start can succeed
 * again.
 */
using System.Threading;

namespace ElvaRo.WPF.SignalProcessing
{
    internal class AudioInputDataBuffer
    {
        internal short[] m_arrSamples;

        /// <summary>
        /// Multiplier applied to each sample as it is converted; the worker reads it on every pass,
        /// so a change takes effect from the next batch.
        /// </summary>
        internal float m_fFactor;

        /// <summary>
        /// Number of valid shorts in m_arrSamples; the worker removes the shorts it has handed
        /// off and moves any later ones to the front.
        /// </summary>
        internal int m_iCurrentLength;

        internal object m_lockObject;

        private volatile bool m_bShouldThreadStop;

        private Thread m_thread;

        internal event DataGeneratedEventHandler DataGenerated;

        public AudioInputDataBuffer()
        {
            DataGenerated = null;
            m_arrSamples = null;
            m_fFactor = 1f;
            m_iCurrentLength = 0;
            m_lockObject = new object();
            m_bShouldThreadStop = false;
            m_thread = null;
        }

        /// <summary>
        /// Returns false while a worker from an earlier Start is still running. The array holds
        /// bufferSizeInBytes / 2 shorts, one per 16-bit value: 352800 bytes gives 176400 shorts.
        /// </summary>
        internal bool Start(int bufferSizeInBytes)
        {
            if (m_thread != null)
            {
                return false;
            }
            m_arrSamples = new short[bufferSizeInBytes / 2];
            m_iCurrentLength = 0;
            m_bShouldThreadStop = false;
            m_thread = new Thread(ThreadLoop);
            m_thread.Start();
            return true;
        }

        internal void StopRequest()
        {
            m_bShouldThreadStop = true;
        }

        private void ThreadLoop()
        {
            object lockObject = m_lockObject;
            short[] arrSamples = m_arrSamples;
            while (!m_bShouldThreadStop)
            {
                // The length is sampled before the lock, so shorts appended after this point stay
                // in the array for the next pass.
                int iCurrentLength = m_iCurrentLength;
                if (iCurrentLength > 0)
                {
                    double[][] data = new double[2][]
                    {
                        new double[iCurrentLength / 2],
                        new double[iCurrentLength / 2]
                    };
                    lock (lockObject)
                    {
                        int frameIndex = 0;
                        // Even-indexed shorts go to channel 0 and odd-indexed shorts to channel 1.
                        // With 5 shorts, 2 frames are filled and all 5 are removed, so the fifth
                        // never reaches a frame.
                        for (int i = 0; i + 1 < iCurrentLength; i += 2)
                        {
                            data[0][frameIndex] = arrSamples[i] * m_fFactor;
                            data[1][frameIndex] = arrSamples[i + 1] * m_fFactor;
                            frameIndex++;
                        }
                        // Updating inside the lock keeps the capture thread from appending
                        // between the copy and the update; later samples are kept.
                        System.Array.Copy(arrSamples, iCurrentLength, arrSamples, 0, m_iCurrentLength - iCurrentLength);
                        m_iCurrentLength -= iCurrentLength;
                    }
                    if (this.DataGenerated != null)
                    {
                        this.DataGenerated(new DataGeneratedEventArgs(data, -1.0, DataGeneratedStatus.Ok));
                    }
                }
                Thread.Sleep(1);
            }
            m_thread = null;
        }
    }
}
