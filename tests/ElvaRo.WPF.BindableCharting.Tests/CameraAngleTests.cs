using System;
using SharpDX;
using Xunit;

namespace ElvaRo.WPF.BindableCharting.Tests
{
    // The 3D camera's rotation (Camera3D.cs:861/1046/1094): angles become the direction and up vectors the view is
    // built from, and the vectors read back as the same angles, in both orientation modes.
    public class CameraAngleTests
    {
        [Fact]
        public void AnglesTurnIntoCameraVectorsAndBack()
        {
            double[] angles = { 0.3, -1.1, 0.4 };

            foreach (var mode in new[] { OrientationModes.XYZ_Mixed, OrientationModes.ZXY_Extrinsic })
            {
                Vector3 direction, up;
                MathRoutines.AnglesToCameraVectors(mode, angles, out direction, out up);
                double[] back = MathRoutines.CameraVectorsToAngles(mode, direction, up);

                Assert.Equal(angles[0], back[0], 5);
                Assert.Equal(angles[1], back[1], 5);
                Assert.Equal(angles[2], back[2], 5);
            }

            Vector3 d0, u0;
            MathRoutines.AnglesToCameraVectors(OrientationModes.XYZ_Mixed, new double[] { 0, 0, 0 }, out d0, out u0);
            Assert.Equal(1, d0.Z, 6);
            Assert.Equal(1, u0.Y, 6);

            Assert.Throws<ArgumentException>(() => MathRoutines.AnglesToCameraVectors(OrientationModes.XYZ_Mixed, new double[] { 0, 0 }, out d0, out u0));
            Assert.Throws<ArgumentException>(() => MathRoutines.CameraVectorsToAngles((OrientationModes)5, d0, u0));
        }
    }
}
