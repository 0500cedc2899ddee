#region Using directives
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using ElvaRo;
using ElvaRo.Common;
using ElvaRo.RenderingDefinitions;
using ElvaRo.WPF;
using ElvaRo.WPF.ChartingMVVM;
using ElvaRo.WPF.ChartingMVVM.Axes;
using ElvaRo.WPF.ChartingMVVM.SeriesXY;
using ElvaRo.WPF.ChartingMVVM.Titles;
using ElvaRo.WPF.ChartingMVVM.TypeConverters;
using ElvaRo.Common.InternalExtensions;
using InternalEnums = ElvaRo.Common.InternalEnums;
#endregion

namespace ElvaRo.WPF.ChartingMVVM.Views.ViewXY
{
    using PointDouble2D = ElvaRo.WPF.ChartingMVVM.PointDouble2D;
    using Point2D = ElvaRo.WPF.ChartingMVVM.PointDouble; // pnLockedPos holds BorderedFilledTitle.m_pointLockedValuePosition
    using FillStyle = ElvaRo.WPF.ChartingMVVM.RectFillStyle; // Fill.m_enumStyle's type
	/// <summary>
	///  [Keywords: Serializable]  Class used to add titles within a small bounding box around other graph objects which does not overlap with
	///  any other objects. If locating the titles is not successful, they are placed in the center of each graph object.
	/// </summary>
	[System.Serializable]
	[TypeConverter(typeof(GeneralTypeConverter))]
	[Description("Automatic titles placement.")]
	public class AutoLabelLocator : ChartNode
	{
		#region Fields

		[System.NonSerialized]
		internal List<AutoLabelItem> m_listItems;
		/// <summary>
		/// Count of m_listItems. Every add and remove must update it, because the loops use it
		/// instead of Count.
		/// </summary>
		int m_iCountListItems;
		[System.NonSerialized]
		List<BatchTextDrawItem> m_listNonMovableItems;
		/// <summary>
		/// Count of m_listNonMovableItems, kept in step with the list the same way.
		/// </summary>
		int m_iCountNonMovableItems;
		/// <summary>
		/// Screen coordinates of each series' visible data, used for line-overlap and crossing
		/// pruning.
		/// </summary>
		[System.NonSerialized]
		Dictionary<SeriesBaseXY, PointFloat[]> m_dictionarySeriesPoints;
		/// <summary>
		/// When true, every recalculation rebuilds the candidates.
		/// </summary>
		internal bool m_bXAxisScrolling;
		internal bool m_bEnableSeriesTitleAutoPlacement;
		internal ElvaRo.Common.InternalEnums.Destination m_prevGDIDestination;
		/// <summary>
		/// Starts true so the first CalculateLocations call computes positions.
		/// </summary>
		internal bool m_bRecalculate = true;
		bool m_bSearchCrossingPoint = true;
		bool m_bCheckSeriesDataOverlapping = true;
		uint m_uMaxLocationCandidates = 50;
		bool m_bCalculateMaxDistance = true;
		internal bool m_bUseSeriesTitleLocationsFromForm = true;

		#endregion

		#region Constructor

		/// <summary>
		/// Constructor of the Automatic label placement feature.
		/// </summary>
		public AutoLabelLocator()
		{
			Construct();
		}

		/// <summary>
		/// Parent constructor.
		/// </summary>
		/// <param name="owner"></param>
		public AutoLabelLocator(ViewXY owner) : base(owner)
		{
			Construct();
		}

		/// <summary>
		/// Runs after Deserialization.
		/// </summary>
		/// <param name="context"></param>
		[System.Runtime.Serialization.OnDeserialized]
		protected void OnDeserialized(System.Runtime.Serialization.StreamingContext context)
		{
			// NonSerialized fields are null after deserialization and are recreated empty here.
			m_listItems = new List<AutoLabelItem>(50);
			m_listNonMovableItems = new List<BatchTextDrawItem>(0);
			m_dictionarySeriesPoints = new Dictionary<SeriesBaseXY, PointFloat[]>(20);
			m_iCountListItems = 0;
			m_iCountNonMovableItems = 0;
		}

		/// <summary>
		/// Disposes the component.
		/// </summary>
		/// <param name="disposing">True when called from Dispose(), false when called from the finalizer.</param>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				// Non-movable items are disposed only on an explicit Dispose; the field is cleared
				// either way.
				if (m_listNonMovableItems != null)
				{
					m_listNonMovableItems.DisposeAllAndClear();
				}
			}
			m_listNonMovableItems = null;

