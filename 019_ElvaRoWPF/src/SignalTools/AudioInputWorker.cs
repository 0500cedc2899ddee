/*
 * Converts interleaved 16-bit samples written by the recording thread into scaled per-channel
 * double arrays on its own thread, then raises DataGenerated with them. The recording thread fills
 * m_data and advances m_nDataCounter under m_sync. The worker polls every millisecond, and under
 * the same lock it copies the samples and resets the counter, then raises the event outside the
 * lock. _runAudioWorker(int) allocates the array and starts the thread, and the parameterless
 * overload only sets the stop flag.
 */
using ElvaRo.WPF.SignalProcessing;
using SharpDX.DirectSound;
using System;
using System.Threading;

namespace ElvaRo.WPF.SignalTools
{
    internal class AudioInputWorker
    {
        private DataGeneratedEventHandler m_oDataGeneratedHandlers;
        internal short[] m_data;
        internal float m_fFactor;
        internal int m_nDataCounter;
        internal object m_sync;
        private volatile bool m_bAudioWorkerStop;
        private Thread m_oThread;

        /// <summary>
        /// Add and remove retry with Interlocked.CompareExchange until no other thread replaced the
        /// handler list between reading and swapping, so concurrent subscription changes are not
        /// lost.
        /// </summary>
        internal event DataGeneratedEventHandler DataGenerated
        {
            add
            {
                var _oldHandler = this.m_oDataGeneratedHandlers;
                DataGeneratedEventHandler _assumedOldHandler;
                do
                {
                    _assumedOldHandler = _oldHandler;
                    DataGeneratedEventHandler _newHandler = (DataGeneratedEventHandler)Delegate.Combine(_assumedOldHandler, value);
                    _oldHandler = System.Threading.Interlocked.CompareExchange<DataGeneratedEventHandler>(ref this.m_oDataGeneratedHandlers, _newHandler, _assumedOldHandler);
                }
                while (_oldHandler != _assumedOldHandler);
            }
            remove
            {
                DataGeneratedEventHandler _oldHandler = this.m_oDataGeneratedHandlers;
                DataGeneratedEventHandler _assumedOldHandler;
                do
                {
                    _assumedOldHandler = _oldHandler;
                    DataGeneratedEventHandler _newHandler = (DataGeneratedEventHandler)Delegate.Remove(_assumedOldHandler, value);
                    _oldHandler = System.Threading.Interlocked.CompareExchange<DataGeneratedEventHandler>(ref this.m_oDataGeneratedHandlers, _newHandler, _assumedOldHandler);
                }
                while (_oldHandler != _assumedOldHandler);
            }
        }

        public AudioInputWorker()
        {
            m_oDataGeneratedHandlers = null; 
            m_data = null;
            m_fFactor = 1;
            m_nDataCounter = 0;
            m_sync = new object();
            m_bAudioWorkerStop = false;
            m_oThread = null;
        }

        /// <summary>
        /// Returns false while a previous worker thread has not yet cleared m_oThread on exit. The
        /// array holds captureBufferBytes / 2 shorts, one full capture buffer's worth.
        /// </summary>
        internal bool _runAudioWorker(int captureBufferBytes)
        {
            if (this.m_oThread != null)
            {
                return false;
            }            

            this.m_data = new short[captureBufferBytes / 2];
            this.m_nDataCounter = 0;
            this.m_bAudioWorkerStop = false;

            //start thread that fires events
            this.m_oThread = new Thread(_runAudioWoker);
            this.m_oThread.Start();

            return true;
        }

        /// <summary>
        /// Only requests a stop; the thread finishes its current pass and then clears m_oThread.
        /// </summary>
        internal void _runAudioWorker()
        {
            this.m_bAudioWorkerStop = true;
        }


        private void _runAudioWoker()
        {
            // The lock and array references are taken once, when the thread starts.
            var l_sync = this.m_sync;
            var l_data = this.m_data;//copy values
            while (!this.m_bAudioWorkerStop)
            {
                // Read outside the lock only to check for data; it is read again under the lock
                // before the samples are converted and the counter is reset.
                int numBytes = this.m_nDataCounter;
                if (numBytes > 0)
                {
                    // numBytes counts interleaved shorts, so each channel gets half of them. An
                    // odd count drops its last short.
                    double[][] ar_Data;
                    lock (l_sync)
                    {
                        numBytes = this.m_nDataCounter;
                        // Even-indexed shorts go to the first array and odd-indexed ones to the
                        // second, each scaled by m_fFactor; for example, 6 shorts give two arrays
                        // of 3.
                        ar_Data = new double[][] { new double[numBytes / 2], new double[numBytes / 2] };
                        var j = 0;
                        for (var i = 0; i + 1 < numBytes; i += 2)
                        {
                            ar_Data[0][j] = (double)(l_data[i])* this.m_fFactor;
                            ar_Data[1][j] = (double)(l_data[i + 1])* this.m_fFactor;
                            j++;
                        }
                        // Resetting the counter under the lock makes the recording thread write
                        // its next block from index 0.
                        this.m_nDataCounter = 0;
                    }
                    // The event is raised outside the lock, so handlers do not hold up the
                    // recording thread's next copy.
                    if(this.m_oDataGeneratedHandlers != null)
                    {
                        this.m_oDataGeneratedHandlers(new DataGeneratedEventArgs(ar_Data, -1, DataGeneratedStatus.Ok));
                    }
                }
                System.Threading.Thread.Sleep(1);
            }
            // Clearing m_oThread lets the next _runAudioWorker(int) call start a new thread.
            this.m_oThread = null;
        }
    }
}
