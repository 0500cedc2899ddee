using ElvaRo.RenderingDefinitions;

namespace ElvaRo.WPF.BindableCharting
{
    /// <summary>
    /// The DPI factors the engines scale text and lines by. SetDpiFactor of an engine writes the
    /// effective factor; the real factor is the system's DPI over 96.
    /// </summary>
    internal static class DpiHelper
    {
        public static PointFloat DpiFactorEffective = new PointFloat(1, 1);

        public static PointFloat SystemDPIReal = new PointFloat(96, 96);

        public static bool DpiAware;

        public static PointFloat DpiFactorReal
        {
            get { return new PointFloat(SystemDPIReal.X / 96f, SystemDPIReal.Y / 96f); }
        }

        public static float DpiXFactor
        {
            get { return DpiFactorEffective.X; }
            set { DpiFactorEffective = new PointFloat(value, DpiFactorEffective.Y); }
        }

        public static float DpiYFactor
        {
            get { return DpiFactorEffective.Y; }
            set { DpiFactorEffective = new PointFloat(DpiFactorEffective.X, value); }
        }

        /// <summary>
        /// Reads the system DPI. A DPI-aware chart scales by it; otherwise the effective factor stays 1.
        /// </summary>
        public static void UpdateDpiFromSystem()
        {
            using (System.Drawing.Graphics g = System.Drawing.Graphics.FromHwnd(System.IntPtr.Zero))
            {
                SystemDPIReal = new PointFloat(g.DpiX, g.DpiY);
            }
            DpiFactorEffective = DpiAware ? DpiFactorReal : new PointFloat(1, 1);
        }

        [System.Runtime.InteropServices.DllImport("user32.dll", EntryPoint = "IsProcessDPIAware")]
        private static extern bool IsProcessDPIAware();

        public static bool CheckIsProcessDPIAware()
        {
            try
            {
                return IsProcessDPIAware();
            }
            catch (System.EntryPointNotFoundException)
            {
                // A user32 without the entry point (Mono's, Windows XP's) knows no DPI awareness.
                return false;
            }
        }

        public static float DipToPx(float dip, bool useXDirection)
        {
            return dip * (useXDirection ? DpiXFactor : DpiYFactor);
        }

        public static double DipToPx(double dip, bool useXDirection)
        {
            return dip * (useXDirection ? DpiXFactor : DpiYFactor);
        }

        public static float PxToDip(float px, bool useXDirection = true)
        {
            return px / (useXDirection ? DpiXFactor : DpiYFactor);
        }

        public static double PxToDip(double px, bool useXDirection = true)
        {
            return px / (useXDirection ? DpiXFactor : DpiYFactor);
        }
    }
}
