/*
 * Stores a series' data as a ring buffer of blocks. m_blocks holds the blocks and mtzro holds each
 * occupied slot's starting point offset, with -1 for empty slots. mtzpw is the oldest occupied
 * slot, mtzpx the next write slot, mtzpv the capacity, mtzpy the occupied count and mtrbu the
 * total point count. AddBlock appends under the muano lock and grows the ring when full, keeping
 * the blocks in order. DropBlocksBefore removes the oldest blocks and ReindexAfterDrop shifts the
 * offsets back to zero. SetBlocks replaces the array and RebuildBlockIndices recomputes every
 * count from scratch.
 */
using ElvaRo.WPF.ChartingMVVM.Axes;
using ElvaRo.WPF.ChartingMVVM.Views.ViewXY;
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Runtime.CompilerServices;

namespace ElvaRo.WPF.ChartingMVVM.SeriesXY;

[Serializable]
[Description("Typed base class for block series.")]
public abstract class BlockSeriesBase<BLOCKDATATYPE> : BlockSeriesBase
{
	/// <summary>
	/// Ring storage; its length always equals mtzpv after Construct, SetBlocks or a resize in
	/// AddBlock.
	/// </summary>
	[NonSerialized]
	internal BLOCKDATATYPE[] m_blocks;

	public BlockSeriesBase()
	{
	}

	public BlockSeriesBase(ViewXY owner, AxisX axisX, AxisY axisY)
		: base(owner, axisX, axisY)
	{
	}

	public override void Clear()
	{
		base.Clear();
		mueii();
	}

	/// <summary>
	/// Draw data is freed only on an explicit dispose, but the block array is released in both
	/// cases.
	/// </summary>
	protected override void Dispose(bool disposing)
	{
		if (disposing)
		{
			FreeDrawData(true);
		}
		m_blocks = null;
		base.Dispose(disposing);
	}

	/// <summary>
	/// The ring starts with ciSampleBlocksInitCount empty slots, and mtzro is kept the same length
	/// as m_blocks.
	/// </summary>
	protected override void Construct()
	{
		base.Construct();
		m_blocks = new BLOCKDATATYPE[ciSampleBlocksInitCount];
		mtzro = new int[ciSampleBlocksInitCount];
		mtzpv = m_blocks.GetLength(0);
	}

	/// <summary>
	/// Replaces all blocks at once. Because mtzpx is set to the occupied count, the next write
	/// lands right after the filled slots only when those slots sit at the front of the array.
	/// </summary>
	internal void SetBlocks(BLOCKDATATYPE[] blocks, bool keepState = false)
	{
		muejd(keepState);
		m_blocks = blocks;
		mtzrt = true;
		mtzqp = null;
		RebuildBlockIndices();
		mtzpx = mtzpy;
		mtzpv = blocks?.GetLength(0) ?? 0;
	}

	/// <summary>
	/// Walks every slot and skips null ones. Each non-null slot gets the running point total as its
	/// offset, so blocks of 100 and 50 points get offsets 0 and 100 and leave mtrbu at 150.
	/// </summary>
	private void RebuildBlockIndices()
	{
		mtrbu = 0;
		mtzpy = 0;
		DigitalLineSeries digitalSeries = (object)this as DigitalLineSeries;
		if (digitalSeries != null)
		{
			digitalSeries.muagt = 0L;
		}
		if (m_blocks != null)
		{
			if (mtzro == null || mtzro.Length != m_blocks.GetLength(0))
			{
				mtzro = new int[m_blocks.GetLength(0)];
			}
			for (int i = 0; i < m_blocks.GetLength(0); i++)
			{
				if (m_blocks[i] != null)
				{
					mtzro[i] = mtrbu;
					// For DigitalLineSeries, the point total comes from the length of its own
					// block array, while muahl(i) accumulates separately into muagt.
					if (digitalSeries != null)
					{
						digitalSeries.muagt += digitalSeries.muahl(i);
						mtrbu += digitalSeries.m_blocks[i].Length;
					}
					else
					{
						mtrbu += muahl(i);
					}
					mtzpy++;
				}
			}
		}
		mueii();
	}

	internal void AdjustToAxis(AxisX axis, double value)
	{
	}

	/// <summary>
	/// The base versions of these per-block queries throw, so any path that reaches them needs an
	/// override.
	/// </summary>
	internal virtual double GetBlockLastX(int blockIndex)
	{
		throw new NotImplementedException(jjkxj.mudtt(55172));
	}

	internal virtual int GetOldestBlockPointCount()
	{
		throw new NotImplementedException(jjkxj.mudtt(55189));
	}

