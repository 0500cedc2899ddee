// Uncalled members of AnnotationBase (017 AnnotationBase.cs), kept out of the build: these fields are read and
// written by nothing, and their type CommandBufferPatternContainer is declared by no part. Moved here verbatim.
using System;
using System.Collections.Generic;

namespace ElvaRo.WPF.ChartingMVVM.Annotations
{
    public abstract partial class AnnotationBase
    {
        [NonSerialized]
        internal List<CommandBufferPatternContainer> m_fillPatternList = null;

        [NonSerialized]
        internal List<CommandBufferPatternContainer> m_borderPatternList = null;

        [NonSerialized]
        internal List<CommandBufferPatternContainer> m_arrowPatternList = null;

        [NonSerialized]
        internal CommandBufferPatternContainer m_fillPattern = null;

        [NonSerialized]
        internal CommandBufferPatternContainer m_borderPattern = null;

        [NonSerialized]
        internal CommandBufferPatternContainer m_arrowPattern = null;
    }
}
