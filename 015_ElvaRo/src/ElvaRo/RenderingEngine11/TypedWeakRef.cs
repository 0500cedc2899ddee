/*
 * Weak reference that exposes its target as T instead of object and returns null once the target
 * has been collected.
 */
using System;

namespace ElvaRo.RenderingEngine11
{
    internal class TypedWeakRef<T> : WeakReference  where T : class
    {
        public TypedWeakRef(T Target = null ):base(Target)
        {
        }

        public new T Target
        {
            get
            {
                object base_Target = base.Target;
                if (base_Target == null)
                    return default(T);
                // A live target that is not a T throws rather than being returned as null, so null
                // means the target was collected or set to null.
                T retVal = base_Target as T;
                if (retVal == null)
                {
                    throw new Exception("Base class contained item of wrong type.");
                }
                return retVal;
            }
            set 
            {
                if ((value != null) && ((value as T) == null))
                {
                    throw new Exception ("item of wrong type given.");
                }
                base.Target = value;
            }
        }

    }
}
