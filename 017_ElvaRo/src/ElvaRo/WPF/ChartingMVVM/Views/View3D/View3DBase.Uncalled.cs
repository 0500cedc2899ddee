// Out of the build: first-commit members of View3DBase.cs, kept verbatim. Uncalled (no caller in 015-018 under this or any name found); written on members declared nowhere.
using System;
using ElvaRo.Common.InternalExtensions;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using ElvaRo.RenderingDefinitions;
using ElvaRo.RenderingEngine;
using ElvaRo.WPF.ChartingMVVM.Annotations;
using ElvaRo.WPF.ChartingMVVM.Axes;
using ElvaRo.WPF.ChartingMVVM.Series3D;
using SharpDX;

namespace ElvaRo.WPF.ChartingMVVM.Views.View3D
{
	public abstract partial class View3DBase
	{
        /// <summary>
        /// Adjusts the Z target of the selected annotation by mouse wheel input.
        /// </summary>
        /// <param name="actionType">Device action type.</param>
        /// <param name="inputKind">Device input kind.</param>
        /// <param name="inputState">Device input state.</param>
        internal void HandleDeviceWheelInput(DeviceActionType actionType, DeviceInputKind inputKind, DeviceInputState inputState)
        {
            // Wheel input adjusting an annotation is ignored while rotating.
            if (m_bRotationInProgress)
                return;
            if (inputKind == DeviceInputKind.MouseWheel)
            {
                #region MouseWheel
                if (actionType == DeviceActionType.WheelUp)
                {
                    AdjustSelectedAnnotationTargetZ(1);
                }
                else if (actionType == DeviceActionType.WheelDown)
                {
                    AdjustSelectedAnnotationTargetZ(-1);
                }

                #endregion
            }
        }
	}
}
