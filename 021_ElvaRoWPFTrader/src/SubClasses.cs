/*
 * Abstract base for visual objects: deriving from DependencyObject lets subclasses declare WPF
 * dependency properties.
 */
using System;
using System.Windows;
using System.Windows.Media;

namespace ElvaRo.WPF.Trader
{
    #region --  Visual classes  ---
    #region --- Public ---
    public abstract class VisualObject : DependencyObject
    {
        #region constructor
        protected VisualObject() : base() { }
        #endregion
    }
    #endregion
    #endregion
}//end Namespace
