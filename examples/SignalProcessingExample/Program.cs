using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using ElvaRo.WinForms.SignalProcessing;

namespace SignalProcessingExample
{
    /// <summary>
    /// A signal generator with its component editor above, and the power spectrum of its output
    /// below, calculated by SpectrumCalculator from each 1024 generated samples.
    /// </summary>
    internal sealed class MainForm : Form
    {
        private const int WindowLength = 1024;
        private readonly SignalGenerator generator = new SignalGenerator();
        private readonly SpectrumCalculator spectrumCalculator = new SpectrumCalculator();
        private readonly Panel spectrumPanel = new Panel();
        private readonly Label statusLabel = new Label();
        private readonly List<double> pending = new List<double>();
        private double[] spectrum = new double[0];
        private int blocks;

        public MainForm()
        {
            Text = "ElvaRo signal processing example";
            ClientSize = new Size(1000, 560);

            generator.Dock = DockStyle.Top;
            generator.Height = 270;
            generator.SamplingFrequency = 8000;
            generator.OutputInterval = 20;
            generator.ThreadType = ThreadType.Timer;
            generator.WaveFormSines.Add(new SineComponent { Frequency = 1000, Amplitude = 1 });
            generator.WaveFormSquares.Add(new SquareComponent { Frequency = 250, Amplitude = 0.5 });
            generator.UpdateUIFromWaveFormComponents();
            generator.DataGenerated += OnDataGenerated;

            statusLabel.Dock = DockStyle.Bottom;
            statusLabel.Height = 24;
            spectrumPanel.Dock = DockStyle.Fill;
            spectrumPanel.BackColor = Color.Black;
            spectrumPanel.Paint += OnSpectrumPaint;

            Controls.Add(spectrumPanel);
            Controls.Add(statusLabel);
            Controls.Add(generator);
            Shown += (s, e) => generator.Start();
            FormClosing += (s, e) => generator.StopRequest();
        }

        private void OnDataGenerated(DataGeneratedEventArgs args)
        {
            pending.AddRange(args.Samples[0]);
            while (pending.Count >= WindowLength)
            {
                double[] window = pending.GetRange(0, WindowLength).ToArray();
                pending.RemoveRange(0, WindowLength);
                // The forward transform holds real and imaginary parts in turn; the first half
                // covers 0 Hz up to half the sampling frequency.
                spectrumCalculator.PowerSpectrum(window, out double[] power);
                spectrum = new double[Math.Min(WindowLength, power.Length)];
                Array.Copy(power, spectrum, spectrum.Length);
                blocks++;
            }
            double peak = 0;
            foreach (double value in spectrum)
                peak = Math.Max(peak, value);
            statusLabel.Text = string.Format("{0} spectra of {1} samples at {2} Hz; highest value {3:0.###}",
                blocks, WindowLength, generator.SamplingFrequency, peak);
            spectrumPanel.Invalidate();
        }

        private void OnSpectrumPaint(object sender, PaintEventArgs e)
        {
            double peak = 1e-9;
            foreach (double value in spectrum)
                peak = Math.Max(peak, value);
            int width = spectrumPanel.ClientSize.Width, height = spectrumPanel.ClientSize.Height - 10;
            using (Pen pen = new Pen(Color.Lime))
            {
                for (int i = 1; i < spectrum.Length; i++)
                {
                    float x0 = (i - 1) * (float)width / spectrum.Length, x1 = i * (float)width / spectrum.Length;
                    float y0 = height - (float)(spectrum[i - 1] / peak * (height - 10));
                    float y1 = height - (float)(spectrum[i] / peak * (height - 10));
                    e.Graphics.DrawLine(pen, x0, y0, x1, y1);
                }
            }
        }

        [STAThread]
        private static void Main()
        {
            Application.EnableVisualStyles();
            Application.Run(new MainForm());
        }
    }
}
