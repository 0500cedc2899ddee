// Out of the build: first-commit members of Rectangle3D.cs, kept verbatim. Uncalled under this name: the views call 016's InteractiveObjectStateChanged, joined in its place from 016.
using ElvaRo.RenderingDefinitions;
using ElvaRo.WPF.ChartingMVVM.Axes;
using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Windows;
using SharpDX;

namespace ElvaRo.WPF.ChartingMVVM.Views.View3D
{
	public partial class Rectangle3D
	{
		internal virtual bool UserInteraction(UserInteractiveDeviceEventArgs e, UserInteractiveDeviceEventType deviceEvent, Ray RAY, UserInteractionCheck status)
		{
			// With interaction off, the state drops to Idle and no change is reported.
			if (!m_bUserInteraction)
			{
				m_userInteractionState = InteractionState.Idle;
				return false;
			}

			if (m_owner == null || m_chart == null || m_chart.m_rd == null)
				return false;

			m_deviceEventArgs = e;
			m_userInteractiveDeviceEventType = deviceEvent;
			Double2 mousePos = m_chart.mousePosition;
			int positionX = (int)mousePos.X;
			int positionY = (int)mousePos.Y;

			m_positionChanged = false;

			// On MouseDown the last position equals the current one, so the first move delta is
			// zero. Other events shift the previous position into the last position.
			if (deviceEvent == UserInteractiveDeviceEventType.ButtonDown)
			{
				m_iLastMouseX = positionX;
				m_iLastMouseY = positionY;
			}
			else
			{
				m_iLastMouseX = m_iMouseX;
				m_iLastMouseY = m_iMouseY;
			}

			m_iMouseX = positionX;
			m_iMouseY = positionY;

			m_previousUserInteractionState = m_userInteractionState;

			// JustMoved forces the over state without a ray test, ForceNotOver clears it, and
			// CheckIfOver runs the ray test. Any other status keeps the previous over state.
			if (status == UserInteractionCheck.JustMoved)
				m_userInteractionOver = true;
			if (status == UserInteractionCheck.ForceNotOver)
				m_userInteractionOver = false;
			if (status == UserInteractionCheck.CheckIfOver)
			{
				float pDist;
				m_userInteractionOver = UserInteractionRAY(m_iMouseX, m_iMouseY, RAY, out pDist);
			}

			if (m_userInteractionOver)
			{
				HandleOver();
			}
			else
			{
				HandleNotOver();
			}
			m_positionChanged |= (m_previousUserInteractionState != m_userInteractionState);

			// The result is true only when HandleOver or HandleNotOver changed the interaction
			// state.
			return m_previousUserInteractionState != m_userInteractionState;
		}
	}
}
