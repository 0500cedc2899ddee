    /// <summary>
    /// Int counterpart of tcwrz without the multiple flag, built from one int or an int array by
    /// implicit conversion. The indexer clamps indexes past the end to the last element, so values
    /// {10, 20} read 20 at index 7. Conversion to int returns element 0, and hvfdr gives the stored
    /// length.
    /// </summary>
    internal struct tcwsa {
        private int[] values;
        /// <summary> Implicit cast sucht that "int[]" can be returned from operatic routines. </summary>
        public static implicit operator tcwsa(int color) {
            var result = new tcwsa();
            result.values = new int[] { color };
            return result;
        }
        /// <summary> Implicit cast sucht that "int[]" can be returned from operatic routines. </summary>
        public static implicit operator tcwsa(int[] colors) {
            var result = new tcwsa();
            result.values = colors;
            return result;
        }

        public static implicit operator int[](tcwsa array) {
            return array.values;
        }
        /// <summary>Implicit cast to provide a standard int. Get set.</summary>
        public static implicit operator int(tcwsa colorArray) {
            return colorArray[0];
        }
        public int hvfdr { get { return values.Length; } }

        public int this[int index] {
            get {
                var array = values;
                int length = array.Length;
                if (index < length) return array[index];
                else return array[length - 1];
            }
            set {
                index = System.Math.Min(index, values.Length - 1);
                values[index] = value;
            }
        }
    }
