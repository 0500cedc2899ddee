namespace ElvaRo.WinForms.SignalProcessing
{
    using System.Threading;

    /// <summary>
    /// Converts interleaved two-channel samples from a shared buffer into channel data on a separate thread
    /// and reports each batch through <see cref="DataGenerated"/>.
    /// </summary>
    internal class AudioSampleCollector
    {
        internal event DataGeneratedEventHandler DataGenerated;
        internal short[] RawData;
        internal float Volume;
        internal int WriteIndex;
        internal object SyncRoot;
        private volatile bool killThread;
        private Thread dataGeneratorThread;

        public AudioSampleCollector()
        {
            this.DataGenerated = null;
            this.RawData = null;
            this.Volume = 1;
            this.WriteIndex = 0;
            this.SyncRoot = new object();
            this.killThread = false;
            this.dataGeneratorThread = null;
        }

        internal bool Start(int bufferSizeInBytes)
        {
            if (this.dataGeneratorThread != null)
            {
                return false;
            }

            // Example: bufferSizeInBytes 2048 gives 1024 shorts, at most 512 samples per channel.
            this.RawData = new short[bufferSizeInBytes / 2];
            this.WriteIndex = 0;
            this.killThread = false;
            this.dataGeneratorThread = new Thread(GeneratorThread);
            this.dataGeneratorThread.Start();

            return true;
        }

        internal void Stop()
        {
            // Only sets the flag; the worker exits after its current pass and sleep.
            this.killThread = true;
        }

        private void GeneratorThread()
        {
            // Buffer and lock are captured once, so a later Start that replaces the buffer
            // does not affect a running pass.
            object locker = this.SyncRoot;
            short[] dataBuffer = this.RawData;

            while (!killThread)
            {
                int N = this.WriteIndex;

                if (N > 0)
                {
                    // Fresh arrays per batch mean listeners may keep the data after the event
                    // returns.
                    double[][] data = new double[2][];
                    data[0] = new double[N / 2];
                    data[1] = new double[N / 2];

                    lock (locker)
                    {
                        int frameIndex = 0;

                        for (int i = 0; i + 1 < N; i += 2)
                        {
                            // Example: sample 1000 with divider 0.5 becomes 500.0.
                            data[0][frameIndex] = dataBuffer[i] * (double)this.Volume;
                            data[1][frameIndex] = dataBuffer[i + 1] * (double)this.Volume;
                            frameIndex++;
                        }

                        // Removing the batch marks it as consumed so the same samples are not
                        // reported twice; samples appended after N was read move to the front.
                        System.Array.Copy(dataBuffer, N, dataBuffer, 0, this.WriteIndex - N);
                        this.WriteIndex -= N;
                    }

                    if (DataGenerated != null)
                    {
                        DataGenerated.Invoke(new DataGeneratedEventArgs(data, -1, DataGeneratedStatus.Ok));
                    }
                }

                Thread.Sleep(1);
            }

            // Clearing the reference lets Start succeed again; until the loop exits,
            // Start returns false.
            this.dataGeneratorThread = null;
        }
    }
}
