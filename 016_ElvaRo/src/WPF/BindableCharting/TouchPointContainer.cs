using ElvaRo.RenderingDefinitions;
using System;
using System.Collections.Generic;
using ElvaRo.WPF.BindableCharting.Diag;

namespace ElvaRo.WPF.BindableCharting
{
	/// <summary>
	/// Container for holding multiple points.
	/// </summary>
	internal class TouchPointContainer
	{
		/// <summary>
		/// Container for holding multiple pixel coordinate points.
		/// Key is the ID of the touch.
		/// </summary>
		[NonSerialized()]
		Dictionary<uint, PointFloat> m_dictPoints;

		/// <summary>
		/// Touch IDs in the order they were first added. GetAllPoints uses this order because the
		/// dictionary does not guarantee one. It must hold the same keys as the dictionary.
		/// </summary>
		List<uint> m_listOrdering;

		public int PointCount
		{
			get { return m_dictPoints.Count; }
		}

		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="initialCount">How many points are initially needed.</param>
		public TouchPointContainer(int initialCount = 2)
		{
			m_dictPoints = new Dictionary<uint, PointFloat>(initialCount);
			m_listOrdering = new List<uint>(initialCount);
		}

		/// <summary>
		/// Adds or sets a point.
		/// </summary>
		/// <param name="pointID">ID of the touch.</param>
		/// <param name="location">Location of the touch.</param>
		/// <returns>true if point existed before (e.g. update), false if new point where added (e.g. point N).</returns>
		public bool SetPoint(uint pointID, PointFloat location)
		{
			// Updating an existing ID keeps its original position in the ordering.
			if (m_dictPoints.ContainsKey(pointID))
			{
				DbgOut.Log($"Pointcontainer: update SetPoint({pointID}, {location})");
				m_dictPoints[pointID] = location;
				return true;
			}
			else
			{
				DbgOut.Log($"Pointcontainer: add SetPoint({pointID}, {location})");
				m_dictPoints.Add(pointID, location);
				m_listOrdering.Add(pointID);
				return false;
			}
		}

		public bool Remove(uint pointID)
		{
			if (m_dictPoints.ContainsKey(pointID))
			{
				m_dictPoints.Remove(pointID);
				// The ID is removed from both collections so they stay in step.
				m_listOrdering.Remove(pointID);
				return true;
			}
			else
				return false;
		}

		public bool GetPoint(uint pointID, ref PointFloat point)
		{
			if (m_dictPoints.ContainsKey(pointID))
			{
				point = m_dictPoints[pointID];
				return true;
			}
			else
				return false;
		}

		public PointFloat[] GetAllPoints()
		{
			// Points come back in the order they were first touched, for example the first finger
			// always at index 0.
			PointFloat[] ret = new PointFloat[m_listOrdering.Count];
			for (int i = 0; i < m_listOrdering.Count; i++)
			{
				ret[i] = m_dictPoints[m_listOrdering[i]];
			}
			return ret;
		}

		public void Clear()
		{
			DbgOut.LogFormat("{0} TouchPointContainer points cleared.", DateTime.Now.ToString("d.M.yyyy hh:mm:ss,fff"));
			m_dictPoints.Clear();
			m_listOrdering.Clear();
		}
	}
}