	/// <summary>
	/// Reads the point count before clearing the slot. It then marks the slot -1 and advances the
	/// oldest index, wrapping to 0 at capacity.
	/// </summary>
	internal virtual int RemoveOldestBlock()
	{
		int result = GetOldestBlockPointCount();
		m_blocks[mtzpw] = default(BLOCKDATATYPE);
		mtzro[mtzpw] = -1;
		mtzpy--;
		mtzpw++;
		if (mtzpw == mtzpv)
		{
			mtzpw = 0;
		}
		return result;
	}

	[MethodImpl(MethodImplOptions.AggressiveInlining)]
	internal virtual int GetBlockPointCount(BLOCKDATATYPE block)
	{
		throw new NotImplementedException(jjkxj.mudtt(55270));
	}

	internal override void muatd()
	{
		if (mtzrq != null)
		{
			mtzrq.Dispose();
			mtzrq = null;
		}
	}

	internal override void FreeDrawData(bool full = false)
	{
		base.FreeDrawData(full);
		mtzrp.Reset();
	}

	/// <summary>
	/// mtzrd is cleared only for the muahq lookup and restored afterwards. XMax becomes the X of
	/// the point at index mueim() - 1.
	/// </summary>
	internal virtual void UpdateXMax()
	{
		if (m_blocks != null)
		{
			bool busy = mtzrd;
			mtzrd = false;
			if (muahq(mueim() - 1, out var point))
			{
				mtzrp.XMax = point.m_X;
			}
			mtzrd = busy;
		}
	}

	internal virtual int GetBlockIndexAt(double xValue)
	{
		throw new NotImplementedException();
	}

	/// <summary>
	/// Subtracts the new oldest block's offset from every occupied slot, walking forward from mtzpw
	/// with wraparound. Example: offsets 300, 400 and 550 after dropping 300 points become 0, 100
	/// and 250, and mtrbu goes from 700 to 400.
	/// </summary>
	internal virtual void ReindexAfterDrop(int droppedPointCount)
	{
		int index = mtzpw;
		int offset = mtzro[index];
		for (int i = 0; i < mtzpy; i++)
		{
			mtzro[index++] -= offset;
			if (mtzpv <= index)
			{
				index = 0;
			}
		}
		// The remaining slots are the empty ones, and they are marked -1.
		for (int j = mtzpy; j < mtzpv; j++)
		{
			mtzro[index++] = -1;
			if (mtzpv <= index)
			{
				index = 0;
			}
		}
		// Both mtzpz and mtzqf restart at the oldest block, and mtzqg takes that block's offset,
		// which is 0 after the shift.
		mtzpz = mtzpw;
		mtzqf = mtzpw;
		mtzqg = mtzro[mtzqf];
		mtrbu -= droppedPointCount;
		mtzrl = true;
		mtzrp.PointCount = mtrbu;
	}

	[MethodImpl(MethodImplOptions.AggressiveInlining)]
	internal int AddBlock(BLOCKDATATYPE block, bool notify)
	{
		if (mtqxf)
		{
			throw new ObjectDisposedException(jjkxj.mudtt(55287), jjkxj.mudtt(55261));
		}
		if ((object)block == null)
		{
			return mtrbu;
		}
		if (GetBlockPointCount(block) == 0)
		{
			return mtrbu;
		}
		lock (muano)
		{
			if (mtzrd)
			{
				throw new Exception(jjkxj.mudtt(54838) + mtzry);
			}
			// mtzsi is called with true here and with false on each normal exit inside the lock,
			// so any new early return must also call mtzsi(..., false).
			mtzsi(jjkxj.mudtt(54877), true);
			mtzpy++;
			int targetIndex = mtzpv;
			bool resized = false;
			// Grows the ring by ciSampleBlocksInitCount and moves the wrapped slots 0..mtzpw-1 to
			// the new tail so order is kept. Example: with capacity 4, mtzpw 2 and blocks in
			// 2,3,0,1, capacity becomes 8, slots 0 and 1 move to 4 and 5, and mtzpx goes from 2 to
			// 6.
			if (mtzpv < mtzpy)
			{
				resized = true;
				mtzpv += ciSampleBlocksInitCount;
				Array.Resize(ref m_blocks, mtzpv);
				Array.Resize(ref mtzro, mtzpv);
				for (int sourceIndex = 0; sourceIndex <= mtzpw - 1; sourceIndex++)
				{
					if (mtzpv <= targetIndex)
					{
						targetIndex = 0;
					}
					// A moved block must never overwrite an occupied slot; the loop stops at the
					// first empty source slot.
					if (m_blocks[targetIndex] != null)
					{
						throw new Exception(jjkxj.mudtt(54956));
					}
					if (m_blocks[sourceIndex] == null)
					{
						break;
					}
					m_blocks[targetIndex] = m_blocks[sourceIndex];
					mtzro[targetIndex] = mtzro[sourceIndex];
					targetIndex++;
					m_blocks[sourceIndex] = default(BLOCKDATATYPE);
					mtzro[sourceIndex] = -1;
				}
				// Indices that pointed into the moved front part are shifted by the growth amount
				// and wrapped with modulo.
				if (mtzpx <= mtzpw)
				{
					mtzpx += mtzpv - ciSampleBlocksInitCount;
					if (mtzpv <= mtzpx)
					{
						mtzpx %= mtzpv;
					}
				}
				if (mtzqf < mtzpw)
				{
					mtzqf += mtzpv - ciSampleBlocksInitCount;
					if (mtzpv <= mtzqf)
					{
						mtzqf %= mtzpv;
					}
				}
				if (mtzpz < mtzpw && ciSampleBlocksInitCount < mtzpv - ciSampleBlocksInitCount)
				{
					mtzpz += mtzpv - ciSampleBlocksInitCount;
					if (mtzpv <= mtzpz)
					{
						mtzpz %= mtzpv;
					}
				}
			}
			if (mtzpx == mtzpv)
			{
				mtzpx = 0;
			}
			// An occupied write slot rolls back the count increment and returns -1 with the ring
			// unchanged.
			if (m_blocks[mtzpx] != null)
			{
				mtzpy--;
				mtzsi(jjkxj.mudtt(54877), false);
				return -1;
			}
			m_blocks[mtzpx] = block;
			// The new block's offset is the total before it is added, so with a total of 300 a
			// 100-point block gets offset 300 and the total becomes 400.
			mtzro[mtzpx++] = mtrbu;
			if (mtzpx == mtzpw && mtzpy < mtzpv)
			{
				Console.WriteLine(string.Format(jjkxj.mudtt(55033), DateTime.Now, resized, mtzpx, mtzpw, mtzpy, mtzpv));
			}
			mtrbu += GetBlockPointCount(block);
			UpdateXMax();
			mtzrs[0] = true;
			mtzrs[1] = true;
			mtzrt = true;
			if (jjkrh.mttkf(mtqcj, false) && mtqcj.mtuvg == 0)
			{
				mtzru = !notify;
			}
			mueii();
			if (resized)
			{
				mueij();
			}
			mtzsi(jjkxj.mudtt(54877), false);
			mtzrp.Reset();
		}
		// Notification is sent after the lock is released.
		if (notify)
		{
			muegl(this, this, 0u, "");
		}
		return mtrbu;
	}

