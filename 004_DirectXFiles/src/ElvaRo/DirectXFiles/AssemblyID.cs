/*
 * Declares one class whose private method only creates and disposes an empty Process.
 */
namespace ElvaRo.DirectXFiles
{
    public class AssemblyID
    {
        private void ReferenceProcess()
        {
            using (new System.Diagnostics.Process())
            {
            }
        }
    }
}
