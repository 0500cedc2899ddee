// Out of the build: uncalled first-commit members of PointerPositions.cs, kept verbatim (no caller in 017/018; written on names
// declared in no part): AddOrUpdatePosition, Clear (ChartDebugTools).

namespace ElvaRo.WPF.ChartingMVVM
{
    public partial class PointerPositions
    {
        /// <summary>
        /// Add a new entry or update an entry.
        /// </summary>
        /// <param name="pointerId">Mouse pointerId.</param>
        /// <param name="coords">Mouse coordinates.</param>
        /// <returns>True if the position was already known and updated, otherwise false.</returns>
        public bool AddOrUpdatePosition(uint pointerId, ElvaRo.RenderingDefinitions.PointFloat coords)
        {
            if (_dictionary.ContainsKey(pointerId))
            {
                ChartDebugTools.DebugLine(string.Format("PointerPositions new position for {0}: {1}", pointerId, coords));
                _dictionary[pointerId] = coords;
                return true;
            }

            ChartDebugTools.DebugLine(string.Format("PointerPositions first position for {0}: {1}", pointerId, coords));
            _dictionary.Add(pointerId, coords);
            // Only a pointer's first position records its order. Later updates keep its original
            // place.
            _pointerOrder.Add(pointerId);
            return false;
        }

        /// <summary>
        /// Clear entire dictionary
        /// </summary>
        public void Clear()
        {
            ChartDebugTools.DebugCall("PointerPositions cleared at {0}", new object[] { DateTime.Now.ToString("mm.ss.fffff") });
            _dictionary.Clear();
            _pointerOrder.Clear();
        }
    }
}
