/*
 * Holds LayerImageData items in a list, locking on that list for each add, and sets the state to
 * Loaded on every add. ValuePerPixel is the MinX–MaxX span divided by a width read through an
 * added image.
 */
using System;
using System.Collections.Generic;

namespace ElvaRo.WPF.Charting
{
    class LayerImageCollection
    {
        internal List<LayerImageData> Images;



        internal enum CollectionState
        {
            Empty,
            Loaded,
            Processing,
            Rendered,
            Disposed
        }
        internal CollectionState State;

        /// <summary>
        /// Bounds start at opposite extremes, and ValuePerPixel starts at Double.MaxValue to mean
        /// not yet computed.
        /// </summary>
        internal double MinX = Double.MaxValue;

        internal double MinY = Double.MaxValue;

        internal double MaxX = Double.MinValue;

        internal double MaxY = Double.MinValue;

        internal double ValuePerPixel = Double.MaxValue;

        public LayerImageCollection()
        {
            Images = new List<LayerImageData>(10000);

        }
       

        public void Add(LayerImageData[] images)
        {
            State = CollectionState.Loaded;

            lock (this.Images)
            {
                this.Images.AddRange(images);
            }

            // An empty array throws here, after the state has already been set to Loaded.
            float width = images[0].rbikd.rbivb().Width;

            // Recomputed on every batch add; for example, MinX 0, MaxX 100 and width 200 give 0.5.
            this.ValuePerPixel = (this.MaxX - this.MinX) / width;
        }
      
        public void Add(LayerImageData image)
        {
            State = CollectionState.Loaded;

            lock (this.Images)
            {
               
                this.Images.Add(image);
            }
            // A single add computes the value only while it still holds the Double.MaxValue
            // marker.
            if (this.ValuePerPixel == Double.MaxValue)
            {
                float width = image.rbikd.rbivb().Width;

                this.ValuePerPixel = (this.MaxX - this.MinX) / width;
            }
        }

    }
}
