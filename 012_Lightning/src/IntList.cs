using System;

namespace Lightning
{
    /// <summary>
    /// An extensible vector of integers.
    /// </summary>
    internal class IntList
    {
        /// <summary>
        /// Buffer of integers contained in this list.
        /// </summary>
        /// The allocated size might be bigger. `count' is the number
        /// of elements actually stored.
        private int[] buffer;

        /// <summary>
        /// Number of elements actually stored.
        /// </summary>
        private int count;
        /// <summary>
        /// Number of elements actually stored.
        /// </summary>
        public int Count
        {
            get { return count; }
        }

        /// <summary>
        /// Gets the element at the given index.
        /// </summary>
        public int this[int index]
        {
            // Only the bounds of the buffer are checked, not count, so indexes at or beyond Count
            // return stale zeros.
            get { return buffer[index]; }
        }

        /// <summary>
        /// Creates an empty array.
        /// </summary>
        public IntList()
        {
            buffer = new int[16];
        }

        /// <summary>
        /// Appends an element to the array.
        /// </summary>
        /// <param name="value">The element to append.</param>
        /// <returns>The index of the element.</returns>
        public int Add(int value)
        {
            if (count == buffer.Length)
            {
                // Grow the internal array
                int[] t = new int[count * 2];
                Array.Copy(buffer, 0, t, 0, count);
                buffer = t;
            }
            buffer[count] = value;
            return count++;
        }

        /// <summary>
        /// Returns the stored elements in an array of their exact size.
        /// </summary>
        public int[] ToArray()
        {
            int[] t = new int[count];
            Array.Copy(buffer, 0, t, 0, count);
            return t;
        }
    }
}
