/*
 * Serializable abstract base class with no members; only subclasses can construct it.
 */
using System;

namespace ElvaRo.WinForms.Trader
{
    [Serializable]
    public abstract class VisualObject
    {
        protected VisualObject() { }
    }
}
