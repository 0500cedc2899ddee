/*
 * A plain mutable pair of integer indexes; nothing enforces Start not exceeding End.
 */
namespace ElvaRo.WPF.Charting.Axes2D
{
    internal struct IndexPair
    {
        public int End;

        public int Start;
    }
}
