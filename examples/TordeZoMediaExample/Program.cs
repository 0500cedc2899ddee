using System;
using System.IO;
using System.Linq;
using System.Threading;
using TordeZo.Media;

// Usage: TordeZoMediaExample.exe <file.wav> [slice.wav]
// Prints the header, exports the file's first second to slice.wav, prints the spectrum's
// strongest bin and plays the file through the player (on the silent output stand-in).
internal static class Program
{
    private static int Main(string[] args)
    {
        string file = args[0];
        var wave = new WaveFile();
        using (var reader = new BinaryReader(File.OpenRead(file)))
        {
            wave.Parse(reader);
        }
        Console.WriteLine($"{wave.WaveFormat}, {wave.Channels} ch, {wave.SampleRate} Hz, {wave.DataLengthInSeconds():F2} s, '{wave.Description}', {wave.OriginatorDate}");

        DateTime start = DateTime.Parse(wave.OriginatorDate).AddSeconds((double)wave.TimeReference / wave.SampleRate);
        string slice = args.Length > 1 ? args[1] : "slice.wav";
        new WaveExporter().Export(file, start, start.AddSeconds(1), 0, slice, 0);
        Console.WriteLine($"exported the first second to {slice} ({new FileInfo(slice).Length} bytes)");

        float[] spectrum = FourierTransformCalculator.Calculate(file, start, start.AddSeconds(wave.DataLengthInSeconds()), out double rate, new Progress<int>(), CancellationToken.None);
        int peak = Array.IndexOf(spectrum, spectrum.Max());
        Console.WriteLine($"spectrum peak: {peak * rate / (2 * spectrum.Length):F1} Hz at {spectrum[peak]:F1} dB SPL");

        using (var player = new MediaPlayer(IntPtr.Zero, null))
        {
            var ended = new ManualResetEventSlim();
            player.MediaEndedEvent += (s, e) => ended.Set();
            player.Open(file);
            player.Play();
            Thread.Sleep(200);
            Console.WriteLine($"playing: {player.IsPlaying}, position {player.Position.TotalMilliseconds:F0} ms");
            ended.Wait(TimeSpan.FromSeconds(wave.DataLengthInSeconds() + 2));
            Console.WriteLine($"ended: {ended.IsSet}");
        }
        return 0;
    }
}
