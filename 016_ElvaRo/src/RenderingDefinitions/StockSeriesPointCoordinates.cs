/*
 * Serializable value-type record of one stock series point, holding its range rectangle, index,
 * last data index in its column, open/close relation, high and low points, and transaction and
 * volume values.
 */
using System;
using SharpDX;
using System.ComponentModel;

namespace ElvaRo.RenderingDefinitions
{
    [Serializable]
    [Description("Stock series points coordinates.")]
    internal struct StockSeriesPointCoordinates
    {
        [Description("Range.")]
        public RectangleRD Range;

        [Description("Index.")]
        public int Index;

        [Description("Last data index at column.")]
        public int LastIndex;

        //Position relations
        [Description("Close above Open.")]
        public bool CloseAboveOpen;
        /// <summary>
        /// As a struct, reading it from an array or property yields a copy, so field changes must
        /// be written back.
        /// </summary>
        [Description("High.")]
        public PointFloat High;
        [Description("Low.")]
        public PointFloat Low;

        //Hit test values
        [Description("Transaction.")]
        public double Transaction;
        [Description("Volume.")]
        public double Volume;
    }
}
