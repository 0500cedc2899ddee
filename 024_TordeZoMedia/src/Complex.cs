namespace TordeZo.Media
{
    /// <summary>
    /// Complex number
    /// </summary>
    public struct Complex
    {
        /// Real part
        public double Re;

        /// Imaginary part
        public double Im;

        /// <summary>
        /// Constructor
        /// </summary>
        public Complex(double re, double im)
        {
            Re = re;
            Im = im;
        }

        /// Squared magnitude (power)
        public double SquaredMagnitude => Re * Re + Im * Im;
    }
}
