/*
 * Wraps WeakReference with a Target typed as T, giving null once the object has been collected.
 */
using System;

namespace ElvaRo.RenderingEngine11
{
    /// <summary>Weak reference that remembers target's type</summary>
    /// <typeparam name="T"></typeparam>
    internal class TypedWeakRef<T> : WeakReference where T : class
    {
        public TypedWeakRef(T Target = null) : base(Target) { }
        /// <summary>
        /// Hides the base property rather than overriding it, so code holding this as a
        /// WeakReference uses the untyped Target; storing a non-T object that way makes this getter
        /// throw.
        /// </summary>
        new public T Target
        {
            get
            {
                object a = base.Target;
                if (a == null)
                    return null;
                if (!(a is T))
                    throw new Exception("Base class contained item of wrong type.");
                return (T)a;
            }
            set
            {
                if (value != null && !(value is T))
                    throw new Exception("item of wrong type given.");
                base.Target = value;
            }
        }
    }
}
