/*
 * Declares nested types that the rest of the LightningChart partial class uses: a delegate that
 * maps text to a rectangle, a delegate for solving a line-series coordinate, a parameterless void
 * callback, several enums and three small value-type records. None of these members carries logic
 * here, so their behaviour comes entirely from the code that consumes them.
 */
using System;

using System.Windows;
using System.Windows.Controls;
using System.Collections.Generic;
using ElvaRo.WPF.ChartingMVVM.Axes;
using System.Runtime.InteropServices;
using ElvaRo.RenderingDefinitions;
namespace ElvaRo.WPF.ChartingMVVM
{
    public sealed partial class LightningChart : ContentControl, IWeakEventListener, IChartNode, IChartNodeInt, IDisposable
    {
        /// <summary>
        /// Callback signature that turns a string plus a jjkol source into a RectangleRD.
        /// </summary>
        internal delegate RectangleRD TextRectangleResolver(string text, jjkol source);
        private enum CycleState
        {
            Idle = 0,
            Active = 1,
            Finished = 2,
            /// <summary>
            /// Default reuses the value 0, so it equals Idle. A zero-initialized field matches both
            /// names, and Enum.ToString for 0 may print either one.
            /// </summary>
            Default = 0
        }
        private enum TriLevel
        {
            Low = 0,
            Medium = 1,
            High = 2
        }
        private enum CodeValue
        {
            /// <summary>
            /// Values are explicit and not sequential, so (int)Primary is 11 and (int)Secondary is
            /// 9. Code that stores or compares these as integers depends on those exact numbers.
            /// </summary>
            Primary = 11,
            Secondary = 9
        }
        internal enum SelectionKind
        {
            Selection0,
            Selection1,
            Selection2,
            Selection3
        }
        internal enum ActionKind
        {
            Action0,
            Action1,
            Action2,
            Action3,
            Action4,
            Action5,
            Action6
        }
        internal enum OperationKind
        {
            Operation0,
            Operation1,
            Operation2,
            Operation3,
            Operation4,
            Operation5,
            Operation6,
            Operation7,
            Operation8,
            Operation9,
            Operation10,
            Operation11,
            Operation12,
            Operation13,
            Operation14,
            Operation15,
            Operation16,
            Operation17,
            Operation18,
            Operation19,
            Operation20,
            Operation21,
            Operation22,
            Operation23,
            Operation24
        }
        internal enum EventKind
        {
            Event0,
            Event1,
            Event2,
            Event3,
            Event4,
            Event5,
            Event6,
            Event7,
            Event8,
            Event9
        }
        internal enum ItemKind
        {
            Item0,
            Item1,
            Item2,
            Item3,
            Item4,
            Item5,
            Item6,
            Item7,
            Item8,
            Item9,
            Item10,
            Item11,
            Item12,
            Item13,
            Item14,
            Item15,
            Item16,
            Item17,
            Item18,
            Item19,
            Item20
        }
        internal enum BinaryChoice
        {
            First,
            Second
        }
        internal enum LevelKind
        {
            Level0,
            Level1,
            Level2,
            Level3,
            Level4,
            Level5,
            /// <summary>
            /// AliasLevel4 and AliasLevel5 repeat the values 4 and 5, so they compare equal to
            /// Level4 and Level5. A switch that lists both names of a pair fails to compile as a
            /// duplicate case.
            /// </summary>
            AliasLevel4 = 4,
            AliasLevel5 = 5
        }
        /// <summary>
        /// subIndex takes the value -1 when a caller omits it.
        /// </summary>
        internal delegate LineSeriesCoordinateSolveResult SolveLineSeriesCoordinate(float value, int index, int subIndex = -1);
        private delegate void VoidHandler();
        /// <summary>
        /// Auto layout lets the runtime reorder these fields, so the struct cannot be marshalled to
        /// native code in its declared field order.
        /// </summary>
        [StructLayout(LayoutKind.Auto)]
        private struct AxisLabelInfo
        {
            public AxisX Axis;
            public double Value1;
            public double Value2;
            public int Index;
            public float Position1;
            public float Position2;
            public bool Enabled;
            public string Text;
            public string SecondaryText;
            public int Count;
            public float Size;
        }
        [StructLayout(LayoutKind.Auto)]
        private struct EnabledState
        {
            public bool Enabled;
        }
        [StructLayout(LayoutKind.Auto)]
        private struct ColoredValueGroup
        {
            public string Text;
            public ColorRD Color;
            public List<jjkoa> Values;
        }
    }
}
