/*
 * Declares plain value types for integer pairs and time-range records, and an interface for items
 * that hold a float value, an enabled flag, an owner, and a color with text.
 */
using System;

namespace LanneRen_Trading_Library
{
    /// <summary>
    /// Fields are public and mutable, and as a struct it is copied on assignment, so changing a
    /// copy leaves the original unchanged.
    /// </summary>
    internal struct IntPair
    {
        public int First;
        public int Second;
    }

    /// <summary>
    /// 表示时间序列数据的范围信息
    /// </summary>
    internal struct TimeRangeEntry
    {
        /// <summary>
        /// 序列的开始时间
        /// </summary>
        internal DateTime StartTime;

        internal int Count;

        internal DateTime ReferenceTime;

        /// <summary>
        /// 序列的结束时间
        /// </summary>
        internal DateTime EndTime;

        internal int NextIndex;

        internal DateTime ModifiedTime;
    }

    internal interface IValueItem
    {
        float GetValue();
        void SetValue(float value);
        bool IsEnabled();
        LineCollectionData GetOwner();
        void SetColor(System.Windows.Media.Color color, string text);
    }
}
