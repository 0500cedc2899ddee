using System;
using ElvaRo.WPF.ChartingMVVM;

namespace ElvaRo.WPF.ChartingMVVM
{
    #region MultiItemArray

    /// <summary>
    /// Class wraps an array, giving last element of the array return-value even when all the indexes are used.
    /// Example: declared array[1], always return the same element regardless what index is used
    /// </summary>
    /// <typeparam name="_T_"></typeparam>
    internal struct MultiItemArray<_T_>
    {
        #region Properties
        #region Private-variables
        private _T_[] items;
        private bool isArray;
        #endregion

        public bool IsArray { get { return isArray; } }
        #endregion
        #region Implicit-operator-overloads
        /// <summary>
        /// A single item counts as not an array, yet it still answers every index through fallback.
        /// </summary>
        public static implicit operator MultiItemArray<_T_>(_T_ item)
        {
            MultiItemArray<_T_> array = new MultiItemArray<_T_>();
            array.items = new _T_[] { item };
            array.isArray = false;
            return array;
        }

        public static implicit operator MultiItemArray<_T_>(_T_[] items)
        {
            MultiItemArray<_T_> array = new MultiItemArray<_T_>();
            array.items = items;
            array.isArray = true;
            return array;
        }

        /// <summary>
        /// This returns the backing array itself, not a copy, so changes through it affect the
        /// wrapper.
        /// </summary>
        public static implicit operator _T_[](MultiItemArray<_T_> array)
        {
            return array.items;
        }
        public static implicit operator _T_(MultiItemArray<_T_> array)
        {
            return array[0];
        }
        #endregion
        #region Public-Indexers
        public _T_ this[int index]
        {
            // Returns last item of array if index too big.
            get
            {
                var tmp = items.Length;
                // Any index at or beyond the length returns the last item. For example, with 3
                // items, index 7 gives item 2. An empty or default wrapper throws, and negative
                // indexes throw.
                return index < tmp ? items[index] : items[tmp - 1];
            }

            // Sets value and expands the array, if index too big.
            set
            {
                if (index >= items.Length)
                {
                    // Growing leaves the new gaps at their default value, not the former last
                    // item. Because the wrapper is a struct, the resize only changes this copy's
                    // reference.
                    System.Array.Resize(ref items, index + 1);
                }
                items[index] = value;
            }
        }
        #endregion
    }
    #endregion

    #region COLOR_ARRAY

    /// <summary>
    /// Class wraps an array, giving last element of the array return-value even when all the indexes are used.
    /// Example: declared array[1], always return the same element regardless what index is used
    /// </summary>
    internal struct ColorArray
    {
        #region Properties
        #region Private-variables
        private int[] colors;
        #endregion

        public int Count { get { return colors.Length; } }
        #endregion
        #region Implicit-operator-overloads
        public static implicit operator ColorArray(int color)
        {
            ColorArray colorArr = new ColorArray();
            colorArr.colors = new int[] { color };
            return colorArr;
        }

        /// <summary>
        /// The array is held by reference, not copied.
        /// </summary>
        public static implicit operator ColorArray(int[] colors)
        {
            ColorArray colorArr = new ColorArray();
            colorArr.colors = colors;
            return colorArr;
        }

        public static implicit operator int[](ColorArray array)
        {
            return array.colors;
        }

        public static implicit operator int(ColorArray colorArray)
        {
            return colorArray[0];
        }
        #endregion
        #region Public-Indexers
        public int this[int index]
        {
            // Returns last item of array if index too big.
            get
            {
                var tmp = colors.Length;
                // The same fallback rule applies: an index past the end gives the last color.
                return index < tmp ? colors[index] : colors[tmp - 1];
            }

            // Sets value and expands the array, if index too big.
            set
            {
                if (index >= colors.Length)
                {
                    // Resizing replaces the array only in this struct copy, so other copies keep
                    // the old array.
                    System.Array.Resize(ref colors, index + 1);
                }
                colors[index] = value;
            }
        }
        #endregion
    }
    #endregion
}
