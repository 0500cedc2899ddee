/*
 * A thin subclass that passes its count to ObjectFileDataBase and adds nothing of its own.
 */
using System.Windows.Threading;
using ElvaRo.RenderingEngine;
using ElvaRo.Common.InternalExtensions;
using ElvaRo.Common;
using System.Windows;

namespace ElvaRo.WPF.BindableCharting
{
    internal class ObjectFileData : ObjectFileDataBase
    {
        public ObjectFileData(int count) : base(count)
        {

        }
    }
}
