using System;
using System.Collections.Generic;
using ElvaRo.RenderingDefinitions;
using ElvaRo.RenderingEngine;

namespace ElvaRo.WPF.ChartingMVVM
{
    /// <summary>
    /// Collection of render objects, that are under one group id.
    /// </summary>
    internal class RenderObjectGroup : IDisposable
    {
        /// <summary>
        /// Not serialized, so OnDeserialized has to recreate it as an empty list.
        /// </summary>
        [NonSerialized]
        List<IRenderObject> m_renderObjects;

        RenderGroupOwner m_owner;

        [System.Runtime.Serialization.OnDeserialized()]
        void OnDeserialized(System.Runtime.Serialization.StreamingContext context)
        {
            this.m_renderObjects = new List<IRenderObject>();
        }
        /// <summary>
        /// Create new group
        /// </summary>
        /// <param name="owner">Owner, Where this group belongs</param>
        public RenderObjectGroup(RenderGroupOwner owner)
        {
            m_owner = owner;
            m_renderObjects = new List<IRenderObject>();
        }

        /// <summary>
        /// Dispose actions
        /// </summary>
        public void DisposeCollection()
        {

            // Null entries are skipped, but every non-null entry must also implement IDisposable.
            // Otherwise the cast yields null and the Dispose call throws.
            foreach (IRenderObject r in m_renderObjects)
            {
                if (r != null)
                {
                    (r as IDisposable).Dispose();
                }
            }
            m_renderObjects.Clear();
        }
        /// <summary>
        /// Add render objects to group
        /// </summary>
        /// <param name="r">Render Object to Add</param>
        public void Add(IRenderObject r)
        {
            m_renderObjects.Add(r);
        }

        /// <summary>
        /// Add render objects to group
        /// </summary>
        /// <param name="rs">Render Objects to Add</param>
        public void Add(IRenderObject[] rs)
        {
            // A null array throws here. Null elements inside the array are added as they are.
            foreach (IRenderObject r in rs)
            {
                m_renderObjects.Add(r);
            }
        }

        /// <summary>
        /// Check if the range of the owner of this group overlaps the range of another owner.
        /// </summary>
        /// <param name="other">Other owner</param>
        /// <returns>True if the ranges overlap</returns>
        public bool Overlaps(RenderGroupOwner other)
        {
            // Both ranges are closed and the test is inclusive. For example, 0..10 and 10..20
            // overlap because they share 10. A null on either side gives false.
            return m_owner != null && other != null && !(m_owner.End < other.Start) && !(other.End < m_owner.Start);
        }

        /// <summary>
        /// Check if point intersects with this group, atd the top of rendering list.
        /// </summary>
        /// <param name="xFromLeft">x</param>
        /// <param name="yFromTop">y</param>
        /// <param name="renderEngine"></param>
        /// <returns>True if there is intersecting object</returns>
        public bool JustCheckIntersect(int xFromLeft, int yFromTop, IRenderingEngine renderEngine)
        {
            bool intersect = false;

            // The owner's rectangle is checked inclusively on all four edges before any per-object
            // test. A point outside it never reaches the rendering engine.
            if (m_owner != null && m_owner.rectangle.X <= xFromLeft && xFromLeft <= m_owner.rectangle.Right
                && m_owner.rectangle.Y <= yFromTop && yFromTop <= m_owner.rectangle.Bottom)
            {
                // Stops at the first object that hits, in list order.
                for (int i = 0; i < m_renderObjects.Count; i++)
                {
                    IRenderObject rObjectGroup = m_renderObjects[i];
                    intersect = renderEngine.IntersectTest(rObjectGroup, xFromLeft, yFromTop);
                    
                    if (intersect)
                        return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Check if point intersects with this group and return sample in Id
        /// </summary>
        /// <param name="xFromLeft">x</param>
        /// <param name="yFromTop">y</param>
        /// <param name="renderEngine"></param>
        /// <param name="inclination">target point (x,y) may be closest point on some rendered line</param>
        /// <param name="Id">Id of hit Sample</param>
        /// <returns>True if there is intersecting object</returns>
        public bool CheckIntersect(int xFromLeft, int yFromTop, IRenderingEngine renderEngine, float inclination, out int Id)
        {
            // Uses the same inclusive bounding-rectangle prefilter as JustCheckIntersect.
            if (m_owner != null && m_owner.rectangle.X <= xFromLeft && xFromLeft <= m_owner.rectangle.Right
                && m_owner.rectangle.Y <= yFromTop && yFromTop <= m_owner.rectangle.Bottom)
            {
                for (int i = 0; i < m_renderObjects.Count; i++)
                {
                    IRenderObject rObjectGroup = m_renderObjects[i];
                    // The engine sets Id. On a hit, the id from the first hitting object is
                    // returned unchanged.
                    bool intersect = renderEngine.IntersectTestWithId(rObjectGroup, xFromLeft, yFromTop, inclination, out Id);
                    
                    if (intersect)
                    {                       
                        return true;
                    }
                }
            }
            // Id is -1 when nothing hits, including when the point is outside the owner rectangle.
            Id = -1;
            return false;
        }

        /// <summary>
        /// All render objects in this group
        /// </summary>
        public List<IRenderObject> RenderObjectCollections
        {
            get
            {
                return this.m_renderObjects;
            }
        }
 
        #region IDisposable Members

        /// <summary>
        /// Dispose and delete all render objects
        /// </summary>
        public void Dispose()
        {
            // Unlike DisposeCollection, this uses the shared DisposeAllAndClear helper. The list
            // stays allocated and usable afterwards.
            this.m_renderObjects.DisposeAllAndClear();
        }


        #endregion
    }
}
