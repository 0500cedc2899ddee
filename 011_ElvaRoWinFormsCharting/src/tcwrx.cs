/*
 * Strongly typed WeakReference: mqsty returns null once the target has been collected, throws if
 * the stored object is not a T, and stores a new target through base.Target.
 */
using System;

    class tcwrx<T>: WeakReference where T : class {
        public tcwrx(T target=null) : base(target) {}
        /// <summary> Strongly typed WeakReference. </summary>
        public T mqsty {
            get {
                object target = base.Target;
                if (target == null) return null;
                T typed = target as T;
                if (typed == null) throw new Exception(tcxcn.pwimw(11769));
                return typed;
            }
            set {
                if (value != null && value == null) throw new Exception(tcxcn.pwimw(11734));
                base.Target =  value;
            }
        }
    }
