using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using ElvaRo.RenderingDefinitions;

namespace ElvaRo.WPF.ChartingMVVM
{
    /// <summary>
    /// Collection of mouse positions.
    /// </summary>
    class PointerPositions
    {
        /// <summary>
        /// The dictionary holds positions and _pointerOrder holds arrival order. Both must always
        /// hold the same ids.
        /// </summary>
        [NonSerialized]
        private Dictionary<UInt32, ElvaRo.RenderingDefinitions.PointFloat> _dictionary;

        private List<UInt32> _pointerOrder;

        /// <summary>
        /// Number of positions cached.
        /// </summary>
        public int Count
        {
            get
            {
                return _dictionary.Count;
            }
        }

        /// <summary>
        /// Consturctor.
        /// </summary>
        /// <param name="capacity">Initial memory allocation, typically set to the number of fingers supported.</param>
        public PointerPositions(int capacity = 2)
        {
            _dictionary = new Dictionary<UInt32, ElvaRo.RenderingDefinitions.PointFloat>(capacity);
            _pointerOrder = new List<UInt32>(capacity);
        }

        /// <summary>
        /// Remove a poitner if present.
        /// </summary>
        /// <param name="pointerId">Pointer Id to remove.</param>
        /// <returns>True if pointer was found and removed, otherwise false.</returns>
        public bool RemovePointer(uint pointerId)
        {
            if (_dictionary.ContainsKey(pointerId))
            {
                _dictionary.Remove(pointerId);
                // List.Remove is linear. That is acceptable for the few pointers expected here.
                _pointerOrder.Remove(pointerId);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Get coordinates for a pointer.
        /// </summary>
        /// <param name="pointerId">pointer id.</param>
        /// <param name="location">Out: Location.</param>
        /// <returns>True if specified pointer was found, otherwise false.</returns>
        public bool GetPosition(uint pointerId, ref ElvaRo.RenderingDefinitions.PointFloat location)
        {
            if (_dictionary.ContainsKey(pointerId))
            {
                location = _dictionary[pointerId];
                return true;
            }
            return false;
        }

        /// <summary>
        /// Get all pointer locations in same order of arrival as added.
        /// </summary>
        /// <returns>Array of positions.</returns>
        public ElvaRo.RenderingDefinitions.PointFloat[] GetPositions()
        {
            // Returns an empty array when there are no pointers. Positions come out in first-seen
            // order, for example the first finger and then the second for a pinch.
            ElvaRo.RenderingDefinitions.PointFloat[] retArray = new ElvaRo.RenderingDefinitions.PointFloat[_pointerOrder.Count];

            for(int i = 0; i<_pointerOrder.Count; i++)
            {
                retArray[i] = _dictionary[_pointerOrder[i]];
            }

            return retArray;
        }
    }
}
