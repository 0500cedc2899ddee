/*
 * Lets a routine return either one item or an array through the same type. Implicit conversions
 * wrap a T or a T[], and dvymq records which of the two was given.
 */
using System;
using System.Linq;

    /// <summary>
    //  A data type with the same syntax and behaviour as a normal array, 
    //  but might actually contain only one object.
    /// </summary>
    internal struct tcwrz<T> {
        private T[] items;
        private bool isMultiple;

        /// <summary> Return true, if ths array contains multiple instances or arrays. </summary>
        public bool dvymq { get { return isMultiple; } }

        /// <summary> Implicit cast sucht that "T[]" can be returned from operatic routines. </summary>
        public static implicit operator tcwrz<T>(T item) {
            var result = new tcwrz<T>();  result.items = new T[] { item };
            result.isMultiple = false;
            return result;
        }
        /// <summary> Implicit cast sucht that "T[]" can be returned from operatic routines. </summary>
        public static implicit operator tcwrz<T>(T[] items) {
            // An array of length 1 still counts as multiple; only the single-item conversion
            // clears isMultiple.
            var result = new tcwrz<T>();  result.items = items;
            result.isMultiple = true;
            return result;
        }

        /// <summary> Implicit cast to provide a standard array. </summary>
        public static implicit operator T[](tcwrz<T> array) {
            return array.items;
        }
        /// <summary> Implicit cast to provide a standard array. </summary>
        public static implicit operator T(tcwrz<T> array) {
            return array[0];
        }
        /// <summary>
        /// Indexes past the end are clamped to the last element, so a single item answers every
        /// index: for items {a, b, c}, index 5 reads c. A negative index is not clamped.
        /// </summary>
        public T this[int index] {
            get {
                var array = items;
                int length = array.Length;
                if (index < length) return array[index];
                else return array[length - 1];
            }
            // Writes clamp the same way, so writing index 5 of {a, b, c} replaces c.
            set {
                index = Math.Min(index, items.Length - 1);
                items[index] = value;
            }
        }
    }
