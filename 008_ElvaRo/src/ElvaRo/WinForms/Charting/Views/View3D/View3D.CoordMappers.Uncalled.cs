// First-commit nested class of View3D.CoordMappers.cs, moved here verbatim (kept out of the build): a decompiled parallel series
// hit-test worker (the job of View3D.HitTestAndWheel HitTestSeries, which now runs 016's UpdateListWithNearestSeries); nothing uses it, and it is written on names declared nowhere (SeriesBase3D.nauoc, View3D.dgnen; gtayl is an empty
// session stub). The README lists this file.
using System;
using System.Collections.Generic;
using SharpDX;

namespace ElvaRo.WinForms.Charting.Views.View3D
{
	public partial class View3D : View3DBase
	{
		private sealed class SeriesHitTester
		{
			public int X;

			public int Y;

			public SharpDX.Ray Ray;

			public UserInteractiveDeviceEventArgs EventArgs;

			public object SyncRoot;

			public List<gtayl> Hits;

			public SeriesHitTester()
			{
			}

			internal void TestSeries(ElvaRo.WinForms.Charting.Series3D.SeriesBase3D series)
			{
				// Set before the visibility check, so hidden series are marked too.
				series.nauoc = true;
				float single;
				if (series.m_bVisible && series.IsPositionOver(this.X, this.Y, this.Ray, out single, false))
				{
					gtayl _gtayl = View3D.dgnen(this.EventArgs, single, series);
					// Only the shared list is locked. The hit test itself runs outside the lock,
					// so hits arrive in completion order.
					lock (this.SyncRoot)
					{
						this.Hits.Add(_gtayl);
					}
				}
			}
		}
	}
}
