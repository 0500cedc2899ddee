using ElvaRo.RenderingDefinitions;

namespace ElvaRo.RenderingDefinitions
{
    internal enum ZBufferType
    {
        /// <summary>
        /// None and Write share values 0 and 1, so ToString may return either name.
        /// </summary>
        DontUseZBuffer = 0,
        UseZBuffer = 1,
        UseWBuffer = 2,

        // Names the engines use.
        None = DontUseZBuffer,
        Write = UseZBuffer,
        NoZBufferWrite = 3
    }
}