			base.Dispose(disposing);
		}
		void Construct()
		{
			m_listItems = new List<AutoLabelItem>(50);
			m_listNonMovableItems = new List<BatchTextDrawItem>(0);
			m_dictionarySeriesPoints = new Dictionary<SeriesBaseXY, PointFloat[]>(20);
		}

		#endregion

		#region Overriden methods
		/// <summary>
		/// Set subnode owners
		/// </summary>
		/// <param name="ownerNode"></param>
		/// <returns>Success</returns>
		[Description("Set subnode owners.")]
		internal override bool SetSubNodeOwners(IChartNodeInt ownerNode)
		{
			bool bRetVal = base.SetSubNodeOwners(ownerNode);
			// Recreates the collections if they are missing when owners are set.
			if (m_listItems == null)
			{
				Construct();
			}
			return bRetVal;
		}
		#endregion

		#region used internally
		internal void FullRecalculatePositions()
		{
			lock (m_listItems)
			{
				// Keeps non-movable titles and sets up a complete rebuild on the next
				// CalculateLocations.
				ClearItemList();
				m_iCountListItems = 0;
				m_dictionarySeriesPoints.Clear();
				ClearLocations(true);
				m_bRecalculate = true;
				Reset();
			}
		}

		internal void ClearItems()
		{
			lock (m_listItems)
			{
				// The count is zeroed before ClearLocations, so only the series point cache is
				// cleared there.
				ClearItemList();
				m_listNonMovableItems.DisposeAllAndClear();
				m_iCountListItems = 0;
				m_dictionarySeriesPoints.Clear();
				ClearLocations(false);
				m_bRecalculate = true;
			}
		}

		void ClearItemList()
		{
			foreach (AutoLabelItem item in m_listItems)
			{
				if (item.m_drawItem != null)
					item.m_drawItem.Dispose();
			}	

			m_listItems.Clear();
		}

		internal void ClearNonMovableItems()
		{
			m_listNonMovableItems.DisposeAllAndClear();

			m_iCountNonMovableItems = 0;
		}

		internal void AddItem(AutoLabelItem item)
		{
			lock (m_listItems)
			{
				#region find possible and already existing
				// Items are matched by related object. An item with no related object never
				// matches and is always added as new.
				int nExisted = -1;
				for (int i = 0; i < m_iCountListItems; i++)
				{
					if (item.m_drawItem.m_objectRelated != null && item.m_drawItem.m_objectRelated == m_listItems[i].m_drawItem.m_objectRelated)
					{
						nExisted = i;
						break;
					}
				}
				#endregion

				if (nExisted < 0)
				{
					#region Not found: add new
					m_listItems.Add(item);
					m_iCountListItems++;
					m_bRecalculate = true;
					#endregion
				}
				else
				{
					#region Found: update position
					// An existing item only takes the new position; this does not request
					// recalculation.
					m_listItems[nExisted].m_drawItem.m_pnLocation = item.m_drawItem.m_pnLocation;
					#endregion
				}
			}
		}

		internal void AddNonMovableTitle(BatchTextDrawItem item)
		{
			// Items added here are disposed by ClearNonMovableItems, ClearItems and Dispose.
			m_listNonMovableItems.Add(item);
			m_iCountNonMovableItems++;
		}

		internal void AddNonMovableTitle(List<BatchTextDrawItem> listBatchAxisLabels)
		{
			if (listBatchAxisLabels != null)
				if (0 < listBatchAxisLabels.Count)
				{
					m_listNonMovableItems.AddRange(listBatchAxisLabels);
					m_iCountNonMovableItems = m_iCountNonMovableItems + listBatchAxisLabels.Count;
				}
		}

		internal void AddSeriesPoints(BlockSeriesBase series)
		{
			PointFloat[] aSeriesData = GetSeriesData(series);
			if (aSeriesData == null)
				return;

			if (m_dictionarySeriesPoints.ContainsKey(series))
			{
				m_dictionarySeriesPoints.Remove(series);
			}
			m_dictionarySeriesPoints.Add(series, aSeriesData);
		}

		internal void AddSeriesPoints(PointLineSeriesBase series)
		{
			PointFloat[] aSeriesData = GetSeriesData(series);
			if (aSeriesData == null)
				return;

			if (m_dictionarySeriesPoints.ContainsKey(series))
			{
				m_dictionarySeriesPoints.Remove(series);
			}
			m_dictionarySeriesPoints.Add(series, aSeriesData);
		}

		internal void AddSeriesPoints(LineCollection series)
		{
			PointFloat[] aSeriesData = GetSeriesData(series);
			if (aSeriesData == null)
				return;

			if (m_dictionarySeriesPoints.ContainsKey(series))
			{
				m_dictionarySeriesPoints.Remove(series);
			}
			m_dictionarySeriesPoints.Add(series, aSeriesData);
			// Only the line collection overload requests recalculation.
			m_bRecalculate = true;
		}

		/// <summary>
		/// Actually calculate the locations of the titles. Regularly called, if a property of the titles or axis changes.
		/// </summary>
		public void CalculateLocations()
		{
			if (m_chart == null) return;
			if (m_chart.m_viewXY == null) return;
			lock (m_listItems)
			{
				// Leaving print mode forces a full recalculation, because the print layout may
				// differ from the screen one.
				m_bRecalculate = m_bRecalculate || (m_prevGDIDestination == Common.InternalEnums.Destination.Print && m_chart.m_destinationGDI != Common.InternalEnums.Destination.Print);
				#region if some autolabelitem has no available locations points, recalculate
				if (m_listItems != null)
				{
					int miss = 0;
					for (int i = 0; i < m_iCountListItems; i++)
					{
						if (m_listItems[i].m_aAvailableLocations == null && m_listItems[i].m_aAvailableLocationsAsValues == null)
							miss++;
					}
					// Also forces recalculation when no item has candidates in either form. With
					// zero items this is true too, but the count check below then skips the work.
					if (miss == m_iCountListItems)
						m_bRecalculate = true;
				}
				#endregion

				if (m_bRecalculate)
				{
					if (m_listItems != null)
						if (0 < m_iCountListItems)
						{
							#region  Determine vector of potential locations
							// Candidates are rebuilt when the X axis scrolls, when output switches
							// from print back to screen, or when any item has no candidate that
							// touches the graph.
							bool bRecalcPotentials = m_bXAxisScrolling || (m_prevGDIDestination == Common.InternalEnums.Destination.Print && m_chart.m_destinationGDI != Common.InternalEnums.Destination.Print);
							if (bRecalcPotentials == false)
							{
								for (int i = 0; i < m_iCountListItems; i++)
								{
									if (HasValidLocation(m_listItems[i]) == false)
									{
										bRecalcPotentials = true;
									}
								}
							}
							if (bRecalcPotentials)
							{
								ClearLocations(false);
								FindAvailableLocations();
							}
							#endregion

							// SortLocations runs only on freshly built candidates. Sorting old
							// ones again would reshuffle titles that were already settled.
							if (bRecalcPotentials && m_bCalculateMaxDistance)
							{
								SortLocations();
							}

							if (bRecalcPotentials)
							{
								RandomizeLocations();
							}

							#region Switch overlapping items one by one
							// Each overlapping item is tried once. On success it leaves the list
							// and the index stays, otherwise the index advances, so the loop
							// always ends. Items that found no free spot stay at their candidate
							// 0.
							List<AutoLabelItem> listOL = GetOverlappingItems();
							int i1 = 0;
							while (0 < listOL.Count && i1 < listOL.Count)
							{
								if (SwitchLocation(listOL[i1]))
								{
									listOL.RemoveAt(i1);
								}
								else
								{
									i1++;
								}
							}
							#endregion
						}
					// Cleared even when there were no items, so an empty chart does not recompute
					// on every call.
					m_bRecalculate = false;
				}
				// Stored for the next call's print-to-screen check and for HasValidLocation's
				// destination check.
				m_prevGDIDestination = m_chart.m_destinationGDI;
			}
		}

		/// <summary>
		/// Resets the available locations vector for each title item.
		/// Use if you are unhappy after any property change, because full recalculation of the
		/// positions occurs only if based on CalculateLocations(). You can also add mouse click event and use it
		/// to call Reset(), Dispose() and CalculateLocations() functions.
		/// </summary>
		public void Reset()
		{
			ClearLocations(true);
			m_bRecalculate = true;
		}

		internal void CalculateLocations(AutoLabelItem item)
		{
			FindAvailableLocations(item);
		}

		void ClearLocations(bool resetValueLocation)
		{
			// When form locations are used, nothing is cleared, not even the series point cache.
			if (m_bUseSeriesTitleLocationsFromForm)
				return;

			m_dictionarySeriesPoints.Clear();

			for (int i = 0; i < m_iCountListItems; i++)
			{
				AutoLabelItem af = m_listItems[i];
				if (resetValueLocation)
				{
					af.ResetAvailableLocations();
				}
				else
				{
					lock (af)
					{
						af.m_aAvailableLocations = null;
					}
					// Non-locked titles lose their stored form location (NaN means none stored).
					// Locked ones keep it so they stay put.
					af.m_iCenterIndex = -1;
					TitleBase tb = af.m_drawItem.m_titleRelated as TitleBase;
					if (tb is SeriesTitle)
					{
						if ((tb as SeriesTitle).m_bLockAutoPosition == false)
						{
							af.m_locationFormAsValues = new PointDouble2D(double.NaN, double.NaN);
						}
					}
					else if (tb is PolygonSeriesTitle)
					{
						if ((tb as PolygonSeriesTitle).m_bLockAutoPosition == false)
						{
							af.m_locationFormAsValues = new PointDouble2D(double.NaN, double.NaN);
						}
					}
				}
			}
		}

		/// <summary>
		/// Reorders each item's candidates by closeness to the other items' candidates. On each
		/// pass, the remaining candidate nearest (squared screen distance) to any other item's
		/// candidate goes into the highest free slot. Candidates crowded by other titles therefore
		/// collect at the back, and index 0, which SwitchLocation and RandomizeLocations try first,
		/// gets a candidate left after those were peeled off.
		/// </summary>
		void SortLocations()
		{
			// When form locations are used, GDI print output is active and the first item already
			// has a stored form location, the order is left as it is, so the printed layout keeps
			// the on-screen choice.
			if (m_bUseSeriesTitleLocationsFromForm)
				if (m_chart.m_destinationGDI == Common.InternalEnums.Destination.Print)
					if (m_chart.m_bTriggerGDIRender || m_chart.m_renderOptions.m_renderOptionsViewXY.m_bGDIRendering)
						if (double.IsNaN(m_listItems[0].m_locationFormAsValues.m_X) == false)
							return;

			for (int i1 = 0; i1 < m_iCountListItems; i1++)
			{
				lock (m_listItems[i1])
				{
					if (m_listItems[i1].m_aAvailableLocations != null)
						if (0 < m_listItems[i1].m_aAvailableLocations.Length)
						{
							PointFloat[] aPointsOrig = m_listItems[i1].m_aAvailableLocations;
							PointDouble2D[] aPointsAsValuesOrig = m_listItems[i1].m_aAvailableLocationsAsValues;

							int iPoints = aPointsOrig.Length;
							PointFloat[] aPoints = new PointFloat[iPoints];
							PointDouble2D[] aPointsAsValues = new PointDouble2D[iPoints];
							int[] aNext = new int[iPoints];
							int[] aPrev = new int[iPoints];
							for (int i2 = 0; i2 < iPoints; i2++)
							{
								aNext[i2] = i2 + 1;
								aPrev[i2] = i2 - 1;
							}
							// The index links form a ring, so each removal below can unlink a
							// candidate and the walk still reaches every remaining one.
							aNext[iPoints - 1] = 0;
							aPrev[0] = iPoints - 1;

							float fMinLastBest = float.MaxValue;
							int nCurr = iPoints - 1;
							int nlastBest = -1;
							int nCurrOrig = 0;
							// One pass per slot, from the last down to 1. Slot 0 is filled after
							// the loop.
							for (; 0 < nCurr; nCurr--)
							{
								// Reset per pass: the best match is searched again among the
								// candidates still linked.
								fMinLastBest = float.MaxValue;
								for (int i2 = 0; i2 < m_iCountListItems; i2++)
								{
									if (i1 != i2 && m_listItems[i2].m_aAvailableLocations != null)
									{
										foreach (PointFloat point in m_listItems[i2].m_aAvailableLocations)
										{
											float x = point.X;
											float y = point.Y;
											int nCurr1 = nCurrOrig;
											do
											{
												PointFloat pCurrentOfOrig = aPointsOrig[nCurrOrig];
												float xx = x - pCurrentOfOrig.X;
												float yy = y - pCurrentOfOrig.Y;
												float xxyy = xx * xx + yy * yy;
												if (xxyy < fMinLastBest)
												{
													nlastBest = nCurrOrig;
													fMinLastBest = xxyy;
												}
												nCurrOrig = aNext[nCurrOrig];
											} while (nCurrOrig != nCurr1);
										}
									}
								}
								// Stays -1 only when no other item has candidates. In that case
								// nothing is reordered and the original arrays are kept.
								if (nlastBest == -1)
								{
									break;
								}
								else
								{
									aPoints[nCurr] = aPointsOrig[nlastBest];
									aPointsAsValues[nCurr] = aPointsAsValuesOrig[nlastBest];
									// The chosen candidate is unlinked on every pass, also the
									// final one, so slot 0 gets the one candidate left linked.
									if (0 < nCurr)
									{
										int iNN = aNext[nlastBest];
										int iPP = aPrev[nlastBest];
										aPrev[iNN] = iPP;
										aNext[iPP] = iNN;
									}
									nCurrOrig = aNext[nCurrOrig];
								}
							}
							// Both arrays are replaced together so the screen and value arrays
							// stay index-aligned.
							if (nlastBest != -1)
							{
								aPoints[0] = aPointsOrig[nCurrOrig];
								aPointsAsValues[0] = aPointsAsValuesOrig[nCurrOrig];
								m_listItems[i1].m_aAvailableLocations = aPoints;
								m_listItems[i1].m_aAvailableLocationsAsValues=aPointsAsValues;
							}
						}
				}
			}
		}

		/// <summary>
		/// Switches the current title based on a vector of available locations.
		/// </summary>
		/// <param name="autoLabelItem">Item to locate.</param>
		/// <returns>true, if successful.</returns>
		bool SwitchLocation(AutoLabelItem autoLabelItem)
		{
			// Tries candidates in order and keeps the first that overlaps no other item's current
			// position. If none fits, it falls back to candidate 0 and returns false; with no
			// candidates it changes nothing.
			if (autoLabelItem.m_aAvailableLocationsAsValues != null)
				if (0 < autoLabelItem.m_aAvailableLocationsAsValues.Length)
				{
					int N = autoLabelItem.m_aAvailableLocationsAsValues.Length;
					for (int i = 0; i < N; i++)
					{
						autoLabelItem.m_locationCenterAsValue = autoLabelItem.m_aAvailableLocationsAsValues[i];
						if (ItemOverlap(autoLabelItem) == false)
						{
							autoLabelItem.m_iCenterIndex = i;
							return true;
						}
					}
					#region Put to primary default location
					autoLabelItem.m_iCenterIndex = 0;
					autoLabelItem.m_locationCenterAsValue = autoLabelItem.m_aAvailableLocationsAsValues[0];
					#endregion
				}
			return false;
		}

		bool ItemOverlap(AutoLabelItem autoLabelItem)
		{
			// Compares against every other item's current position, including items not yet
			// switched.
			for (int i = 0; i < m_iCountListItems; i++)
			{
				AutoLabelItem al = m_listItems[i];
				if (autoLabelItem != al)
				{
					if (autoLabelItem.Overlap(al))
						return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Both members of every overlapping pair are listed once, in order of first appearance.
		/// </summary>
		List<AutoLabelItem> GetOverlappingItems()
		{
			List<AutoLabelItem> listOverlapping = new List<AutoLabelItem>(m_iCountListItems);
			for (int i = 0; i < m_iCountListItems; i++)
			{
				AutoLabelItem al = m_listItems[i];
				for (int j = 0; j < m_iCountListItems; j++)
				{
					if (i != j)
						if (al.Overlap(m_listItems[j]))
						{
							if (listOverlapping.IndexOf(al) < 0)
							{
								listOverlapping.Add(al);
							}
							if (listOverlapping.IndexOf(m_listItems[j]) < 0)
							{
								listOverlapping.Add(m_listItems[j]);
							}
						}
				}
			}
			return listOverlapping;
		}

		/// <summary>
		/// Puts every item at its candidate 0 before the switching pass. The screen array is
		/// null-checked but the value array is read, so both must be aligned.
		/// </summary>
		void RandomizeLocations()
		{
			for (int i = 0; i < m_iCountListItems; i++)
			{
				lock (m_listItems[i])
				{
					if (m_listItems[i].m_aAvailableLocations != null)
						if (0 < m_listItems[i].m_aAvailableLocationsAsValues.Length)
						{
							m_listItems[i].m_locationCenterAsValue = m_listItems[i].m_aAvailableLocationsAsValues[0];
						}
				}
			}

		}

		/// <summary>
		/// Finds the available locations on graph area, where the title can be located.
		/// </summary>
		void FindAvailableLocations()
		{
			#region search potential points
			for (int i = 0; i < m_iCountListItems; i++)
			{
				AutoLabelItem iAutoLabelItem = m_listItems[i];
				if (HasValidLocation(iAutoLabelItem) == false)
					FindAvailableLocations(iAutoLabelItem);
			}
			#endregion

			#region Quit if all points are inside series and LocationFromForm
			// Stays true only if every item is a series or polygon title with auto placement,
			// locked position and a stored form X. In that case the stored locations are used and
			// all overlap and crossing pruning is skipped.
			bool bValidationSuccess = true;
			List<PointFloat> listCrossingPoints = new List<PointFloat>(50);
			for (int i = 0; i < m_iCountListItems; i++)
			{
				AutoLabelItem ali = m_listItems[i];
				SeriesBaseXY sb = ali.m_drawItem.m_objectRelated as SeriesBaseXY;
				if (sb != null)
				{
					if (sb is PointLineSeriesBase)
					{
						PointLineSeriesBase pl = sb as PointLineSeriesBase;
						// The condition lists the cases that still need pruning. Only the else
						// branch skips the item, so the rule matches the polygon branch below.
						if (pl.m_title == null || pl.m_title.m_bAutoPlacement == false || pl.m_title.m_bLockAutoPosition == false || pl.m_title.m_autoLabelItem == null || double.IsNaN(pl.m_title.m_autoLabelItem.m_locationFormAsValues.m_X))
						{ /* cannot return yet */ }
						else
							continue;
					}
					else if (sb is PolygonSeries)
					{
						PolygonSeries pl = sb as PolygonSeries;
						if (pl.m_title != null && pl.m_title.m_bAutoPlacement && pl.m_title.m_bLockAutoPosition && pl.m_title.m_autoLabelItem != null && double.IsNaN(pl.m_title.m_autoLabelItem.m_locationFormAsValues.m_X) == false)
							continue;
					}
				}
				bValidationSuccess = false;
				lock (m_listItems)
				{
					lock (ali)
					{
						#region potential points X,Y, crossing points X,Y
						foreach (var pair in m_dictionarySeriesPoints)
						{
							if (m_bCheckSeriesDataOverlapping)
								if (ali.m_aAvailableLocations != null && 1 < ali.m_aAvailableLocations.Length)
								{
									EraseLineOverlappingPositionsFromPotentialLocations(pair.Key, ali, pair.Value);
								}
							if (m_bSearchCrossingPoint)
							{
								// Crossing points are collected for every ordered pair of distinct
								// cached series. Duplicates are dropped by exact coordinate
								// equality.
								foreach (var pair1 in m_dictionarySeriesPoints)
								{
									if (pair.Key != pair1.Key)
									{
										List<PointFloat> lc = FindCrossingPoints(pair.Value, pair1.Value);
										foreach (PointFloat pc in lc)
										{
											PointFloat p = new PointFloat(pc.X, pc.Y);
											if (listCrossingPoints.IndexOf(p) < 0)
											{
												listCrossingPoints.Add(p);
											}
										}
									}
								}
							}
						}
						#endregion
					}
				}
			}

			#endregion

			if (bValidationSuccess)
				return;
			#region clear potential location coordinates near crossing points
			if (m_bSearchCrossingPoint)
				if (0 < listCrossingPoints.Count)
				{
					for (int i = 0; i < m_iCountListItems; i++)
					{
						AutoLabelItem ali = m_listItems[i];
						lock (ali)
						{
							ErasePointsNearCrossingPoints(listCrossingPoints, ali);
							// A screen-candidate array that is present but empty is reset, so the
							// item is treated as having no candidates rather than zero.
							if (ali.m_aAvailableLocations != null)
								if (ali.m_aAvailableLocations.Length < 1)
									ali.ResetAvailableLocations();
						}
					}
				}
			#endregion

			#region update commers to axis coords
			// Pruning replaced screen-candidate arrays. The value arrays are rebuilt here so index
			// i means the same spot in both; SwitchLocation and HasValidLocation rely on that.
			for (int i = 0; i < m_iCountListItems; i++)
			{
				AutoLabelItem ali = m_listItems[i];
				UpdateScreenToValueCoordinates(ali);
			}
			#endregion
		}

		void FindAvailableLocations(AutoLabelItem item)
		{
			item.ResetAvailableLocations();

			List<PointFloat> listLoc = null;
			if (item.m_drawItem.m_objectRelated is PointLineSeries)
			{
				listLoc = GetPotentialLocations(item, item.m_drawItem.m_objectRelated as PointLineSeries);
			}
			else if (item.m_drawItem.m_objectRelated is FreeformPointLineSeries)
			{
				listLoc = GetPotentialLocations(item, item.m_drawItem.m_objectRelated as FreeformPointLineSeries);
			}
			else if (item.m_drawItem.m_objectRelated is HighLowSeriesBase)
			{
				listLoc = GetPotentialLocations(item, item.m_drawItem.m_objectRelated as HighLowSeriesBase);
			}
			else if (item.m_drawItem.m_objectRelated is SampleDataSeries)
			{
				listLoc = GetPotentialLocations(item, item.m_drawItem.m_objectRelated as SampleDataSeries);
			}
			else if (item.m_drawItem.m_objectRelated is BarSeries)
			{
				listLoc = GetPotentialLocations(item, item.m_drawItem.m_objectRelated as BarSeries);
			}
			else if (item.m_drawItem.m_objectRelated is PolygonSeries)
			{
				listLoc = GetPotentialLocations(item, item.m_drawItem.m_objectRelated as PolygonSeries);
			}
			else if (item.m_drawItem.m_objectRelated is ConstantLine)
			{
				listLoc = GetPotentialLocations(item, item.m_drawItem.m_objectRelated as ConstantLine);
			}
			else if (item.m_drawItem.m_objectRelated is Band)
			{
				listLoc = GetPotentialLocations(item, item.m_drawItem.m_objectRelated as Band);
			}
			else if (item.m_drawItem.m_objectRelated is LineCollection)
			{
				listLoc = GetPotentialLocations(item, item.m_drawItem.m_objectRelated as LineCollection);
			}
			else if (item.m_drawItem.m_objectRelated is BlockSeriesBase)
			{
				listLoc = GetPotentialLocations(item, item.m_drawItem.m_objectRelated as BlockSeriesBase);
			}
			if (listLoc == null)
				return;
			#region adjust item location vector count to property MaxLocationCandidates
			// Candidates are thinned by taking every step-th one, with step from integer division.
			// Example: 120 candidates with MaxLocationCandidates 50 gives step 2 and keeps 60. 80
			// candidates gives step 1 and keeps all 80. The limit is therefore approximate.
			int listLocCount = listLoc.Count;
			// Thinning applies only when the candidate count exceeds the limit.
			if ((int)m_uMaxLocationCandidates < listLocCount)
			{
				int maxCand = (int)m_uMaxLocationCandidates;
				// maxCand is at least 1 because CoerceMaxLocationCandidates clamps 0 to 1. Without
				// that clamp this division would throw.
				int step = listLocCount / maxCand;
				if (step < 1) step = 1;
				List<PointFloat> aNew = new List<PointFloat>(maxCand);
				for (int i = 0; i < listLocCount; i = i + step)
				{
					aNew.Add(listLoc[i]);
				}
				listLoc = aNew;
			}
			#endregion

			#region find non overlapping item locations
			float fItemWidth = item.m_drawItem.m_rectFTextMeasured.Width;
			float fItemHeight = item.m_drawItem.m_rectFTextMeasured.Height;

			listLocCount = listLoc.Count;
			// Drops candidates whose title box intersects any non-movable title, such as axis
			// labels. If all are dropped, the first original candidate is put back, so an item
			// that had candidates never ends up with none.
			if (0 < listLocCount && 0 < m_listNonMovableItems.Count)
			{
				PointFloat firstP = new PointFloat(listLoc[0].X, listLoc[0].Y);
				for (int i = 0; i < listLocCount; i++)
				{
					RectangleRD rectItem = new RectangleRD((int)(listLoc[i].X - fItemWidth / 2), (int)(listLoc[i].Y - fItemHeight / 2), (int)fItemWidth, (int)fItemHeight);
					for (int j = 0; j < m_listNonMovableItems.Count; j++)
					{
						if (IntersectsWith(rectItem, m_listNonMovableItems[j]))
						{
							listLoc.RemoveAt(i);
							i--;
							listLocCount--;
							break;
						}
					}
				}
				if (listLocCount == 0)
					listLoc.Add(firstP);
			}
			#endregion

			lock (item)
			{
				item.m_aAvailableLocations = listLoc.ToArray();
			}
			UpdateScreenToValueCoordinates(item);
		}

		List<PointFloat> GetPotentialLocations(AutoLabelItem item, BlockSeriesBase series)
		{
			PointFloat[] aSeriesData = GetSeriesData(series);

			return GetPotentialLocationsByPoints(item, series, aSeriesData);
		}

		internal void UpdateScreenToValueCoordinates(AutoLabelItem item)
		{
			if (m_owner == null)
				return;

			if (item != null)
			{
				// Cleared first, so an item without candidates or axes is left with no value
				// array.
				item.m_aAvailableLocationsAsValues = null;

				lock (item)
				{
					if (item.m_aAvailableLocations == null)
						return;
					var ay = item.m_axisY;
					var ax = item.m_axisX;
					if (ay == null || ax == null)
					{
						item.SetAxes();
						ay = item.m_axisY;
						ax = item.m_axisX;
					}

					AxisY iYAxis = ay;
					AxisX iXAxis = ax;
					if (iYAxis == null || iXAxis == null)
						return;

					PointFloat[] aAvailableLocations = item.m_aAvailableLocations;
					int ncount = aAvailableLocations.Length;
					PointDouble2D[] ap2dLocation = new PointDouble2D[ncount];

					double xValue;
					float top, height;
					iYAxis.GetGraphSegmentTopAndHeight(out top, out height);

					for (int i = 0; i < ncount; i++)
					{
						PointFloat pt = aAvailableLocations[i];
						// X is truncated to whole pixels before conversion. Y is converted against
						// the Y axis's graph segment top and height.
						iXAxis.CoordToValue((int)pt.X, out xValue, false, true);
						ap2dLocation[i].m_X = xValue;
						ap2dLocation[i].m_Y = iYAxis.CoordToValueInternal(pt.Y, top, height);
					}
					item.m_aAvailableLocationsAsValues = ap2dLocation;
				}
			}
		}

		/// <summary>
		/// Non-movable titles are compared through their TitleBase draw rectangle. Without a
		/// TitleBase they never block a candidate. A rotated title's rectangle is turned about its
		/// centre and tested edge against edge.
		/// </summary>
		bool IntersectsWith(RectangleRD rectItem, BatchTextDrawItem batchTextDrawItem)
		{
			if (batchTextDrawItem.m_dAngle % 360 != 0)
			{
				TitleBase tb = batchTextDrawItem.m_titleRelated as TitleBase;
				if (tb == null)
					return false;

				RectangleRD rectNonMovable = tb.m_rectDraw;
				float centerOfRectNonMovableX = (rectNonMovable.Left + rectNonMovable.Right) / 2;
				float centerOfRectNonMovableY = (rectNonMovable.Top + rectNonMovable.Bottom) / 2;
				float width = rectNonMovable.Width / 2;
				float height = rectNonMovable.Height / 2;

				#region angle rotate point by angle
				double rotateAngleDeg = batchTextDrawItem.m_dAngle;
				double rotateAngleRad = MathRoutines.DegreesAsRadians(rotateAngleDeg);
				PointFloat topLeftN = MathRoutines.Rotate(new PointFloat(-width, -height), rotateAngleRad);
				PointFloat topLeftNew = new PointFloat(topLeftN.X + centerOfRectNonMovableX, topLeftN.Y + centerOfRectNonMovableY);

				PointFloat bottomLeftN = MathRoutines.Rotate(new PointFloat(-width, height), rotateAngleRad);
				PointFloat bottomLeftNew = new PointFloat(bottomLeftN.X + centerOfRectNonMovableX, bottomLeftN.Y + centerOfRectNonMovableY);

				PointFloat topRightN = MathRoutines.Rotate(new PointFloat(width, -height), rotateAngleRad);
				PointFloat topRightNew = new PointFloat(topRightN.X + centerOfRectNonMovableX, topRightN.Y + centerOfRectNonMovableY);

				PointFloat bottomRightN = MathRoutines.Rotate(new PointFloat(width, height), rotateAngleRad);
				PointFloat bottomRightNew = new PointFloat(bottomRightN.X + centerOfRectNonMovableX, bottomRightN.Y + centerOfRectNonMovableY);
				#endregion

				PointFloat topLeftO = new PointFloat(rectItem.Left, rectItem.Top);
				PointFloat topRightO = new PointFloat(rectItem.Right, rectItem.Top);
				PointFloat bottomLeftO = new PointFloat(rectItem.Left, rectItem.Bottom);
				PointFloat bottomRightO = new PointFloat(rectItem.Right, rectItem.Bottom);

				PointFloat result;
				if (MathRoutines.LineIntersection(topLeftO, topRightO, topLeftNew, topRightNew, out result))
				{
					return true;
				}
				if (MathRoutines.LineIntersection(topLeftO, topRightO, topLeftNew, bottomLeftNew, out result))
				{
					return true;
				}
				if (MathRoutines.LineIntersection(topLeftO, topRightO, topRightNew, bottomRightNew, out result))
				{
					return true;
				}
				if (MathRoutines.LineIntersection(topLeftO, topRightO, bottomLeftNew, bottomRightNew, out result))
				{
					return true;
				}

				if (MathRoutines.LineIntersection(topLeftO, bottomLeftO, topLeftNew, topRightNew, out result))
				{
					return true;
				}
				if (MathRoutines.LineIntersection(topLeftO, bottomLeftO, topLeftNew, bottomLeftNew, out result))
				{
					return true;
				}
				if (MathRoutines.LineIntersection(topLeftO, bottomLeftO, topRightNew, bottomRightNew, out result))
				{
					return true;
				}
				if (MathRoutines.LineIntersection(topLeftO, bottomLeftO, bottomLeftNew, bottomRightNew, out result))
				{
					return true;
				}

				if (MathRoutines.LineIntersection(bottomLeftO, bottomRightO, topLeftNew, topRightNew, out result))
				{
					return true;
				}
				if (MathRoutines.LineIntersection(bottomLeftO, bottomRightO, topLeftNew, bottomLeftNew, out result))
				{
					return true;
				}
				if (MathRoutines.LineIntersection(bottomLeftO, bottomRightO, topRightNew, bottomRightNew, out result))
				{
					return true;
				}
				if (MathRoutines.LineIntersection(bottomLeftO, bottomRightO, bottomLeftNew, bottomRightNew, out result))
				{
					return true;
				}

				if (MathRoutines.LineIntersection(topRightO, bottomRightO, topLeftNew, topRightNew, out result))
				{
					return true;
				}
				if (MathRoutines.LineIntersection(topRightO, bottomRightO, topLeftNew, bottomLeftNew, out result))
				{
					return true;
				}
				if (MathRoutines.LineIntersection(topRightO, bottomRightO, topRightNew, bottomRightNew, out result))
				{
					return true;
				}
				if (MathRoutines.LineIntersection(topRightO, bottomRightO, bottomLeftNew, bottomRightNew, out result))
				{
					return true;
				}

				return false;
			}
			else
			{
				TitleBase tb = batchTextDrawItem.m_titleRelated as TitleBase;
				if (tb == null)
					return false;
				RectangleRD rectNonMovable = tb.m_rectDraw;
				if (rectItem.IntersectsWith(rectNonMovable))
					return true;
				else
					return false;
			}
		}

		/// <summary>
		/// Draws a box for every candidate of the item, with GDI when present.
		/// m_aAvailableLocations must not be null.
		/// </summary>
		void DrawAvailableItemLocations(AutoLabelItem item, ColorRD color)
		{
			lock (item)
			{
				for (int i = 0; i < item.m_aAvailableLocations.Length; i++)
				{
					float width = item.m_drawItem.m_rectFTextMeasured.Width;
					float height = item.m_drawItem.m_rectFTextMeasured.Height;
					RectangleRD rectItem = new RectangleRD(item.m_aAvailableLocations[i].X - width / 2,
																								item.m_aAvailableLocations[i].Y - height / 2, width, height);
					if (m_chart.m_rdGDI != null)
					{
						RenderPrimitive dataRect = m_chart.m_rdGDI.CreateRectangle(rectItem, 0, color, color, 0);
						m_chart.m_rdGDI.DrawPrimitive(dataRect, false);
						ElvaRo.RenderingEngine.DrawData.Dispose(dataRect);
					}
					else
					{
						ElvaRo.RenderingEngine.DrawData dataRect = null;
						m_chart.m_rd.MakeRectangle(rectItem, 0, color, color, ref dataRect);
						m_chart.m_rd.DrawWithDrawData(dataRect);
						ElvaRo.RenderingEngine.DrawData.Dispose(dataRect);
					}
				}
			}
		}

		/// <summary>
		/// Removes candidates too close to any crossing point. If all would go, the item keeps its
		/// previous array, so crossings never leave a title with no spot.
		/// </summary>
		void ErasePointsNearCrossingPoints(List<PointFloat> listCrossPoints, AutoLabelItem item)
		{
			if (item.m_aAvailableLocations == null || item.m_aAvailableLocations.Length < 1)
				return;

			List<PointFloat> listPotentialLocations = new List<PointFloat>(item.m_aAvailableLocations);
			{

				int nCount = listCrossPoints.Count;
				int nCountLoc = listPotentialLocations.Count;
				for (int i = 0; i < nCount; i++)
				{
					for (int j = 0; j < nCountLoc; j++)
					{
						if (DistanceOfPointsEnough(item, listPotentialLocations[j], listCrossPoints[i]) == false)
						{
							listPotentialLocations.RemoveAt(j);
							nCountLoc--;
							j--;
						}
					}
				}
			}
			if (0 < listPotentialLocations.Count)
			{
				item.m_aAvailableLocations = listPotentialLocations.ToArray();
			}
		}

		/// <summary>
		/// Rejects a location when the crossing point lies within two title widths horizontally and
		/// two heights vertically of it. Example: 40x10 title at (150, 55) and crossing at (100,
		/// 50). The allowed box is x 70..230, y 35..75, so the location is rejected.
		/// </summary>
		bool DistanceOfPointsEnough(AutoLabelItem item, PointFloat pointLocation, PointFloat pointCross)
		{
			float fItemWidth = item.m_drawItem.m_rectFTextMeasured.Width;
			float fItemHeight = item.m_drawItem.m_rectFTextMeasured.Height;

			// Check if the crossing point is within a certain range of the location, so that the title does not
			// cover the crossing of the plotted graphics.
			if (pointLocation.X - 2 * fItemWidth <= pointCross.X&& pointCross.X <= pointLocation.X + 2 * fItemWidth &&
				pointLocation.Y - 2 * fItemHeight <= pointCross.Y && pointCross.Y <= pointLocation.Y + 2 *fItemHeight)
			{
				// Title would cover the crossing point, do not accept the location.
				return false;
			}
			return true;
		}

		/// <summary>
		/// Consecutive points of each array are treated as segments. The four bounding-box tests
		/// cheaply skip segment pairs that are strictly apart on one axis before the exact
		/// intersection test.
		/// </summary>
		List<PointFloat> FindCrossingPoints(PointFloat[] linePoints1, PointFloat[] linePoints2)
		{
			List<PointFloat> listPotentialLocations = new List<PointFloat>(50);
			PointFloat pointCross = new PointFloat();

			int iCount1 = linePoints1.Length - 1;
			int iCount2 = linePoints2.Length - 1;
			for (int i = 0; i < iCount1; i++)
			{
				PointFloat p1i, p2i;
				p1i.X = linePoints1[i].X; p1i.Y = linePoints1[i].Y;
				float x1i = p1i.X;
				float y1i = p1i.Y;
				p2i.X = linePoints1[i + 1].X; p2i.Y = linePoints1[i + 1].Y;
				float x2i = p2i.X;
				float y2i = p2i.Y;
				for (int j = 0; j < iCount2; j++)
				{
					PointFloat p1j, p2j;
					p1j.X = linePoints2[j].X; p1j.Y = linePoints2[j].Y;
					float x1j = p1j.X;
					float y1j = p1j.Y;
					p2j.X = linePoints2[j + 1].X; p2j.Y = linePoints2[j + 1].Y;
					float x2j = p2j.X;
					float y2j = p2j.Y;
					if (x1i < x1j && x1i < x2j && x2i < x1j && x2i < x2j) continue;
					if (y1i < y1j && y1i < y2j && y2i < y1j && y2i < y2j) continue;
					if (x1j < x1i && x2j < x1i && x1j < x2i && x2j < x2i) continue;
					if (y1j < y1i && y2j < y1i && y1j < y2i && y2j < y2i) continue;
					bool cross = MathRoutines.LineIntersection(p1i, p2i, p1j, p2j, out pointCross);
					if (cross)
					{
						PointFloat p = new PointFloat(pointCross.X, pointCross.Y);
						if (listPotentialLocations.IndexOf(p) < 0)
						{
							listPotentialLocations.Add(p);
						}
					}
				}
			}
			return listPotentialLocations;
		}

		/// <summary>
		/// The title's four corners are rotated by the draw angle and their axis-aligned extent
		/// replaces the width and height. Example: a 40x10 title at 90 degrees is treated as 10x40.
		/// </summary>
		List<PointFloat> GetPotentialLocations(AutoLabelItem item, Band band)
		{
			#region Rotate
			double angleDeg = item.m_drawItem.m_dAngle % 360;
			double angleRad = MathRoutines.DegreesAsRadians(angleDeg);

			float fItemWidth = item.m_drawItem.m_rectFTextMeasured.Width;
			float fItemHeight = item.m_drawItem.m_rectFTextMeasured.Height;

			List<PointFloat> listPotentialLocations = new List<PointFloat>(100);
			PointFloat[] rect = new PointFloat[4];
			rect[0] = MathRoutines.Rotate(new PointFloat(-fItemWidth / 2, -fItemHeight / 2), angleRad);
			rect[1] = MathRoutines.Rotate(new PointFloat(fItemWidth / 2, -fItemHeight / 2), angleRad);
			rect[2] = MathRoutines.Rotate(new PointFloat(fItemWidth / 2, fItemHeight / 2), angleRad);
			rect[3] = MathRoutines.Rotate(new PointFloat(-fItemWidth / 2, fItemHeight / 2), angleRad);

			float minXR = float.MinValue;
			float minXL = float.MaxValue;
			float minYB = float.MinValue;
			float minYT = float.MaxValue;
			{
				int rectLength = rect.Length;
				for (int j = 0; j < rectLength; j++)
				{
					if (rect[j].X > minXR)
					{
						minXR = rect[j].X;
					}
					if (rect[j].X < minXL)
					{
						minXL = rect[j].X;
					}
					if (rect[j].Y > minYB)
					{
						minYB = rect[j].Y;
					}
					if (rect[j].Y < minYT)
					{
						minYT = rect[j].Y;
					}
				}
			}
			fItemWidth = minXR - minXL;
			fItemHeight = minYB - minYT;


			#endregion

			// X-bound bands use the page 0 and page 1 border rectangles, inset by the border
			// width. Y-bound bands use their draw rectangle without inset.
			int iBorderWidth = (int)band.m_dBorderWidth;
			if (band.m_enumBinding == AxisBinding.XAxis)
			{
				List<RectangleRD> listBorderRectangles = new List<RectangleRD>();
				listBorderRectangles.AddRange(band.m_rectBorderPage0);
				listBorderRectangles.AddRange(band.m_rectBorderPage1);
				foreach (RectangleRD rect1 in listBorderRectangles)
				{
					if (0 < rect1.Width && 0 < rect1.Height)
					{
						int sx = (int)rect1.Left + iBorderWidth;
						int sy = (int)rect1.Top + iBorderWidth;
						int ex = (int)rect1.Right - iBorderWidth;
						int ey = (int)rect1.Bottom - iBorderWidth;
						// The grid steps a quarter of the title size and keeps the whole title
						// inside. Example: a 200x100 area and a 40x10 title give x 20..170 (16
						// values) and y 5..92.5 (36 values), 576 candidates. Thinning with the
						// default 50 then uses step 11 and keeps 53.
						for (float x = sx + fItemWidth / 2; x < ex - fItemWidth / 2; x = x + fItemWidth / 4)
						{
							for (float y = sy + fItemHeight / 2; y < ey - fItemHeight / 2; y = y + fItemHeight / 4)
							{
								listPotentialLocations.Add(new PointFloat(x, y));
							}
						}
					}
				}
			}
			else
			{
				if (0 < band.m_rectDrawWhenBindToYAxis.Width && 0 < band.m_rectDrawWhenBindToYAxis.Height)
				{
					int sx = (int)band.m_rectDrawWhenBindToYAxis.Left;
					int sy = (int)band.m_rectDrawWhenBindToYAxis.Top;
					int ex = (int)band.m_rectDrawWhenBindToYAxis.Right;
					int ey = (int)band.m_rectDrawWhenBindToYAxis.Bottom;
					for (float x = sx + fItemWidth / 2; x < ex - fItemWidth / 2; x = x + fItemWidth / 4)
					{
						for (float y = sy + fItemHeight / 2; y < ey - fItemHeight / 2; y = y + fItemHeight / 4)
						{
							listPotentialLocations.Add(new PointFloat(x, y));
						}
					}
				}
			}
			return listPotentialLocations;
		}

		/// <summary>
		/// Candidates run across the plot width, one title width apart. One row sits half a title
		/// height above the line's top and one half below its bottom. Each row is produced only
		/// when that edge lies in the usable vertical range.
		/// </summary>
		List<PointFloat> GetPotentialLocations(AutoLabelItem item, ConstantLine constantLine)
		{
			List<PointFloat> listPotentialLocations = new List<PointFloat>(50);
			RectangleRD rect = constantLine.m_rectDraw;

			int iItemWidth = (int)item.m_drawItem.m_rectFTextMeasured.Width;

			int iItemHeight = (int)item.m_drawItem.m_rectFTextMeasured.Height;

			int xMax = this.m_chart.m_iClientSizeW - this.m_chart.m_viewXY.m_iMarginRight - (iItemWidth / 2);

			int yMin = this.m_chart.m_viewXY.m_iMarginTop + iItemHeight;
			int yMax = this.m_chart.m_iClientSizeH - this.m_chart.m_viewXY.m_iMarginBottom - iItemHeight;

			bool top = (yMin < rect.Top && rect.Top < (yMax + iItemHeight));
			bool bottom = (yMin - iItemHeight < rect.Bottom && rect.Bottom < yMax);

			int y1 = (int)rect.Top - iItemHeight / 2;
			int y2 = (int)rect.Bottom + iItemHeight / 2;

			if (top)
			{
				for (int x = m_chart.m_viewXY.m_iMarginLeft + (iItemWidth / 2); x < xMax; x = x + iItemWidth)
				{
					listPotentialLocations.Add(new PointFloat(x, y1));
				}
			}
			if (bottom)
			{
				for (int x = m_chart.m_viewXY.m_iMarginLeft + (iItemWidth / 2); x < xMax; x = x + iItemWidth)
				{
					listPotentialLocations.Add(new PointFloat(x, y2));
				}
			}
			return listPotentialLocations;
		}

		List<PointFloat> GetPotentialLocations(AutoLabelItem item, PolygonSeries polygonSeries)
		{
			List<PointFloat> listPotentialLocations = new List<PointFloat>((int)this.m_uMaxLocationCandidates);
			float fItemWidth = item.m_drawItem.m_rectFTextMeasured.Width;
			float fItemHeight = item.m_drawItem.m_rectFTextMeasured.Height;

			float xMin = m_chart.m_viewXY.m_iMarginLeft;
			float xMax = m_chart.m_iClientSizeW - m_chart.m_viewXY.m_iMarginRight - fItemWidth;
			float yMin = m_chart.m_viewXY.m_iMarginTop;
			float yMax = m_chart.m_iClientSizeH - m_chart.m_viewXY.m_iMarginBottom - fItemHeight;
			PointFloat candidatePoint = new PointFloat();
			RectangleRD rectY = polygonSeries.m_axisX.m_activeAxisRange.DrawRectangle;
			foreach (RectangleRD rect in polygonSeries.m_rectBB)
			{
				rect.Intersect(rectY);
				if (rect.Width < 1 || rect.Height < 1)
					continue;

				// Here x and y are the top-left of the title box, so the loop and the limits
				// subtract a full title size.
				for (float x = rect.Left + fItemWidth / 2; x < rect.Right - fItemWidth; x = x + fItemWidth)
				{
					if (x < xMin)
						continue;
					if (x > xMax)
						continue;
					for (float y = rect.Top + fItemHeight / 2; y < rect.Bottom - fItemHeight; y = y + fItemHeight)
					{
						if (y < yMin)
							continue;
						if (y > yMax)
							continue;
						candidatePoint.X = x;
						candidatePoint.Y = y;
						// A spot is accepted only when all four corners of the box are inside the
						// polygon. The stored candidate is the box centre.
						if (MathRoutines.PointInsidePolygon(candidatePoint, polygonSeries.m_apolygonPointsXY))
						{
							candidatePoint.X = x + fItemWidth;
							if (MathRoutines.PointInsidePolygon(candidatePoint, polygonSeries.m_apolygonPointsXY))
							{
								candidatePoint.Y = y + fItemHeight;
								if (MathRoutines.PointInsidePolygon(candidatePoint, polygonSeries.m_apolygonPointsXY))
								{
									candidatePoint.X = x;
									if (MathRoutines.PointInsidePolygon(candidatePoint, polygonSeries.m_apolygonPointsXY))
									{
										listPotentialLocations.Add(new PointFloat(x + fItemWidth / 2, y + fItemHeight / 2));
									}
								}
							}
						}
					}
				}
			}
			return listPotentialLocations;
		}

		/// <summary>
		/// For each bar whose middle X is within the plot, candidates start half a title below the
		/// bar's bottom and go up one title height at a time until past the top. Rows outside the
		/// vertical margins are skipped.
		/// </summary>
		List<PointFloat> GetPotentialLocations(AutoLabelItem item, BarSeries barSeries)
		{
			List<PointFloat> listPotentialLocations = new List<PointFloat>(50);

			float fItemHeight = item.m_drawItem.m_rectFTextMeasured.Height;

			int barCount = barSeries.m_barRenderingData.m_rectangles.Count;
			for (int k = 0; k < barCount; k++)
			{
				RectangleRD rect = barSeries.m_barRenderingData.m_rectangles[k];
				float middleX = (rect.Left + rect.Right) / 2;
				if (middleX < m_chart.m_viewXY.m_iMarginLeft)
					continue;
				if (m_chart.m_iClientSizeW - m_chart.m_viewXY.m_iMarginRight < middleX)
					continue;
				for (float y1 = rect.Bottom + fItemHeight / 2; y1 > rect.Top - fItemHeight; y1 = y1 - fItemHeight)
				{
					if (y1 < m_chart.m_viewXY.m_iMarginTop + fItemHeight / 2)
						continue;
					if (m_chart.m_iClientSizeH - m_chart.m_viewXY.m_iMarginBottom - fItemHeight / 2 < y1)
						continue;
					listPotentialLocations.Add(new PointFloat(middleX, y1));
				}
			}
			return listPotentialLocations;
		}

		List<PointFloat> GetPotentialLocations(AutoLabelItem item, PointLineSeriesBase series)
		{
			PointFloat[] aSeriesData = GetSeriesData(series);
			return GetPotentialLocationsByPoints(item, series, aSeriesData);
		}

		List<PointFloat> GetPotentialLocationsByPoints(AutoLabelItem item, SeriesBaseXY series, PointFloat[] points)
		{
			if (points == null)
				return null;

			List<PointFloat> listPotentialLocations = new List<PointFloat>(2000);
			float fSeriesDataItemHeight = item.m_drawItem.m_rectFTextMeasured.Height;
			float fSeriesDataItemWidth = item.m_drawItem.m_rectFTextMeasured.Width;

			float xMin = m_chart.m_viewXY.m_iMarginLeft + fSeriesDataItemWidth / 2;
			float xMax = m_chart.m_iClientSizeW - m_chart.m_viewXY.m_iMarginRight - fSeriesDataItemWidth / 2;
			float yMin = m_chart.m_viewXY.m_iMarginTop + fSeriesDataItemHeight / 2;
			float yMax = m_chart.m_iClientSizeH - m_chart.m_viewXY.m_iMarginBottom - fSeriesDataItemHeight / 2;
			if (points != null && points.Length != 0)
			{
				// Above 500 points, only local peak and valley corners are tried; see
				// CheckAndAddCandidates.
				bool bMinMaxYCheck = (500 < points.Length);
				int length = points.Length - 1;

				float fprevX = float.MaxValue;
				float fprevY = float.MaxValue;
				for (int i = 0; i < length; i++)
				{
					float fCurrentX = points[i].X;
					float fCurrentY = points[i].Y;
					// Points within 2 px of the last processed point in both X and Y are skipped,
					// which limits work on dense data.
					if (Math.Abs(fprevX - fCurrentX) < 2 && Math.Abs(fprevY - fCurrentY) < 2)
						continue;

					CheckAndAddCandidates(bMinMaxYCheck, ref listPotentialLocations, points, fSeriesDataItemHeight, fSeriesDataItemWidth, xMin, xMax, yMin, yMax, i);
					fprevX = fCurrentX;
					fprevY = fCurrentY;
				}
				#region "Corner Case -- No candidates found, No series data on visible area
				// If nothing qualified, the first data point well inside the plot is used as the
				// only candidate, so the title stays near visible data.
				if (listPotentialLocations.Count < 1)
				{
					for (int i = 0; i < points.Length; i++)
					{
						float x0 = points[i].X;
						float y0 = points[i].Y;

						if (m_chart.m_viewXY.m_iMarginLeft < x0 && x0 < m_chart.m_iClientSizeW - m_chart.m_viewXY.m_iMarginRight - fSeriesDataItemWidth &&
						m_chart.m_viewXY.m_iMarginTop + fSeriesDataItemHeight < y0 && y0 < m_chart.m_iClientSizeH - m_chart.m_viewXY.m_iMarginBottom - fSeriesDataItemHeight
						)
						{
							listPotentialLocations.Add(new PointFloat(x0, y0));
							break;
						}
					}
				}
				#endregion
				// The points are cached per series for the later line-overlap and crossing
				// pruning. An existing entry is replaced, not merged.
				lock (m_dictionarySeriesPoints)
				{
					if (m_dictionarySeriesPoints.ContainsKey(series))
					{
						m_dictionarySeriesPoints.Remove(series);
					}
					m_dictionarySeriesPoints.Add(series, points);
				}
			}

			return listPotentialLocations;
		}

		List<PointFloat> GetPotentialLocations(AutoLabelItem item, LineCollection lineCollection)
		{
			PointFloat[] points = GetSeriesData(lineCollection);
			if (points == null)
				return null;

			List<PointFloat> listPotentialLocations = new List<PointFloat>(2000);
			float fSeriesDataItemHeight = item.m_drawItem.m_rectFTextMeasured.Height;
			float fSeriesDataItemWidth = item.m_drawItem.m_rectFTextMeasured.Width;

			float xMin = m_chart.m_viewXY.m_iMarginLeft + fSeriesDataItemWidth / 2;
			float xMax = m_chart.m_iClientSizeW - m_chart.m_viewXY.m_iMarginRight - fSeriesDataItemWidth / 2;
			float yMin = m_chart.m_viewXY.m_iMarginTop + fSeriesDataItemHeight / 2;
			float yMax = m_chart.m_iClientSizeH - m_chart.m_viewXY.m_iMarginBottom - fSeriesDataItemHeight / 2;
			if (points != null && points.Length != 0)
			{
				bool bMinMaxYCheck = (500 < points.Length);
				int length = points.Length - 1;

				float fprevX = float.MaxValue;
				float fprevY = float.MaxValue;
				// Steps by 2 because points come in segment endpoint pairs; only each segment's
				// start is used.
				for (int i = 0; i < length; i = i + 2)
				{
					float fCurrentX = points[i].X;
					float fCurrentY = points[i].Y;
					if (Math.Abs(fprevX - fCurrentX) < 2 && Math.Abs(fprevY - fCurrentY) < 2)
						continue;

					CheckAndAddCandidates(bMinMaxYCheck, ref listPotentialLocations, points, fSeriesDataItemHeight, fSeriesDataItemWidth, xMin, xMax, yMin, yMax, i);
					fprevX = fCurrentX;
					fprevY = fCurrentY;
				}
				#region "Corner Case -- No candidates found, No series data on visible area
				if (listPotentialLocations.Count < 1)
				{
					for (int i = 0; i < points.Length; i++)
					{
						float x0 = points[i].X;
						float y0 = points[i].Y;

						if (m_chart.m_viewXY.m_iMarginLeft < x0 && x0 < m_chart.m_iClientSizeW - m_chart.m_viewXY.m_iMarginRight - fSeriesDataItemWidth &&
						m_chart.m_viewXY.m_iMarginTop + fSeriesDataItemHeight < y0 && y0 < m_chart.m_iClientSizeH - m_chart.m_viewXY.m_iMarginBottom - fSeriesDataItemHeight
						)
						{
							listPotentialLocations.Add(new PointFloat(x0, y0));
							break;
						}
					}
				}
				#endregion
				lock (m_dictionarySeriesPoints)
				{
					if (m_dictionarySeriesPoints.ContainsKey(lineCollection))
					{
						m_dictionarySeriesPoints.Remove(lineCollection);
					}
					m_dictionarySeriesPoints.Add(lineCollection, points);
				}
			}


			return listPotentialLocations;
		}

		/// <summary>
		/// Gets the screen coordinates of the visible data of a block series.
		/// </summary>
		/// <param name="series"></param>
		/// <returns></returns>
		PointFloat[] GetSeriesData(BlockSeriesBase series)
		{
			// Packed data yields two screen points per bin between the bins at the axis minimum
			// and maximum. Example: bins 3 to 7 give (7 - 3 + 1) * 2 = 10 points.
			if (series.m_bRenderingDataPacked)
			{
				if (series.m_aBinPoints != null)
				{
					int iFirstBin = series.mjlpw(series.m_axisX.m_dMinimum);
					int iLastBin = series.mjlpw(series.m_axisX.m_dMaximum);
					PointFloat[] aPoints = new PointFloat[(iLastBin - iFirstBin + 1) * 2];
					int iPoint = 0;
					for (int iBin = iFirstBin; iBin <= iLastBin; iBin++)
					{
						aPoints[iPoint].X = series.m_axisX.mtyav(series.m_aBinPoints[iBin, 0], false, null);
						aPoints[iPoint].Y = series.m_axisY.ValueToCoordNonDPI(series.m_aBinPoints[iBin, 1]);
						iPoint++;
						aPoints[iPoint].X = series.m_axisX.mtyav(series.m_aBinPoints[iBin, 2], false, null);
						aPoints[iPoint].Y = series.m_axisY.ValueToCoordNonDPI(series.m_aBinPoints[iBin, 3]);
						iPoint++;
					}
					return aPoints;
				}
			}
			else
			{
				int iSeekIndex;
				int iUnused1;
				int iUnused2;
				int iFirst = series.FindBlockForX(series.m_axisX.m_dMinimum, out iSeekIndex, out iUnused1);
				int iLast = series.FindBlockForX(series.m_axisX.m_dMaximum, out iUnused1, out iUnused2);
				// LiteFreeformLineSeries runs to the last actual point instead of the index at the
				// axis maximum.
				if (series is LiteFreeformLineSeries)
				{
					iLast = series.m_iActualPointCount - 1;
				}
				PointFloat[] aPoints = new PointFloat[iLast - iFirst + 1];
				int iPoint = 0;
				int iSampleIndex = series.m_aSampleIndex[iFirst];
				for (int iIndex = iFirst; iIndex <= iLast; iIndex++)
				{
					aPoints[iPoint].X = series.m_axisX.mtyav(series.GetSeriesXFromIndex(iIndex), false, null);
					double dY;
					if (series.FindPointBlock(iIndex, ref iSeekIndex, ref iSampleIndex, out dY) == false)
						break;
					aPoints[iPoint].Y = series.m_axisY.ValueToCoordNonDPI(dY);
					iPoint++;
				}
				return aPoints;
			}
			return null;
		}

		/// <summary>
		/// Gets the screen coordinates of the visible data of a series or line collection.
		/// </summary>
		/// <param name="series"></param>
		/// <returns></returns>
		PointFloat[] GetSeriesData(SeriesBaseXY series)
		{
			if (m_chart == null || m_chart.m_viewXY == null || m_chart.m_viewXY.m_listYAxes == null || series.m_axisX == null || series.m_axisY == null)
				return null;

			if (series is LineCollection)
			{
				LineCollection lineCollection = series as LineCollection;
				IList<SegmentLine> listSegments = lineCollection.m_aLineSegments;
				int iSegmentCount = listSegments.Count;
				PointDouble2D[] aValues = new PointDouble2D[iSegmentCount * 2];
				for (int i = 0; i < iSegmentCount; i++)
				{
					aValues[i * 2].m_X = listSegments[i].AX;
					aValues[i * 2].m_Y = listSegments[i].AY;
					aValues[i * 2 + 1].m_X = listSegments[i].BX;
					aValues[i * 2 + 1].m_Y = listSegments[i].BY;
				}
				float top, height;
				lineCollection.m_axisY.GetGraphSegmentTopAndHeight(out top, out height);
				PointFloat[] aCoords = null;
				// LineCollection values are converted as endpoint pairs. Entries 2k and 2k+1 are
				// one segment, so consumers step by 2.
				m_chart.m_viewXY.anapf(0, aValues, top, height, lineCollection.m_axisX.m_dMinimum, lineCollection.m_axisX.m_dMaximum, lineCollection.m_axisX, lineCollection.m_axisY, ref aCoords);
				return aCoords;
			}

			// Series bound to a Y axis that is not in this view get no data and hence no
			// candidates.
			if (m_chart.m_viewXY.m_listYAxes.IndexOf(series.m_axisY) < 0)
				return null;

			FreeformPointLineSeries freeformSeries = null;
			PointLineSeries pointLineSeries = null;
			if (series is PointLineSeries)
			{
				pointLineSeries = series as PointLineSeries;
			}
			else if (series is FreeformPointLineSeries)
			{
				freeformSeries = series as FreeformPointLineSeries;
			}
			PointLineSeriesBase plsBase = series as PointLineSeriesBase;

			#region store and reset the incremental update state
			double dLinePrevLastPointX = plsBase.m_dLinePreviousUpdateLastPointX;
			int iLinePrevLastSampleIndex = plsBase.m_iLinePreviousUpdateLastSampleIndex;
			int iFreeformUpdateIndex0 = 0;
			int iLineSeekIndex0 = 0;
			int iLineSeekIndex1 = 0;
			double dPointsPrevLastPointX = plsBase.m_dPointsPreviousUpdateLastPointX;
			int iPointsSeekIndex0 = plsBase.m_iPointsLastRangeSeekStartPointIndex0;
			int iPointsSeekIndex1 = plsBase.m_iPointsLastRangeSeekStartPointIndex1;
			int iPointsPrevLastSampleIndex = plsBase.m_iPointsPreviousUpdateLastSampleIndex;
			if (freeformSeries != null)
			{
				iFreeformUpdateIndex0 = freeformSeries.m_iLineLastNonPointCountLimitedUpdateIndex0;
				freeformSeries.m_iLineLastNonPointCountLimitedUpdateIndex0 = 0;
			}
			if (pointLineSeries != null)
			{
				iLineSeekIndex0 = pointLineSeries.m_iLineLastRangeSeekStartPointIndex0;
				iLineSeekIndex1 = pointLineSeries.m_iLineLastRangeSeekStartPointIndex1;
				pointLineSeries.m_iLineLastRangeSeekStartPointIndex0 = 0;
				pointLineSeries.m_iLineLastRangeSeekStartPointIndex1 = 0;
			}
			// A -1 sample index and the axis minimum as last X make the conversion start from the
			// beginning of the visible range.
			plsBase.m_iLinePreviousUpdateLastSampleIndex = -1;
			plsBase.m_dLinePreviousUpdateLastPointX = plsBase.m_axisX.m_dMinimum;
			plsBase.m_iPointsPreviousUpdateLastSampleIndex = -1;
			plsBase.m_dPointsPreviousUpdateLastPointX = plsBase.m_axisX.m_dMinimum;
			#endregion

			PointFloat[] aResult = null;
			if (plsBase is HighLowSeriesBase)
			{
				PointFloat[] aCoordsLow = null;
				int[] aIndices = null;
				// High-low series give a high and a low polyline. The low coordinates are appended
				// after the high ones, so the result is one array with high points first.
				// HighLowSeriesBase.mtzzr gives the coordinates (engine points, converted here).
				ElvaRo.RenderingDefinitions.PointFloat[] aCoordsLowRD;
				aResult = (plsBase as HighLowSeriesBase).mtzzr(plsBase.m_axisX.m_dMinimum, plsBase.m_axisX.m_dMaximum, m_chart.m_iClientSizeW, m_chart.m_viewXY.m_iMarginLeft, m_chart.m_viewXY.m_iMarginRight, 0, plsBase.m_axisX.m_dMinimum, 1, out aCoordsLowRD, 0.0, out aIndices).ToChartType();
				aCoordsLow = aCoordsLowRD.ToChartType();
				if (aCoordsLow != null)
				{
					PointFloat[] aCombined = new PointFloat[aResult.Length + aCoordsLow.Length];
					Array.Copy(aResult, aCombined, aResult.Length);
					Array.Copy(aCoordsLow, 0, aCombined, aResult.Length, aCoordsLow.Length);
					aResult = aCombined;
				}
			}
			else
			{
				List<int[]> listIndices = null;
				List<PointFloat[]> listCoords = plsBase.GetLineCoordinates(plsBase.m_axisX.m_dMinimum, plsBase.m_axisX.m_dMaximum, m_chart.m_iClientSizeW, m_chart.m_viewXY.m_iMarginLeft, m_chart.m_viewXY.m_iMarginRight, 0, plsBase.m_axisX.m_dMinimum, 1, plsBase.m_fScrollModeShiftError, false, out listIndices, false);
				List<PointFloat> listPoints = new List<PointFloat>();
				if (listCoords != null)
				{
					foreach (PointFloat[] aCoords in listCoords)
					{
						listPoints.AddRange(aCoords);
					}
				}
				aResult = listPoints.ToArray();
			}

			#region restore the incremental update state
			if (freeformSeries != null)
			{
				freeformSeries.m_iLineLastNonPointCountLimitedUpdateIndex0 = iFreeformUpdateIndex0;
			}
			if (pointLineSeries != null)
			{
				pointLineSeries.m_iLineLastRangeSeekStartPointIndex0 = iLineSeekIndex0;
				pointLineSeries.m_iLineLastRangeSeekStartPointIndex1 = iLineSeekIndex1;
			}
			plsBase.m_dLinePreviousUpdateLastPointX = dLinePrevLastPointX;
			plsBase.m_iLinePreviousUpdateLastSampleIndex = iLinePrevLastSampleIndex;
			plsBase.m_iPointsLastRangeSeekStartPointIndex0 = iPointsSeekIndex0;
			plsBase.m_iPointsLastRangeSeekStartPointIndex1 = iPointsSeekIndex1;
			plsBase.m_iPointsPreviousUpdateLastSampleIndex = iPointsPrevLastSampleIndex;
			plsBase.m_dPointsPreviousUpdateLastPointX = dPointsPrevLastPointX;
			#endregion

			return aResult;
		}

		/// <summary>
		/// Above 500 points (minMaxCheck), only the four corner positions around point i are tried.
		/// Example: point (100, 50) and a 40x10 title give corners (79, 44), (79, 56), (121, 44),
		/// (121, 56), a half-size offset plus a 1 px gap. At 500 points or fewer, positions along
		/// the segment to the next point are sampled instead.
		/// </summary>
		static void CheckAndAddCandidates(bool minMaxCheck, ref List<PointFloat> listPotentialLocations, PointFloat[] aPoints, float heightItem, float widthItem, float minX, float maxX, float minY, float maxY, int i)
		{
			if (minMaxCheck)
			{
				float fGap = 1;
				PointFloat[] aCorners = new PointFloat[4];
				float x = aPoints[i].X;
				float y = aPoints[i].Y;
				aCorners[0] = new PointFloat(x - widthItem / 2 - fGap, y - heightItem / 2 - fGap);
				aCorners[1] = new PointFloat(x - widthItem / 2 - fGap, y + heightItem / 2 + fGap);
				aCorners[2] = new PointFloat(x + widthItem / 2 + fGap, y - heightItem / 2 - fGap);
				aCorners[3] = new PointFloat(x + widthItem / 2 + fGap, y + heightItem / 2 + fGap);
				for (int iCorner = 0; iCorner < 4; iCorner++)
				{
					float cx = aCorners[iCorner].X;
					float cy = aCorners[iCorner].Y;
					// i must be above 0 because i-1 is read. i+1 is valid because callers stop at
					// Length-2.
					if (minX <= cx && cx <= maxX && 0 < i)
					{
						bool bAdd = false;
						// Screen Y grows downward. A corner at or above both neighbours sits over
						// a local peak, and one at or below both sits under a valley, so titles go
						// outside the curve's bends.
						if (cy <= aPoints[i - 1].Y && cy <= aPoints[i + 1].Y)
						{
							// For the upper case, the box's top half must also lie between minY
							// and maxY.
							if (minY < cy - heightItem / 2 && cy - heightItem / 2 < maxY)
							{
								bAdd = OverlapWithPointsInRange(aPoints, i, cx, cy, widthItem, heightItem) == false;
							}
						}
						else if (aPoints[i - 1].Y <= cy && aPoints[i + 1].Y <= cy && minY < cy && cy < maxY)
						{
							bAdd = OverlapWithPointsInRange(aPoints, i, cx, cy, widthItem, heightItem) == false;
						}
						if (bAdd)
						{
							listPotentialLocations.Add(aCorners[iCorner]);
						}
					}
				}
				return;
			}
			AddPotentialLocationsBetweenPoints(ref listPotentialLocations, aPoints, heightItem, widthItem, minX, maxX, minY, maxY, i);
		}

		/// <summary>
		/// Samples fSteps positions from point i towards point i+1, end excluded because the next
		/// segment covers it. Each sample offers four corner positions.
		/// </summary>
		static void AddPotentialLocationsBetweenPoints(ref List<PointFloat> listPotentialLocations, PointFloat[] aPoints, float heightItem, float widthItem, float minX, float maxX, float minY, float maxY, int i)
		{
			if (aPoints.Length - 1 <= i)
				return;

			// fSteps = 500 / point count, clamped to 2..100. Examples: 50 points gives 10 samples
			// per segment, 300 points gives 1.67 clamped to 2, and 3 points gives 166 clamped to
			// 100. Counts above 500 return with no candidates.
			float fSteps = 500f / aPoints.Length;
			if (fSteps < 1)
				return;
			if (fSteps < 2)
				fSteps = 2;
			else if (100 < fSteps)
				fSteps = 100;

			float x0 = aPoints[i].X;
			float y0 = aPoints[i].Y;
			float x1 = aPoints[i + 1].X;
			float y1 = aPoints[i + 1].Y;
			float fStepX = (x1 - x0) / fSteps;
			float fStepY = (y1 - y0) / fSteps;
			// A fractional fSteps rounds up in sample count. 500/60 = 8.33 gives samples 0 to 8,
			// that is 9.
			for (float fStep = 0; fStep < fSteps; fStep++)
			{
				float x = x0 + fStep * fStepX;
				float y = y0 + fStep * fStepY;
				float fGap = 1;
				PointFloat[] aCorners = new PointFloat[4];
				aCorners[0] = new PointFloat(x - widthItem / 2 - fGap, y - heightItem / 2 - fGap);
				aCorners[1] = new PointFloat(x - widthItem / 2 - fGap, y + heightItem / 2 + fGap);
				aCorners[2] = new PointFloat(x + widthItem / 2 + fGap, y - heightItem / 2 - fGap);
				aCorners[3] = new PointFloat(x + widthItem / 2 + fGap, y + heightItem / 2 + fGap);
				for (int iCorner = 0; iCorner < 4; iCorner++)
				{
					float cx = aCorners[iCorner].X;
					float cy = aCorners[iCorner].Y;
					if (minX <= cx && cx <= maxX && minY <= cy && cy <= maxY && OverlapWithPointsInRange(aPoints, i, cx, cy, widthItem, heightItem) == false)
					{
						listPotentialLocations.Add(aCorners[iCorner]);
					}
				}
			}
		}

		/// <summary>
		/// Tests whether a title box centred at (x, y) is crossed by the data near point i. It
		/// scans left from i-1 while points lie at or right of the box's left edge, and right from
		/// i+1 while points lie at or left of its right edge. Both scans assume X ascends along the
		/// array. Point i itself is not tested.
		/// </summary>
		static bool OverlapWithPointsInRange(PointFloat[] aPoints, int i, float x, float y, float widthItem, float heightItem)
		{
			float fMinY = float.MaxValue;
			float fMaxY = float.MinValue;
			float fLeft = x - widthItem / 2;
			float fTop = y - heightItem / 2;
			float fBottom = y + heightItem / 2;
			int iIndex = i - 1;
			float fY;
			for (; 0 <= iIndex && fLeft <= aPoints[iIndex].X; iIndex--)
			{
				fY = aPoints[iIndex].Y;
				// A point whose Y falls inside the box's vertical span is an overlap.
				if (fTop <= fY && fY <= fBottom)
					return true;
				if (fY < fMinY)
					fMinY = fY;
				if (fMaxY < fY)
					fMaxY = fY;
				// Also an overlap when the points seen on one side reach both above and below the
				// box. The line then passes vertically through it between samples.
				if (fMinY <= fTop && fBottom <= fMaxY)
					return true;
			}

			iIndex = i + 1;
			float fRight = x + widthItem / 2;
			int iCount = aPoints.Length;
			fMinY = float.MaxValue;
			fMaxY = float.MinValue;
			for (; iIndex < iCount && aPoints[iIndex].X <= fRight; iIndex++)
			{
				fY = aPoints[iIndex].Y;
				if (fTop <= fY && fY <= fBottom)
					return true;
				if (fY < fMinY)
					fMinY = fY;
				if (fMaxY < fY)
					fMaxY = fY;
				if (fMinY <= fTop && fBottom <= fMaxY)
					return true;
			}
			return false;
		}

		/// <summary>
		/// Removes candidates whose box lies wholly outside the graph, crosses a visible line
		/// segment, or contains a visible data point. If none survive, the first original is kept
		/// so the item still has a spot.
		/// </summary>
		void EraseLineOverlappingPositionsFromPotentialLocations(SeriesBaseXY series, AutoLabelItem item, PointFloat[] aPoints)
		{
			float fItemWidth = item.m_drawItem.m_rectFTextMeasured.Width;
			float fItemHeight = item.m_drawItem.m_rectFTextMeasured.Height;
			List<PointFloat> listLocations = new List<PointFloat>(item.m_aAvailableLocations);
			PointFloat firstP = new PointFloat(listLocations[0].X, listLocations[0].Y);
			int iCount = listLocations.Count;
			for (int i = 0; i < iCount; i++)
			{
				RectangleRD rectItem = new RectangleRD(listLocations[i].X - fItemWidth / 2, listLocations[i].Y - fItemHeight / 2, fItemWidth, fItemHeight);
				if (RectInsideGraph(rectItem) == false)
				{
					listLocations.RemoveAt(i);
					iCount--;
					i--;
				}
				else
				{
					bool bRemoved = false;
					if (series is PointLineSeriesBase)
					{
						PointLineSeriesBase pls = series as PointLineSeriesBase;
						if (pls.m_bLineVisible)
						{
							int iSegments = aPoints.Length - 1;
							for (int j = 0; j < iSegments; j++)
							{
								if (RectOverlapLine(rectItem, aPoints[j], aPoints[j + 1]))
								{
									listLocations.RemoveAt(i);
									iCount--;
									i--;
									bRemoved = true;
									break;
								}
							}
						}
						if (bRemoved == false && pls.m_bPointsVisible)
						{
							int iPoints = aPoints.Length - 1;
							for (int j = 0; j < iPoints; j++)
							{
								if (rectItem.Contains(aPoints[j].X, aPoints[j].Y))
								{
									listLocations.RemoveAt(i);
									iCount--;
									i--;
									break;
								}
							}
						}
					}
					else if (series is LineCollection)
					{
						if ((series as LineCollection).m_bVisible)
						{
							int iSegments = aPoints.Length - 1;
							// Line collections and block series are checked as separate segments
							// (j, j+1) stepping by 2, not as one connected polyline.
							for (int j = 0; j < iSegments; j = j + 2)
							{
								if (RectOverlapLine(rectItem, aPoints[j], aPoints[j + 1]))
								{
									listLocations.RemoveAt(i);
									iCount--;
									i--;
									break;
								}
							}
						}
					}
					else if (series is BlockSeriesBase && (series as BlockSeriesBase).m_bVisible)
					{
						int iSegments = aPoints.Length - 1;
						for (int j = 0; j < iSegments; j = j + 2)
						{
							if (RectOverlapLine(rectItem, aPoints[j], aPoints[j + 1]))
							{
								listLocations.RemoveAt(i);
								iCount--;
								i--;
								break;
							}
						}
					}
				}
			}
			if (listLocations.Count < 1)
				listLocations.Add(firstP);

			lock (item)
			{
				// The array is replaced only when something was removed. When nothing was removed,
				// the value array built earlier stays aligned with it.
				if (listLocations.Count != item.m_aAvailableLocations.Length)
					item.m_aAvailableLocations = listLocations.ToArray();
			}
		}

		bool RectOverlapLine(RectangleRD rect, PointFloat p1, PointFloat p2)
		{
			float left = rect.Left;
			float top = rect.Top;
			float right = rect.Right;
			float bottom = rect.Bottom;
			float x1 = p1.X;
			float y1 = p1.Y;
			float x2 = p2.X;
			float y2 = p2.Y;

			if (x1 < left && x2 < left)
				return false;
			if (right < x1 && right < x2)
				return false;
			if (y1 < top && y2 < top)
				return false;
			if (bottom < y1 && bottom < y2)
				return false;

			if (left <= x1 && x1 <= right && top <= y1 && y1 <= bottom)
				return true;
			if (left <= x2 && x2 <= right && top <= y2 && y2 <= bottom)
				return true;

			PointFloat topLeft = new PointFloat(left, top);
			PointFloat topRight = new PointFloat(right, top);
			PointFloat bottomLeft = new PointFloat(left, bottom);
			PointFloat bottomRight = new PointFloat(right, bottom);
			PointFloat result;
			if (MathRoutines.LineIntersection(topLeft, topRight, p1, p2, out result))
				return true;
			if (MathRoutines.LineIntersection(topRight, bottomRight, p1, p2, out result))
				return true;
			if (MathRoutines.LineIntersection(bottomRight, bottomLeft, p1, p2, out result))
				return true;
			if (MathRoutines.LineIntersection(bottomLeft, topLeft, p1, p2, out result))
				return true;
			return false;
		}

		/// <summary>
		/// True unless the rectangle lies completely outside the graph area. A box only partly
		/// inside still counts.
		/// </summary>
		bool RectInsideGraph(RectangleRD rect)
		{
			if (rect.Right < m_chart.m_viewXY.m_iMarginLeft)
				return false;
			if (rect.Bottom < m_chart.m_viewXY.m_iMarginTop)
				return false;
			if (m_chart.m_iClientSizeH - m_chart.m_viewXY.m_iMarginBottom < rect.Top)
				return false;
			if (m_chart.m_iClientSizeW - m_chart.m_viewXY.m_iMarginRight < rect.Left)
				return false;
			return true;
		}

		/// <summary>
		/// Bounds are inclusive: a point on a margin edge is inside.
		/// </summary>
		bool PointInsideGraph(PointFloat point)
		{
			if (point.X < m_chart.m_viewXY.m_iMarginLeft)
				return false;
			if (point.Y < m_chart.m_viewXY.m_iMarginTop)
				return false;
			if (m_chart.m_iClientSizeH - m_chart.m_viewXY.m_iMarginBottom < point.Y)
				return false;
			if (m_chart.m_iClientSizeW - m_chart.m_viewXY.m_iMarginRight < point.X)
				return false;
			return true;
		}


		/// <summary>
		/// create rectangles for non overlapping titles
		/// </summary>
		/// <param name="btdiNonMovable"></param>
		/// <returns></returns>
		RectangleRD MakeRectangle(BatchTextDrawItem btdiNonMovable)
		{
			// A box centred on the item's location, truncated to whole pixels.
			return new RectangleRD((int)(btdiNonMovable.m_pnLocation.X - btdiNonMovable.m_rectFTextMeasured.Width / 2),
															(int)(btdiNonMovable.m_pnLocation.Y - btdiNonMovable.m_rectFTextMeasured.Height / 2),
															(int)btdiNonMovable.m_rectFTextMeasured.Width, (int)btdiNonMovable.m_rectFTextMeasured.Height);
		}

		/// <summary>
		/// create rectangles for non overlapping titles
		/// </summary>
		/// <param name="titleBase"></param>
		/// <returns></returns>
		static RectangleRD MakeRectangle(Titles.TitleBase titleBase)
		{
			return titleBase.m_rectDraw;
		}

		/// <summary>
		/// creates rect for the item using its properties
		/// </summary>
		/// <param name="item"></param>
		/// <returns></returns>
		RectangleRD MakeRectangle(AutoLabelItem item)
		{
			// The box is centred on the current centre and truncated to whole pixels.
			PointFloat pDefault = item.GetCenterAsDisplayCoords();
			int rectXPosition = (int)(pDefault.X - item.m_drawItem.m_rectFTextMeasured.Width / 2);
			int rectYPosition = (int)(pDefault.Y - item.m_drawItem.m_rectFTextMeasured.Height / 2);
			return new RectangleRD(
														rectXPosition,
														rectYPosition,
														(int)item.m_drawItem.m_rectFTextMeasured.Width,
														(int)item.m_drawItem.m_rectFTextMeasured.Height);
		}

		/// <summary>
		/// creates rect for the item using its properties and candidate
		/// </summary>
		/// <param name="item"></param>
		/// <param name="candidate"></param>
		/// <returns></returns>
		RectangleRD MakeRectangle(AutoLabelItem item, int candidate)
		{
			PointFloat pDefault = item.GetCenterAsDisplayCoords(candidate);
			int rectXPosition = (int)(pDefault.X - item.m_drawItem.m_rectFTextMeasured.Width / 2);
			int rectYPosition = (int)(pDefault.Y - item.m_drawItem.m_rectFTextMeasured.Height / 2);
			return new RectangleRD(
														rectXPosition,
														rectYPosition,
														(int)item.m_drawItem.m_rectFTextMeasured.Width,
														(int)item.m_drawItem.m_rectFTextMeasured.Height);
		}

		/// <summary>
		/// check if there is a valid location for the autolabelitem, return false if not
		/// </summary>
		/// <param name="autoLabelItem"></param>
		/// <returns></returns>
		bool HasValidLocation(AutoLabelItem autoLabelItem)
		{
			#region check if item locked
			bool bLocked = false;
			SeriesTitle st = autoLabelItem.m_drawItem.m_titleRelated as SeriesTitle;
			if (st != null)
			{
				bLocked = st.m_bAutoPlacement && st.m_bLockAutoPosition;
			}
			else if (autoLabelItem.m_drawItem.m_titleRelated is PolygonSeriesTitle)
			{
				PolygonSeriesTitle pst = autoLabelItem.m_drawItem.m_titleRelated as PolygonSeriesTitle;
				bLocked = pst.m_bAutoPlacement && pst.m_bLockAutoPosition;
			}
			// With auto placement enabled, a locked title with a stored form location counts as
			// valid whatever its candidates are.
			if (m_bEnableSeriesTitleAutoPlacement && bLocked)
			{
				if (double.IsNaN(autoLabelItem.m_locationFormAsValues.m_X) == false)
					return true;
			}
			#endregion
			if (autoLabelItem.m_aAvailableLocations == null)
				return false;
			// A change of output destination since the last calculation invalidates all stored
			// positions.
			if (m_chart.m_destinationGDI != m_prevGDIDestination)
				return false;
			RectangleRD rect = MakeRectangle(autoLabelItem);
			bool test = true;
			lock (autoLabelItem)
			{
				if (test)
				{
					int arrayLength = autoLabelItem.m_aAvailableLocations.Length;
					// Picks the first candidate whose box at least touches the graph area and
					// makes it the current centre. Index i is read from the value array, so both
					// arrays must be aligned.
					for (int i = 0; i < arrayLength; i++)
					{
						rect = MakeRectangle(autoLabelItem, i);
						if (RectInsideGraph(rect))
						{
							autoLabelItem.m_locationCenterAsValue.m_X = autoLabelItem.m_aAvailableLocationsAsValues[i].m_X;
							autoLabelItem.m_locationCenterAsValue.m_Y = autoLabelItem.m_aAvailableLocationsAsValues[i].m_Y;
							autoLabelItem.m_iCenterIndex = i;
							return true;
						}
					}
				}
				if (test == false)
				{
					autoLabelItem.m_locationCenterAsValue.m_X = autoLabelItem.m_aAvailableLocationsAsValues[autoLabelItem.m_iCenterIndex].m_X;
					autoLabelItem.m_locationCenterAsValue.m_Y = autoLabelItem.m_aAvailableLocationsAsValues[autoLabelItem.m_iCenterIndex].m_Y;
				}
			}
			return test == false;
		}

		static void GetTitleProperties(BatchTextDrawItem btdi, out BorderedFilledTitle titleBase, out bool bLocked, out Point2D pnLockedPos)
		{

			titleBase = null;

			bLocked = false;
			pnLockedPos = new Point2D();
			// PolygonSeries is tested before the general SeriesBaseXY branch so its
			// PolygonSeriesTitle is used.
			if (btdi.m_objectRelated is PolygonSeries)
			{
				PolygonSeriesTitle pt = (btdi.m_objectRelated as PolygonSeries).m_title;
				bLocked = pt.m_bLockAutoPosition;

				titleBase = pt;
			}
			else if (btdi.m_objectRelated is SeriesBaseXY)
			{
				SeriesTitle st = (btdi.m_objectRelated as SeriesBaseXY).GetTitle();
				bLocked = st.m_bLockAutoPosition;
				titleBase = st;
			}
			pnLockedPos = titleBase.m_pointLockedValuePosition;
		}

		internal void DrawLabels()
		{
			if (m_chart == null || m_chart.m_viewXY == null || m_chart.m_rd==null)
				return;
			List<BatchTextDrawItem> listBatchTextDrawItem = new List<BatchTextDrawItem>(m_iCountListItems);

			RectangleRD dummy = new RectangleRD();

			AxisX iXAxis = null;
			AxisY iYAxis = null;
			if (m_chart.m_viewXY.m_listXAxes != null)
				if (0 < m_chart.m_viewXY.m_listXAxes.Count)
				{
					iXAxis = m_chart.m_viewXY.m_listXAxes[0];
				}
			if (m_chart.m_viewXY.m_listYAxes != null)
				if (0 < m_chart.m_viewXY.m_listYAxes.Count)
				{
					iYAxis = m_chart.m_viewXY.m_listYAxes[0];
				}
			AxisX iXAxisDefault = iXAxis;
			AxisY iYAxisDefault = iYAxis;
			for (int i = 0; i < m_iCountListItems; i++)
			{
				AutoLabelItem autoLabelItem = m_listItems[i];
				// Only items with candidates in either form are drawn. Locked titles are not drawn
				// here.
				if (autoLabelItem.m_aAvailableLocations != null && 1 <= autoLabelItem.m_aAvailableLocations.Length ||
					autoLabelItem.m_aAvailableLocationsAsValues != null && 1 <= autoLabelItem.m_aAvailableLocationsAsValues.Length)
				{
					BatchTextDrawItem btdi = autoLabelItem.m_drawItem;

					BorderedFilledTitle titleBase;
					bool bLocked;
					Point2D pnLockedPos;
					GetTitleProperties(btdi, out titleBase, out bLocked, out pnLockedPos);

					if (bLocked == false)
					{
						#region get axis
						// Uses the owning series' or line collection's axes, otherwise the view's
						// first X and Y axis.
						if (titleBase.m_owner is SeriesBaseXY)
						{
							SeriesBaseXY sb1 = titleBase.m_owner as SeriesBaseXY;
							iXAxis = sb1.m_axisX;
							iYAxis = sb1.m_axisY;
						}
						else if (titleBase.m_owner is LineCollection)
						{
							LineCollection lc = titleBase.m_owner as LineCollection;
							iXAxis = lc.m_axisX;
							iYAxis = lc.m_axisY;
						}
						else
						{
							iXAxis = iXAxisDefault;
							iYAxis = iYAxisDefault;
						}
						#endregion

						PointFloat pnLocation;

						if (titleBase.m_bDraggedByUser)
						{
							#region title is dragged by user, get position from there
							pnLocation = new PointFloat(titleBase.m_iDragStartItemPositionX + titleBase.m_iMouseMoveOffsetFromDownX,
								titleBase.m_iDragStartItemPositionY + titleBase.m_iMouseMoveOffsetFromDownY);
							#endregion
						}
						else
						{
							#region Else: Get coord location of axis value location
							lock (autoLabelItem)
							{
								pnLocation = autoLabelItem.GetCenterAsDisplayCoords();
								int iCntAvailable = 0;
								if (autoLabelItem.m_aAvailableLocationsAsValues != null)
								{
									// If the current centre is outside the graph, candidates are
									// tried in order until one is inside.
									for (int count = autoLabelItem.m_aAvailableLocationsAsValues.Length; PointInsideGraph(pnLocation) == false && iCntAvailable < count; iCntAvailable++)
									{
										pnLocation = autoLabelItem.GetCenterAsDisplayCoords(iCntAvailable);
									}
								}
							}
							#endregion
						}

						if (iYAxis != null && iXAxis != null)
						{
							double dtemp;
							// The drawn position is stored back as axis values, raised to the axis
							// minimum if below it. Locked and print layouts read this form
							// location.
							iXAxis.CoordToValue((int)pnLocation.X, out dtemp, false, true);
							if (dtemp < iXAxis.m_dMinimum) dtemp = iXAxis.m_dMinimum;
							double dtemp2;
							iYAxis.CoordToValue(pnLocation.Y, out dtemp2, true);
							if (dtemp2 < iYAxis.m_dMinimum) dtemp2 = iYAxis.m_dMinimum;
							autoLabelItem.m_locationFormAsValues = new PointDouble2D(dtemp, dtemp2);
						}

						if (PointInsideGraph(pnLocation) == false)
							continue;

						BatchTextDrawItem btdiTemp = new BatchTextDrawItem(btdi.m_objectRelated, btdi.m_titleRelated, btdi.m_strText, pnLocation.ToRenderingType(), btdi.m_font, btdi.m_color,
								ElvaRo.RenderingDefinitions.Alignment.Center, ElvaRo.RenderingDefinitions.Alignment.Center, btdi.m_dAngle, ref dummy);

						#region save rectangles for internal use (removing singles, tooltips etc)

						RectangleRD rectDrawText = new RectangleRD(pnLocation.X - btdi.m_rectFTextMeasured.Width / 2, pnLocation.Y - btdi.m_rectFTextMeasured.Height / 2,
																					btdi.m_rectFTextMeasured.Width, btdi.m_rectFTextMeasured.Height);

						// Text, shadow, fill and the title's draw rectangle are produced only when
						// the text box touches the graph. Other titles test against that
						// rectangle.
						if (RectInsideGraph(rectDrawText))
						{
							#region draw batchtext to back
							#region shadow
							// Shadow items go into the batch before the text so they draw behind
							// it.
							listBatchTextDrawItem.AddRange(titleBase.m_shadow.CreateShadowTexts(btdiTemp));
							#endregion
							listBatchTextDrawItem.Add(btdiTemp);
							#endregion

							titleBase.m_rectDraw = new RectangleRD((int)rectDrawText.Left,(int) rectDrawText.Top, (int)rectDrawText.Width, (int)rectDrawText.Height);
							titleBase.m_rectDrawDX = titleBase.m_rectDraw;
							(btdi.m_titleRelated as TitleBase).UpdateDrawRectWPF();
							#region mouse is on top, change color
							// The highlight colour is set after the item is in the batch; the
							// batch holds the same object, so it still applies.
							if (m_chart.m_viewXY.m_mousedObject.Item == titleBase)
							{
								btdiTemp.m_color = m_chart.GetHighlightColor(titleBase);
							}
							#endregion

							#region draw other shapes

							#region draw fill and border
							if (titleBase.m_fill != null)
								if (titleBase.m_fill.m_enumStyle != FillStyle.None)
									m_chart.m_PaintRectangle(
										rectDrawText, (new PointFloat(0.5f, 0.5f)),
										titleBase.m_fill, true, m_chart.m_viewXY.m_drawRoundGraphRectInside,
										titleBase.m_dAngle, titleBase.m_border.m_style, (float)titleBase.m_border.m_dWidth,
										titleBase.m_border.m_color1, titleBase.m_border.m_color2, false);
							#endregion
							#endregion
						}

						#endregion
					}
				}
			}

			m_chart.m_rd.DrawRotatedStringBatch(listBatchTextDrawItem, false);
			m_chart.m_viewXY.m_listSeriesTitles.AddRange(listBatchTextDrawItem);
			listBatchTextDrawItem.DisposeAllAndClear();
		}

		internal void DrawLabelsGDI()
		{
			List<BatchTextDrawItem> listBatchTextDrawItem = new List<BatchTextDrawItem>(m_iCountListItems);

			RectangleRD dummy = new RectangleRD();
			AxisX iXAxis = null;
			AxisY iYAxis = null;
			if (m_chart.m_viewXY.m_listXAxes != null)
				if (0 < m_chart.m_viewXY.m_listXAxes.Count)
				{
					iXAxis = m_chart.m_viewXY.m_listXAxes[0];
				}
			if (m_chart.m_viewXY.m_listYAxes != null)
				if (0 < m_chart.m_viewXY.m_listYAxes.Count)
				{
					iYAxis = m_chart.m_viewXY.m_listYAxes[0];
				}
			AxisX iXAxisDefault = iXAxis;
			AxisY iYAxisDefault = iYAxis;
			for (int i = 0; i < m_iCountListItems; i++)
			{
				AutoLabelItem autoLabelItem = m_listItems[i];
				if (autoLabelItem.m_aAvailableLocations != null && 1 <= autoLabelItem.m_aAvailableLocations.Length)
				{
					PointFloat pnLocation = autoLabelItem.GetCenterAsDisplayCoords();
					BatchTextDrawItem btdi = autoLabelItem.m_drawItem;

					BorderedFilledTitle titleBase;
					bool bLocked;
					Point2D pnLockedPos;
					GetTitleProperties(btdi, out titleBase, out bLocked, out pnLockedPos);

					if (bLocked == false)
					{
						#region get axis

						if (titleBase.m_owner is SeriesBaseXY)
						{
							SeriesBaseXY sb1 = titleBase.m_owner as SeriesBaseXY;
							iXAxis = sb1.m_axisX;
							iYAxis = sb1.m_axisY;
						}
						else if (titleBase.m_owner is LineCollection)
						{
							LineCollection lc = titleBase.m_owner as LineCollection;
							iXAxis = lc.m_axisX;
							iYAxis = lc.m_axisY;
						}
						else if (titleBase.m_owner is AxisY)
						{
							iYAxis = titleBase.m_owner as AxisY;
						}
						else if (titleBase.m_owner is AxisX)
						{
							iXAxis = titleBase.m_owner as AxisX;
						}
						else
						{
							iXAxis = iXAxisDefault;
							iYAxis = iYAxisDefault;
						}
						#endregion

						if (iXAxis != null && iYAxis != null)
						{
							// Order of precedence: stored form location when enabled, then the
							// user's drag position, then the locked position.
							if (this.m_bUseSeriesTitleLocationsFromForm && double.IsNaN(autoLabelItem.m_locationFormAsValues.m_X) == false && double.IsNaN(autoLabelItem.m_locationFormAsValues.m_Y) == false)
							{
								#region give priority to form
								pnLocation = new PointFloat(iXAxis.ValueToCoord(autoLabelItem.m_locationFormAsValues.m_X, true), iYAxis.ValueToCoordNonDPI(autoLabelItem.m_locationFormAsValues.m_Y));
								#endregion
							}
							else if (titleBase.m_bDraggedByUser)
							{
								#region title is dragged by user, get position from there
								pnLocation = new PointFloat(iXAxis.ValueToCoord(titleBase.m_pointMouseMoveValuePosition.m_X, true), iYAxis.ValueToCoordNonDPI(titleBase.m_pointMouseMoveValuePosition.m_Y));
								#endregion
							}
							else if (bLocked)
							{
								#region axis lock: title will be displayed at some fixed axis coordinates
								pnLocation = new PointFloat(iXAxis.ValueToCoord(pnLockedPos.X, true), iYAxis.ValueToCoordNonDPI(pnLockedPos.Y));
								#endregion
							}
						}
						// Unlike the screen path, this one checks only the centre point; fill and
						// border are drawn without a rectangle check.
						if (PointInsideGraph(pnLocation) == false)
							continue;

						BatchTextDrawItem btdiTemp = new BatchTextDrawItem(btdi.m_objectRelated, btdi.m_titleRelated, btdi.m_strText, pnLocation.ToRenderingType(), btdi.m_font, btdi.m_color,
								ElvaRo.RenderingDefinitions.Alignment.Center, ElvaRo.RenderingDefinitions.Alignment.Center, btdi.m_dAngle, ref dummy);

						#region draw batchtext to back
						#region shadow
						listBatchTextDrawItem.AddRange(titleBase.m_shadow.CreateShadowTexts(btdiTemp));
						#endregion
						listBatchTextDrawItem.Add(btdiTemp);
						#endregion

						#region save rectangles for internal use (removing singles, tooltips etc)

						RectangleRD rectDrawText = new RectangleRD(pnLocation.X - btdi.m_rectFTextMeasured.Width / 2, pnLocation.Y - btdi.m_rectFTextMeasured.Height / 2,
																					btdi.m_rectFTextMeasured.Width, btdi.m_rectFTextMeasured.Height);


						#region draw other shapes

						#region draw fill and border
						if (titleBase.m_fill != null)
							if (titleBase.m_fill.m_enumStyle != FillStyle.None)
								m_chart.DrawRectangle(
									rectDrawText, (new PointFloat(0.5f, 0.5f)),
									titleBase.m_fill, true, m_chart.m_viewXY.m_drawRoundGraphRectInside,
									titleBase.m_dAngle, titleBase.m_border.m_style, (float)titleBase.m_border.m_dWidth,
									titleBase.m_border.m_color1, titleBase.m_border.m_color2);
						#endregion
						#endregion

						#endregion
					}
				}
			}

			m_chart.m_rdGDI.DrawTexts(listBatchTextDrawItem);
			listBatchTextDrawItem.DisposeAllAndClear();
		}


		/// <summary>
		/// Removes title from the list of autolabelitems.
		/// </summary>
		/// <param name="titleBase"></param>
		internal void RemoveTitle(BorderedFilledTitle titleBase)
		{
			for (int index = 0; index < m_iCountListItems; index++)
			{
				if (m_listItems[index].m_drawItem.m_titleRelated == titleBase)
				{
					// Only the first matching item is removed, and its draw item is disposed.
					m_listItems[index].m_drawItem.Dispose();

					m_listItems.RemoveAt(index);
					m_iCountListItems--;

					m_bRecalculate = true;
					break;
				}
			}
		}

		internal void UpdateItemProperties(SeriesTitle st)
		{
			for (int index = 0; index < m_iCountListItems; index++)
			{
				if (m_listItems[index].m_drawItem.m_titleRelated == st)
				{
					m_listItems[index].m_drawItem.m_color = st.m_color;
					// Colour is always copied. Only a font or text change triggers a new candidate
					// search for this item.
					bool bCalculate = m_listItems[index].m_drawItem.m_font.SharedFontEquals(st.m_font) == false || m_listItems[index].m_drawItem.m_strText != st.m_strTitleText;
					m_listItems[index].m_drawItem.m_font = st.m_font.ToRDSharedFont();
					m_listItems[index].m_drawItem.m_strText = st.m_strTitleText;
					if (bCalculate == false)
						break;
					CalculateLocations(m_listItems[index]);
					break;
				}
			}
		}
		#endregion used internally

		#region public
		/// <summary>
		/// Returns an empty string.
		/// </summary>
		/// <returns></returns>
		public override string ToString()
		{
			return "";
		}
		#endregion

		#region Dependency properties

		public static readonly DependencyProperty EnabledProperty = DependencyProperty.Register(
		 "Enabled", typeof(bool), typeof(AutoLabelLocator),
		 new PropertyMetadata(false, new PropertyChangedCallback(EnabledChanged)));
		internal static void EnabledChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			AutoLabelLocator o = (AutoLabelLocator)d;
			bool bNewValue = (bool)e.NewValue;
			if (o.m_bEnableSeriesTitleAutoPlacement == bNewValue)
				return;
			o.m_bEnableSeriesTitleAutoPlacement = bNewValue;
			o.InvalidateChart();
		}

		public static readonly DependencyProperty SearchCrossingPointProperty = DependencyProperty.Register(
		 "SearchCrossingPoint", typeof(bool), typeof(AutoLabelLocator),
		 new PropertyMetadata(true, new PropertyChangedCallback(SearchCrossingPointChanged)));
		internal static void SearchCrossingPointChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			AutoLabelLocator o = (AutoLabelLocator)d;
			bool bNewValue = (bool)e.NewValue;
			if (o.m_bSearchCrossingPoint == bNewValue)
				return;
			o.m_bSearchCrossingPoint = bNewValue;
			o.InvalidateChart();
		}

		public static readonly DependencyProperty CheckSeriesDataOverlappingProperty = DependencyProperty.Register(
		 "CheckSeriesDataOverlapping", typeof(bool), typeof(AutoLabelLocator),
		 new PropertyMetadata(true, new PropertyChangedCallback(CheckSeriesDataOverlappingChanged)));
		internal static void CheckSeriesDataOverlappingChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			AutoLabelLocator o = (AutoLabelLocator)d;
			bool bNewValue = (bool)e.NewValue;
			if (o.m_bCheckSeriesDataOverlapping == bNewValue)
				return;
			o.m_bCheckSeriesDataOverlapping = bNewValue;
			o.InvalidateChart();
		}


		public static readonly DependencyProperty MaxLocationCandidatesProperty = RegisterDependencyProperty<uint, AutoLabelLocator>(
			"MaxLocationCandidates",
			50u,
			MaxLocationCandidatesChanged, CoerceMaxLocationCandidates);
		internal static void MaxLocationCandidatesChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			AutoLabelLocator o = (AutoLabelLocator)d;
			uint uiNewValue = (uint)e.NewValue;
			if (o.m_uMaxLocationCandidates == uiNewValue)
				return;
			o.m_uMaxLocationCandidates = uiNewValue;
			o.InvalidateChart();
		}
		/// <summary>
		/// Clamps 0 to 1 so the thinning step never divides by zero.
		/// </summary>
		internal static object CoerceMaxLocationCandidates(DependencyObject d, object value)
		{
			uint uiNewValue = (uint)value;
			if (uiNewValue < 1)
				uiNewValue = 1;
			return uiNewValue;
		}

		public static readonly DependencyProperty CalculateMaxDistanceProperty = DependencyProperty.Register(
		 "CalculateMaxDistance", typeof(bool), typeof(AutoLabelLocator),
		 new PropertyMetadata(true, new PropertyChangedCallback(CalculateMaxDistanceChanged)));
		internal static void CalculateMaxDistanceChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			AutoLabelLocator o = (AutoLabelLocator)d;
			bool bNewValue = (bool)e.NewValue;
			if (o.m_bCalculateMaxDistance == bNewValue)
				return;
			o.m_bCalculateMaxDistance = bNewValue;
			// Unlike the other property callbacks, this one also requests recalculation, since it
			// changes how candidates are ordered.
			o.m_bRecalculate = true;
			o.InvalidateChart();
		}


		public static readonly DependencyProperty UseSeriesTitleLocationsFromFormProperty = DependencyProperty.Register(
		 "UseSeriesTitleLocationsFromForm", typeof(bool), typeof(AutoLabelLocator),
		 new PropertyMetadata(true, new PropertyChangedCallback(UseSeriesTitleLocationsFromFormChanged)));
		internal static void UseSeriesTitleLocationsFromFormChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			AutoLabelLocator o = (AutoLabelLocator)d;
			bool bNewValue = (bool)e.NewValue;
			if (o.m_bUseSeriesTitleLocationsFromForm == bNewValue)
				return;
			o.m_bUseSeriesTitleLocationsFromForm = bNewValue;
			o.InvalidateChart();
		}

		/// <summary>
		/// [Keywords: Animation, DependencyProperty]  This is a dependency property. 
		/// Gets or sets if enable automatic series title placement.
		/// </summary>
		[Description("Gets or sets if enable automatic series title placement. This is a dependency property.")]
		public bool Enabled
		{
			get
			{
				return (bool)GetValue(EnabledProperty);
			}
			set
			{
				SetValue(EnabledProperty, value);
			}
		}

		/// <summary>
		/// [Keywords: Animation, DependencyProperty]  This is a dependency property. 
		/// Gets or sets if enable crossing point search. Disabling this increases performance, but decreases quality, if data seems to overlap visually.
		/// </summary>
		[Description("Gets or sets if enable crossing point search. Disabling this increases performance, but decreases quality, if data seems to overlap visually. This is a dependency property.")]
		public bool SearchCrossingPoint
		{
			get
			{
				return (bool)GetValue(SearchCrossingPointProperty);
			}
			set
			{
				SetValue(SearchCrossingPointProperty, value);
			}
		}

		/// <summary>
		/// [Keywords: Animation, DependencyProperty]  This is a dependency property. 
		/// Gets or sets if enable checking of label overlap with series data. Disabling this increases performance, but decreases quality.
		/// </summary>
		[Description("Gets or sets if enable checking of label overlap with series data. Disabling this increases performance, but decreases quality. This is a dependency property.")]
		public bool CheckSeriesDataOverlapping
		{
			get
			{
				return (bool)GetValue(CheckSeriesDataOverlappingProperty);
			}
			set
			{
				SetValue(CheckSeriesDataOverlappingProperty, value);
			}
		}

		/// <summary>
		/// [Keywords: Animation, DependencyProperty]  This is a dependency property. 
		/// Gets or sets number of the maximum location candidates.
		/// </summary>
		[Description("Gets or sets maximum number of candidate locations for title. Reducing this would result faster location calculation. This is a dependency property.")]
		public uint MaxLocationCandidates
		{
			get
			{
				return (uint)GetValue(MaxLocationCandidatesProperty);
			}
			set
			{
				SetValue(MaxLocationCandidatesProperty, value);
			}
		}

		/// <summary>
		/// [Keywords: Animation, DependencyProperty]  This is a dependency property. 
		/// Gets or sets if enable auto location with maximum distance calculation. If not applied, speeds things up a bit.
		/// </summary>
		[Description("Gets or sets if enable auto location with maximum distance calculation. If not applied, speeds things up a bit. This is a dependency property.")]
		public bool CalculateMaxDistance
		{
			get
			{
				return (bool)GetValue(CalculateMaxDistanceProperty);
			}
			set
			{
				SetValue(CalculateMaxDistanceProperty, value);
			}
		}

		/// <summary>
		/// [Keywords: Animation, DependencyProperty]  This is a dependency property. 
		/// Gets or sets if use series title locations as shown on form. May cause minor overlapping.
		/// </summary>
		[Description("Gets or sets if use series title locations as shown on form. May cause minor overlapping. This is a dependency property.")]
		public bool UseSeriesTitleLocationsFromForm
		{
			get
			{
				return (bool)GetValue(UseSeriesTitleLocationsFromFormProperty);
			}
			set
			{
				SetValue(UseSeriesTitleLocationsFromFormProperty, value);
			}
		}
		#endregion Dependency properties

		protected override Freezable CreateInstanceCore() { return new AutoLabelLocator(); }

		protected override void ClonePrivates(Freezable sourceFreezable)
		{
			base.ClonePrivates(sourceFreezable);

			AutoLabelLocator src = sourceFreezable as AutoLabelLocator;
			// Reference copies: the clone shares the same list, dictionary and lock objects as the
			// source.
			m_listItems = src.m_listItems;
			m_iCountListItems = src.m_iCountListItems;
			m_listNonMovableItems = src.m_listNonMovableItems;
			m_iCountNonMovableItems = src.m_iCountNonMovableItems;
			m_dictionarySeriesPoints = src.m_dictionarySeriesPoints;
			m_bRecalculate = src.m_bRecalculate;
			m_bXAxisScrolling = src.m_bXAxisScrolling;
		}
	}
}
