/*
 * Debug-only checks for the Direct3D 11 engine that turn a false condition, or two resources from
 * different devices, into an EngineException marked as a resource handling error. Both methods
 * carry Conditional("QA_CHECKS"), so the compiler drops calls to them unless that symbol is
 * defined where the call is compiled.
 */
using System;
using System.Linq;
using System.Diagnostics;
namespace ElvaRo.RenderingEngine11.Diag
{
    static class Asserts
    {
        /// <summary>
        /// Compiled in only when QA_CHECKS is defined, like the other checks.
        /// </summary>
        [Conditional("QA_CHECKS")]
        internal static void IsTrue(bool condition, string message)
        {
            if (!condition)
                throw new RenderingEngine.EngineException(WPF.BindableCharting.EngineMessageType.ResourceHandlingError, message, DateTime.Now);
        }

        [Conditional("QA_CHECKS")]
        internal static void AssertDifferentDevices(SharpDX.Direct3D11.DeviceChild item, SharpDX.Direct3D11.DeviceChild correct)
        {
            // A missing item passes without a check, but the reference object must exist.
            if (null == item)
                return;
            if (null == correct)
                throw new NullReferenceException("No valid item to request correct engine from.");
            // Reading Device on a device child without a device raises NullReferenceException,
            // which the catch below wraps in an EngineException with the original as its inner
            // exception.
            try
            {
                // Devices are compared by native COM pointer, so two wrappers around the same
                // device count as equal.
                if (item.Device.NativePointer != correct.Device.NativePointer)
                {
                    string item_devEng = item.Device != null ? item.Device.NativePointer.ToString() : "NULL";
                    string correct_devEng = correct.Device != null ? correct.Device.NativePointer.ToString() : "NULL";
                    throw new RenderingEngine.EngineException(WPF.BindableCharting.EngineMessageType.ResourceHandlingError,
                        string.Format("{0} object has different DX device from {1} object. {2} != {3}. Using the object could have caused random AccessViolationExceptions or SEH exceptions.", item.GetType().Name, correct.GetType().Name, item_devEng, correct_devEng),
                        DateTime.Now);
                }
            }
            catch (System.NullReferenceException ex)
            {
                throw new RenderingEngine.EngineException(WPF.BindableCharting.EngineMessageType.ResourceHandlingError,
                        string.Format("Graphical item with null device encountered. This would have caused null-ref exception"),
                        DateTime.Now,ex);

            }
        }
    }

}
