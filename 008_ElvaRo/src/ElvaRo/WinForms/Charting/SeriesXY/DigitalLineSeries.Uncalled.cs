// DigitalLineSeries: members that nothing in any part calls, on names declared nowhere, moved verbatim from DigitalLineSeries.cs
// (nothing in any part calls them by these names or by a scrambled name in their declaration-order slot; they read names declared nowhere). Kept out of the build; the README lists this file.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using ElvaRo.RenderingDefinitions;
using DpiHelper = ElvaRo.WPF.BindableCharting.DpiHelper;
namespace ElvaRo.WinForms.Charting.SeriesXY
{
public partial class DigitalLineSeries : BlockSeriesBase<uint[]>, ILevelTriggable, ISingleLineSeriesSolveResultReturningSeries, IDataReader, IRealtimeShiftable, ITrackable, ElvaRo.WinForms.Charting.DataCursor.IDataCursor<PointDouble2D>, ILegendBoxItem
{
		/// <summary>
		/// Prepare draw data for the data points in the specified range.
		/// </summary>
		/// <param name="minX">Minimum X-value</param>
		/// <param name="maxX">Maximum X-value</param>
		/// <param name="groupIndex">Time group index.</param>
		/// <param name="updateMode">Update mode.</param>
		internal void PrepareDrawData(double minX, double maxX, int groupIndex, int updateMode)
		{
			nauch = true;
			if (this.nauat < 1)
			{
				return;
			}
			int fTimeGrp = (int)natkp.xqrne((minX + maxX) / 2, false, null);
			Lcal xAxisTimeGroup;
			if (!natkp.HasScales() || !natkp.ConvertScreenToAxisValue(fTimeGrp, groupIndex, out xAxisTimeGroup))
			{
				xAxisTimeGroup = natkp.navbu;
			}
			int t_vTimePixelDistance = (int)xAxisTimeGroup.oqoit.Width;
			double[] t_vPixelsToValues;
			natkp.CoordsToValues(new int[] { (int)natkp.navbu.oqoit.Left, (int)natkp.navbu.oqoit.Right }, out t_vPixelsToValues, false);
			double dPointGain = (t_vPixelsToValues[1] - t_vPixelsToValues[0]) / natkp.navbu.oqoit.Width;
			if (dPointGain < 0)
				dPointGain *= -1; // get abs
			double gainChangeLog = Math.Log10(Math.Abs(dPointGain - this.m_dLastPointGain));
			// The draw data is rebuilt when nothing exists yet, the group width changed, or the
			// samples-per-pixel gain changed by more than 1e-6. Example: gain 0.01 to 0.0100001
			// gives log10 = -7, so no rebuild; an identical gain gives negative infinity, also no
			// rebuild.
			if ((this.naubk == null) || (this.m_iLastGroupWidth != t_vTimePixelDistance) || double.IsNaN(this.m_dLastPointGain) || (double.NegativeInfinity < gainChangeLog && -6 < gainChangeLog))
			{
				this.m_iLastGroupWidth = t_vTimePixelDistance;
				this.inhwi(t_vTimePixelDistance);
				naucg = true;
				this.m_iLastSegmentIndex = -1;
				this.m_dLastPointGain = dPointGain;
				this.m_dLastRealtimeX = double.MinValue;
				int arrayCount = this.naubk.GetLength(0);
				if ((m_segmentKinds == null) || (m_segmentKinds.Length != arrayCount))
				{
					m_segmentKinds = new RectType[arrayCount];
				}
			}
			int arrayFinalIndex = this.naubk.GetLength(0) - 1;
			int arrayIndex = this.naubn + 1;
			// The draw array is a ring; writing past its end wraps to 0 and marks it as full.
			if (arrayFinalIndex < arrayIndex)
			{
				arrayIndex = 0;
				this.naubm = true;
			}

			// A view range ending before the oldest stored draw X means the view moved backwards,
			// which forces a full rebuild.
			bool spanOrderRev = (maxX <= this.naubk[this.naubj, 0]);
			naucg |= (t_vTimePixelDistance != this.naubr || natkp.m_enumScrollMode != this.naubs || natkp.m_bReversed != this.naubt) | spanOrderRev;
			// In realtime mode for group 0, when the view is still behind both the scroll position
			// and the last drawn realtime X, the existing draw data is reused without new bits.
			if (naucg || updateMode != 2 || groupIndex != 0 || !(maxX < natkp.m_dScrollPos) || !(maxX < this.m_dLastRealtimeX))
			{
				if (this.nauco || naucg || !(maxX <= this.m_dLastBitX))
				{
					this.naubr = t_vTimePixelDistance;
					this.naubs = natkp.m_enumScrollMode;
					this.naubt = natkp.m_bReversed;
					this.naucc = minX;
					this.naucd = maxX;
					int wantedEndSegIndex = this.m_iLastSegmentIndex;
					int wantedEndValueIndex = this.m_iLastValueIndex;
					int wantedEndBitIndex = this.m_iLastBitIndex;
					bool prevValue = this.m_bLastValue;
					bool startFound = 0 <= this.m_iLastSegmentIndex;
					// Without a saved resume point, or when a rebuild is forced, drawing restarts
					// from the bit at minX.
					if (startFound == false || naucg)
					{
						this.ResetDrawState();

						if (maxX < this.m_dFirstSampleTimeStamp)
						{
							this.naubo = 0;
							return;
						}
						wantedEndSegIndex = this.FindSegmentAtTime(minX, out wantedEndValueIndex);
						if (wantedEndSegIndex < 0)
						{
							this.naubo = 0;
							return;
						}
						// Time of the first bit of the uint found at minX; the bit within it is
						// the offset from there, floored at 0.
						double fSegTs1 = this.m_dFirstSampleTimeStamp + ((naucj[wantedEndSegIndex] + wantedEndValueIndex) * 32L) / m_dSamplingFrequency;
						wantedEndBitIndex = (int)((minX - fSegTs1) * m_dSamplingFrequency);
						if (wantedEndBitIndex < 0)
						{
							wantedEndBitIndex = 0;
						}
						this.m_dTickStartX = double.NaN;
						this.m_dLastMarkX = double.NaN;
						this.m_bTickStarted = false;
						this.m_currentKind = RectType.emjjz;
						this.m_dLastBitX = double.NaN;
						this.naubm = false;
						this.naubn = 0;
						arrayIndex = this.naubn;
						this.m_iLastGroupWidth = t_vTimePixelDistance;
						this.m_dLastPointGain = dPointGain;
						startFound = false;
					}

					int endSampleIdx;
					int endSegIndex = this.FindSegmentAtTime(maxX, out endSampleIdx);

					int maxBitIndex;
					if (endSegIndex < 0)
					{
						endSegIndex = (this.nauas - 1);
						if (endSegIndex < 0)
						{
							endSegIndex = (this.nauaq - 1);
						}
						endSampleIdx = this.lockedBlocks[endSegIndex].Length - 1;
						maxBitIndex = 31;
					}
					else
					{
						// Time just after the last bit of the uint at maxX; if maxX is beyond it
						// the whole uint is drawn.
						double fSegTs1 = this.m_dFirstSampleTimeStamp + ((naucj[endSegIndex] + endSampleIdx + 1) * 32L) / m_dSamplingFrequency;
						if (fSegTs1 <= maxX)
						{
							maxBitIndex = 31;
						}
						else
						{
							maxBitIndex = (int)((maxX - fSegTs1) * m_dSamplingFrequency);
							// A non-positive or out-of-range bit offset falls back to drawing all
							// 32 bits of the last uint.
							if (maxBitIndex <= 0 || 31 < maxBitIndex)
							{
								maxBitIndex = 31;
							}
						}
					}

					// Nothing new since the last call: the resume point already equals the end
					// position.
					if (endSegIndex == wantedEndSegIndex && wantedEndBitIndex == maxBitIndex)
					{
						return;
					}
					if (startFound == false)
					{
						// On a fresh start the level of the start bit seeds the previous value so
						// the first real edge is detected correctly.
						prevValue = (this.lockedBlocks[wantedEndSegIndex][wantedEndValueIndex] & (1 << wantedEndBitIndex)) != 0;
					}

					double X = this.m_dFirstSampleTimeStamp + (((this.naucj[wantedEndSegIndex] + wantedEndValueIndex) * 32L) + wantedEndBitIndex) / m_dSamplingFrequency;

					//continue from the bit after the start bit
					bool dataEnded = false;
					// Advance past the start bit, carrying into the next uint and next segment and
					// wrapping at the segment array end; reaching the newest segment index means
					// there is no more data.
					wantedEndBitIndex++;
					if (31 < wantedEndBitIndex)
					{
						wantedEndBitIndex = 0;
						wantedEndValueIndex++;
						if (this.lockedBlocks[wantedEndSegIndex].Length <= wantedEndValueIndex)
						{
							wantedEndValueIndex = 0;
							wantedEndSegIndex++;
							if (this.nauaq <= wantedEndSegIndex)
							{
								wantedEndSegIndex = 0;
							}
							if (wantedEndSegIndex == this.nauas)
							{
								dataEnded = true;
							}
						}
					}

					if (!dataEnded)
					{
						if (double.IsNaN(this.m_dLastMarkX))
						{
							this.m_dLastMarkX = X;
						}

						if (startFound == false)
						{
							// The first level is opened as a one-sample-wide horizontal run at the
							// start bit.
							double testout = X + (1 / m_dSamplingFrequency);
							if (prevValue)
							{
								this.m_currentKind = RectType.High;
								this.inhwg(ref arrayIndex, X, testout, naubq, X, m_dDigitalHigh, testout, m_dDigitalHigh, true);
								this.m_segmentKinds[naubn] = RectType.High;
							}
							else
							{
								this.m_currentKind = RectType.Low;
								this.inhwg(ref arrayIndex, X, testout, naubq, X, m_dDigitalLow, testout, m_dDigitalLow, true);
								this.m_segmentKinds[naubn] = RectType.Low;
							}
						}

						int startBitIndex = wantedEndBitIndex;
						int segIndex = wantedEndSegIndex;
						while (true)
						{
							if (segIndex == this.nauaq)
							{
								segIndex = 0;
							}
							int maxValueIndex = (segIndex != endSegIndex) ? this.lockedBlocks[segIndex].Length - 1 : endSampleIdx;
							for (int valueIndex = wantedEndValueIndex; valueIndex <= maxValueIndex; valueIndex++)
							{
								int maxBitIdx = (segIndex == endSegIndex && valueIndex == endSampleIdx) ? maxBitIndex : 31;
								double fSegmentStartTs = this.m_dFirstSampleTimeStamp + (((this.naucj[segIndex] + valueIndex) * 32.0) / m_dSamplingFrequency);
								uint allBits = this.lockedBlocks[segIndex][valueIndex];
								bool value = (allBits == uint.MaxValue);
								// A whole uint of all zeros or all ones has no edge, so it is
								// added as a single step at its start instead of 32.
								if (startBitIndex == 0 && maxBitIdx == 31 && (allBits == 0 || value))
								{
									//optimized for 0x00000000 and 0xffffffff
									this.m_dLastBitX = fSegmentStartTs + (maxBitIdx / this.m_dSamplingFrequency);
									this.AddBitToDrawData(ref prevValue, ref arrayIndex, dPointGain, fSegmentStartTs, value);
								}
								else
								{
									for (int bitIndex = startBitIndex; bitIndex <= maxBitIdx; bitIndex++)
									{
										value = ((allBits & (1 << bitIndex)) != 0);
										double curBitTs = fSegmentStartTs + (bitIndex / m_dSamplingFrequency);
										this.m_dLastBitX = curBitTs;
										this.AddBitToDrawData(ref prevValue, ref arrayIndex, dPointGain, curBitTs, value);
									}
									// Only the first uint starts mid-word; later uints are read
									// from bit 0.
									startBitIndex = 0;
								}
							}
							wantedEndValueIndex = 0;
							if (segIndex == endSegIndex)
							{
								break;
							}
							segIndex++;
						}
						// Only realtime mode for group 0 records the last drawn X used to skip
						// redraws.
						if (updateMode == 2 && groupIndex == 0)
						{
							this.m_dLastRealtimeX = this.m_dLastBitX;
						}
						// The resume point lets the next call continue from the last drawn bit
						// instead of redrawing the whole range.
						this.m_iLastSegmentIndex = endSegIndex;
						this.m_iLastValueIndex = endSampleIdx;
						this.m_iLastBitIndex = maxBitIndex;
						this.m_bLastValue = prevValue;
						this.nauco = false;
						naucg = false;
					}
				}
			}
			nauce = natkp.navbt.vuomg;
			if (natkp.m_bReversed)
			{
				nauce = -nauce;
				naubu = natkp.navbu.oqoit.Right;
			}
			else
			{
				naubu = natkp.navbu.oqoit.Left;
			}

			float topCoord;
			float heightFloat;
			natkq.GetGraphSegmentTopAndHeight(out topCoord, out heightFloat);
			//value range -1 to 1, 1 = top of graph, -1 = bottom of graph

			naucf = -heightFloat / (natkq.m_dMaximum - natkq.m_dMinimum);
			naubv = topCoord;
			if (natkq.m_bReversed)
			{
				naucf = -naucf;
			}
			else
			{
				naubv += heightFloat;
			}
			// naubn ends on the last written draw entry; once the ring has wrapped, naubj points
			// to the oldest entry just after it.
			if (arrayIndex != this.naubn)
			{
				naubn = arrayIndex - 1;
				if (naubn < 0)
				{
					naubn = arrayFinalIndex;
				}
				if (this.naubm)
				{
					naubj = naubn + 1;
					if (arrayFinalIndex < naubj)
					{
						naubj = 0;
					}
				}
			}
			this.inhwk(minX);

			// Draw data that lies entirely outside minX..maxX is marked as having nothing to
			// render.
			if (maxX < this.naubk[this.nauay, 0])
			{
				this.naubo = 0;
			}
			if (this.naubk[this.naubn, 2] < minX)
			{
				this.naubo = 0;
			}
		}
// --- moved members end ---
}
}