	[Conditional("DEBUG")]
	private void CheckBlocksContiguous()
	{
		bool inFilledRun = m_blocks[0] != null;
		int transitions = 0;
		for (int i = 1; i < mtzpv; i++)
		{
			if (m_blocks[i] != null)
			{
				if (!inFilledRun)
				{
					transitions++;
					inFilledRun = true;
				}
			}
			else if (inFilledRun)
			{
				transitions++;
				inFilledRun = false;
			}
		}
		if (2 < transitions)
		{
			System.Diagnostics.Debugger.Break();
		}
	}

	[Conditional("DEBUG")]
	private void CheckBlockCount()
	{
		int count = 0;
		for (int i = 0; i < mtzpv; i++)
		{
			if (m_blocks[i] != null)
			{
				count++;
			}
		}
		if (count != mtzpy)
		{
			System.Diagnostics.Debugger.Break();
		}
	}

	/// <summary>
	/// Returns without work when xValue is not above mueio(). A block is dropped only when its last
	/// X is below xValue, so a block spanning 8 to 12 survives a cut at 10.
	/// </summary>
	internal void DropBlocksBefore(double xValue, bool notify = true)
	{
		if (xValue <= mueio())
		{
			return;
		}
		if (mtqxf)
		{
			throw new ObjectDisposedException(jjkxj.mudtt(55681), jjkxj.mudtt(55750));
		}
		lock (muano)
		{
			if (mtzrd)
			{
				throw new Exception(jjkxj.mudtt(55348) + mtzry);
			}
			mtzsi(jjkxj.mudtt(55491), true);
			int blockCountBefore = mtzpy;
			int droppedPointCount = 0;
			while (0 < mtzpy && GetBlockLastX(mtzpw) < xValue)
			{
				droppedPointCount += RemoveOldestBlock();
			}
			if (blockCountBefore == mtzpy)
			{
				mtzsi(jjkxj.mudtt(55491), false);
			}
			else
			{
				ReindexAfterDrop(droppedPointCount);
				// A stored mtzrn index that mueil can no longer resolve after the reindex is reset
				// to -1.
				if (0 <= mtzrn && !mueil(mtzrn, ref mtzqf, ref mtzqg, out var _))
				{
					mtzrn = -1;
				}
				mtzsi(jjkxj.mudtt(55491), false);
				mueii();
				mueik();
			}
		}
	}

	/// <summary>
	/// Returns the total point count across all occupied blocks.
	/// </summary>
	public int ActualPointCount()
	{
		if (mtqxf)
		{
			throw new ObjectDisposedException(jjkxj.mudtt(55509), jjkxj.mudtt(56123));
		}
		return mtrbu;
	}
}
