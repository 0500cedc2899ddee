using System;
using System.Linq;
using ElvaRo.WPF.ChartingMVVM;

namespace ElvaRo.WPF.ChartingMVVM
{
    /// <summary>
    /// Class wraps WeakReference offering automatic casting to and from class type.
    /// </summary>
    /// <typeparam name="_T_"></typeparam>
    internal class WeakRef<_T_> : WeakReference where _T_: class
    {
        #region Constructor
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="item"></param>
        public WeakRef(_T_ item = null)
            : base(item)
        {
        }
        #endregion
        #region Public-properties
        /// <summary>
        /// Returns the object as a class of type _T_
        /// </summary>
        public _T_ Value
        {
            get
            {
                // Target is read once into a local so the object cannot be collected between the
                // check and the cast.
                object target = Target;
                if (target == null)
                {
                    return null;
                }
                _T_ retValue = target as _T_;
                if (retValue == null)
                {
                    // A live target of the wrong type throws, while a collected target returns
                    // null.
                    throw new System.Exception(jjkxj.mudtt(7222));
                }
                return retValue;
            }
            set
            {
                Target = value;
            }
        }
        #endregion
    }
}
