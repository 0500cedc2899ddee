namespace ElvaRo.WPF.BindableCharting.Views.View3D
{
    using global::ElvaRo.WPF.BindableCharting.Annotations;
    using global::System;
    using global::System.Collections.Generic;
    using global::System.Windows;

    /// <summary>
    /// Collection of annotations in a View3D. 
    /// For adding, removing or modifying annotations, access the With a indexer.
    /// You may also add or remove annotations with method Add or Remove,
    /// but those are here support for other APIs, using DependencyObjects.
    /// In this case, you may find importing your settings as xml even normal
    /// way to manage your annotations.
    /// For more information, see help entry for class Annotation.Annotation3D.
    /// </summary>
    public class Annotation3DCollection : ChildObjectCollection<Annotation3D>
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        public Annotation3DCollection() 
        {
        }

    }
}
