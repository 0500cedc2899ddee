// Out of the build: first-commit members of Camera3D.cs, kept verbatim. Uncalled (no caller in 015-018 under this or any name found); written on members declared nowhere.
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Runtime.Serialization;
using System.Windows;
using Microsoft.Win32;
using SharpDX;
using ElvaRo.RenderingDefinitions;
using ElvaRo.WPF.ChartingMVVM.TypeConverters;
using static ElvaRo.WPF.ChartingMVVM.Extensions.Extensions;

namespace ElvaRo.WPF.ChartingMVVM.Views.View3D
{
	public partial class Camera3D
	{
        internal bool SetHoriz_TargetCoordinateAfterDrag(Double2 newPointerLocation, uint timestamp)
        {
            // A move from another drag is skipped but still returns true, so it is not treated as
            // a failure.
            if (timestamp != dragRoutineId) return true;

            Matrix m = CamToTarget();
            // Only the increment since the previous event is applied, because lastPointerLocation
            // advances on every call.
            Double2 relLoc = newPointerLocation - lastPointerLocation;
            lastPointerLocation = newPointerLocation;
            // The deltas go straight into RotationAxis as radians. A delta of 0.1 turns the view
            // by about 5.73 degrees.
            float mouseDeltaX = (float)relLoc.X;
            float mouseDeltaY = (float)relLoc.Y;

            Vector3 vecUpNrm = CameraUpAsVector();
            Vector3 camRightVec_target = (Vector3)m.Column1;
            // The scaling by distance has no effect on the result, because the rotated vector is
            // normalized again. Only the direction matters.
            Vector3 dirCam = VectorExtensions.ToNormalizedVector3(m.Column3) * (float)m_dViewDistance;

            Vector3 dirTarget = (Vector3)m.Column2;

            // Orbit rotation around original target OYZ plane transferred to the new target.
            Quaternion qYtr = Quaternion.RotationAxis(camRightVec_target, mouseDeltaY);
            // GY world view back.
            Quaternion qXtr = Quaternion.RotationAxis(vecUpNrm, mouseDeltaX) * qYtr;

            // New view direction.
            Vector3 _m1 = VectorExtensions.ToNormalized(Vector3.Transform(dirCam, qXtr));
            // New camera up vector.
            Vector3 _m2 = Vector3.Transform(dirTarget, qXtr);


            switch (m_eOrientationMode)
            {
                #region XYZ_Mixed

                case OrientationModes.XYZ_Mixed:
                    {
                        // In XYZ_Mixed the rotated up is discarded. The stored axis is kept
                        // instead, negated when it lies more than 90 degrees from the rotated up,
                        // so the horizon stays tied to that axis.
                        double mmmmL = VectorExtensions.AngleBetweenDeg(_m2, vecUpNrm);
                        _m2 = vecUpNrm * (float)(mmmmL > 90 ? -1 : 1);

                        // A view direction parallel to the up axis has no defined orientation. It
                        // is rejected with a warning, leaving the angles unchanged.
                        if (VectorExtensions.AreParallel(_m2, _m1))
                        {
                            RaiseBadRotationRecoveryMessage("XYZ. View direction is parallel to target up vector.");
                            return false;
                        }
                        return SetViewDirection(_m1, _m2);
                    }


                #endregion

                #region ZXY_Extrinsic

                case OrientationModes.ZXY_Extrinsic:
                    {
                        // ZXY_Extrinsic takes the rotated up vector as it is.
                        return SetViewDirection(_m1, _m2);
                    }

                #endregion

                default:
                    throw new ChartException(this, MessageType.InvalidPropertySetting, "Camera orientation mode unrecognized.", true);
            }
        }
	
        /// <summary>
        /// This starts a drag by recording the pointer location and the timestamp. Later moves
        /// carrying a different timestamp are ignored.
        /// </summary>
        internal void SetHoriz_TargetCoordinate(Double2 newPointerLocation, uint tstamp)
        {
            DebugLog.Write("Setop drag detected. Pointer relative coordinate is {0}, {1}.", new object[] { newPointerLocation.X, newPointerLocation.Y });

            lastPointerLocation = newPointerLocation;
            originDragLocation = newPointerLocation;
            dragRoutineId = tstamp;

            // The stored orbit axis is reversed when it points more than 110 degrees away from the
            // current view up, for example after the camera has rolled over.
            double upAngle = VectorExtensions.AngleBetweenDeg(CameraUpAsVector(), (Vector3)CamToTarget().Column2);
            vectorUpView *= (float)(upAngle > 110 ? -1 : 1);
        }
}
}
