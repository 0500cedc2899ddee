namespace ElvaRo.WinForms.SignalProcessing
{
    using System.Threading;

    /// <summary>
    /// Converts interleaved two-channel samples from a shared buffer into channel data on a separate thread
    /// and reports each batch through <see cref="DataGeneratedEvent"/>.
    /// </summary>
    internal class DataGenerator
    {
        internal event DataGeneratedEventHandler DataGeneratedEvent;
        internal short[] dataBuffer;
        internal float dataDivider;
        internal int dataBufferLength;
        internal object dataLocker;
        private volatile bool killThread;
        private Thread dataGeneratorThread;

        public DataGenerator()
        {
            this.DataGeneratedEvent = null;
            this.dataBuffer = null;
            this.dataDivider = 1;
            this.dataBufferLength = 0;
            this.dataLocker = new object();
            this.killThread = false;
            this.dataGeneratorThread = null;
        }

        internal bool startThread(int npeds)
        {
            if (this.dataGeneratorThread != null)
            {
                return false;
            }

            // Example: npeds 2048 gives 1024 shorts, at most 512 samples per channel.
            this.dataBuffer = new short[npeds / 2];
            this.dataBufferLength = 0;
            this.killThread = false;
            this.dataGeneratorThread = new Thread(GeneratorThread);
            this.dataGeneratorThread.Start();

            return true;
        }

        internal void stopThread()
        {
            // Only sets the flag; the worker exits after its current pass and sleep.
            this.killThread = true;
        }

        private void GeneratorThread()
        {
            // Buffer and lock are captured once, so a later startThread that replaces the buffer
            // does not affect a running pass.
            object locker = this.dataLocker;
            short[] dataBuffer = this.dataBuffer;

            while (!killThread)
            {
                int N = this.dataBufferLength;

                if (N > 0)
                {
                    // Fresh arrays per batch mean listeners may keep the data after the event
                    // returns.
                    double[][] data = new double[2][];
                    data[0] = new double[N / 2];
                    data[1] = new double[N / 2];

                    lock (locker)
                    {
                        int k = 0;

                        for (int i = 0; i < N; i += 2)
                        {
                            // Example: sample 1000 with divider 0.5 becomes 500.0.
                            data[0][k] = dataBuffer[i] * (double)this.dataDivider;
                            data[1][k] = dataBuffer[i + 1] * (double)this.dataDivider;
                            k++;
                        }

                        // Resetting the length marks the batch as consumed so the same samples are
                        // not reported twice.
                        this.dataBufferLength = 0;
                    }

                    if (DataGeneratedEvent != null)
                    {
                        DataGeneratedEvent.Invoke(new DataGeneratedEventArgs(data, -1, DataGeneratedStatus.Ok));
                    }
                }

                Thread.Sleep(1);
            }

            // Clearing the reference lets startThread succeed again; until the loop exits,
            // startThread returns false.
            this.dataGeneratorThread = null;
        }
    }
}
