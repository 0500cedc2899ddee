using System;
using System.Diagnostics;
using ElvaRo.WPF.ChartingMVVM;

namespace ElvaRo.WPF.ChartingMVVM
{
    /// <summary>
    /// Implements run-time checks for engine code
    /// </summary>
    internal static class EngineChecks
    {
        #region PUB_METHODS
        /// <summary>
        /// This check tests whether two engine objects have the same graphics device handle. Helps find problems related to 
        /// rendering or device context calls with wrong or unexpected device handle.
        /// </summary>
        /// <remarks>
        /// Uses compilation option QA_CHECKS
        /// </remarks>
        /// <param name="resourceObject"></param>
        /// <param name="nativeResource"></param>
        [Conditional("QA_CHECKS")]
        internal static void CheckSameDevice(SharpDX.Direct3D11.DeviceChild resourceObject, SharpDX.Direct3D11.DeviceChild nativeResource)
        {
            // BYPASS-CONDITION: Null-object.
            if (resourceObject == null)
            {
                // A null first resource turns off the check.
                return;
            }
            if (nativeResource == null)
            {
                throw new System.NullReferenceException(jjkxj.mudtt(7931));
            }
            try
            {
                // A null device on either resource throws here and is rewrapped by the catch
                // below.
                if (resourceObject.Device.NativePointer != nativeResource.Device.NativePointer)
                {
                    // These null checks only produce the message text and are unreachable for a
                    // null device, which has already thrown above.
                    string ptrResourceObject = (resourceObject.Device != null) ? resourceObject.Device.NativePointer.ToString() : jjkxj.mudtt(271);
                    string prtNativeResource = (nativeResource.Device != null) ? nativeResource.Device.NativePointer.ToString() : jjkxj.mudtt(271);
                    throw new ElvaRo.RenderingEngine.EngineException(ElvaRo.WPF.BindableCharting.EngineMessageType.ResourceHandlingError, string.Format(jjkxj.mudtt(260), resourceObject.GetType().Name, nativeResource.GetType().Name, ptrResourceObject,
                        prtNativeResource), System.DateTime.Now, null);
                }
            }
            catch (NullReferenceException ex)
            {
                // The null reference is kept as the inner exception.
                throw new ElvaRo.RenderingEngine.EngineException(ElvaRo.WPF.BindableCharting.EngineMessageType.ResourceHandlingError, string.Format(jjkxj.mudtt(492)), System.DateTime.Now, ex);
            };

        }
        #endregion
    }
}
