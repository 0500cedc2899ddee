// The effect controller timer that animates the blink highlights. Blink colours: rbiwi the gradient, rbiwk map fills,
// rbiwj high-low series fills, rbiwn XY series, rbiwl polar sectors. m_cursorStoredByEffectTimer is read by ViewBase's
// repeated-move cursor restore. The frame loop (LanneRen.cs:673-679) stops the timer when no blink was drawn.
namespace ElvaRo.WPF.Charting
{
	using ColorRD = ElvaRo.RenderingDefinitions.ColorRD;
	using MediaColorExtensions = ElvaRo.RenderingDefinitions.MediaColorExtensions;

	public sealed partial class LightningChart
	{
		internal System.Windows.Threading.DispatcherTimer m_effectControllerTimer;
		internal System.Diagnostics.Stopwatch m_effectStopWatch;

		/// <summary>
		/// This method is used to create timer that updates blinking color effects.
		/// </summary>
		private void CreateEffectControllerTimer()
		{
			CreateTimer(ref m_effectControllerTimer, new NoArgumentEventHandler(m_effectControllerTimer_Tick), 10, false);

			m_effectControllerTimer.Start();
		}

		private void m_effectControllerTimer_Tick(object sender, System.EventArgs e)
		{
			// Ticks can still arrive while disposal is in progress. The handler must not touch the
			// stopwatch or views then.
			if (m_bDisposing)
				return;

			// Maps elapsed time onto a 0..100 phase that repeats every 2000 ms.
			double fGradientValue = (100d * ((double)m_effectStopWatch.ElapsedMilliseconds % 2000)) / 2000d;

			// The first half of the cycle (0..50) runs start to stop and the second half (50..100)
			// runs back again, so the colour goes back and forth once per 2 seconds without a jump.
			if (fGradientValue <= 50d)
			{
				rbiwi = MediaColorExtensions.ToColorRD(DefaultColors.BlinkGradientStart).CalculateGradient(MediaColorExtensions.ToColorRD(DefaultColors.BlinkGradientStop), fGradientValue * 2d);

				rbiwk = ColorRD.Black.CalculateGradient(ColorRD.White, fGradientValue * 2d);
				rbiwj = ColorRD.Black.CalculateGradient(ColorRD.White, fGradientValue * 2d);
				rbiwn = ColorRD.Black.CalculateGradient(ColorRD.White, fGradientValue * 2d);
				rbiwl = ColorRD.Black.CalculateGradient(ColorRD.White, fGradientValue * 2d);
			}
			else
			{
				rbiwi = MediaColorExtensions.ToColorRD(DefaultColors.BlinkGradientStop).CalculateGradient(MediaColorExtensions.ToColorRD(DefaultColors.BlinkGradientStart), (fGradientValue - 50d) * 2d);
				rbiwk = ColorRD.White.CalculateGradient(ColorRD.Black, (fGradientValue - 50d) * 2d);
				rbiwj = ColorRD.White.CalculateGradient(ColorRD.Black, (fGradientValue - 50d) * 2d);
				rbiwn = ColorRD.White.CalculateGradient(ColorRD.Black, (fGradientValue - 50d) * 2d);
				rbiwl = ColorRD.White.CalculateGradient(ColorRD.Black, (fGradientValue - 50d) * 2d);
			}

			// Every blink fill except the blink gradient is forced to alpha 128, about half
			// opacity, so the highlighted item shows through it.
			rbiwk = ColorRD.FromArgb(128, rbiwk);
			rbiwj = ColorRD.FromArgb(128, rbiwj);
			rbiwn = ColorRD.FromArgb(128, rbiwn);
			rbiwl = ColorRD.FromArgb(128, rbiwl);

			// The cursor in use is kept for ViewBase, which puts it back after two mouse moves at one spot.
			if (Cursor != MouseCursors.Default)
			{
				m_cursorStoredByEffectTimer = Cursor;
			}
			else
			{
				m_cursorStoredByEffectTimer = null;
			}

			(sender as System.Windows.Threading.DispatcherTimer).Stop();
			m_effectControllerTimer.Stop();

			// Drawing is skipped unless rendering is enabled.
			if (rbizv == RenderingState.DrawingEnabled)
			{
				RestrictView();
			}
		}
	}
}
