using System;
using System.Diagnostics;

/// <summary>
/// Produces values stepping toward one of two targets. While a position is past CyclePoint the
/// forward start is the target, otherwise the backward start.
/// </summary>
internal class CyclingProperty : IDisposable {
    /// <summary>
    ///   Was this object disposed.
    /// </summary>
    [NonSerialized]
    private bool isDisposed;
    /// <summary>
    ///   Cycling on.
    /// </summary>
    public bool CyclingOn;
    /// <summary>
    ///   End value.
    /// </summary>
    public int EndValue;
    /// <summary>
    ///   Value where cycling happens.
    /// </summary>
    public int CyclePoint;
    /// <summary>
    ///   Start value at the forward direction.
    /// </summary>
    public int ForwardStart;
    /// <summary>
    ///   Start value at the backward direction.
    /// </summary>
    public int BackwardStart;
    /// <summary>
    ///   Length in steps that transition from start value to end value takes.
    /// </summary>
    public int Length;
    /// <summary>
    ///   Next value.
    /// </summary>
    public int NextValue;
    /// <summary>
    ///   Value delta for single step.
    /// </summary>
    public float Delta;
    /// <summary>
    ///   Creates a new instance of CyclingProperty class.
    /// </summary>
    /// <param name="steps">Number of steps.</param>
    /// <param name="backwardStart">Backward start value.</param>
    /// <param name="forwardStart">Forward start value.</param>
    public CyclingProperty(int steps, int backwardStart, int forwardStart) {
        Length = steps;
        ForwardStart = forwardStart;
        BackwardStart = backwardStart;
        NextValue = forwardStart;
        UpdateDelta();
    }
    public int Next(float position) {
        // Each call moves NextValue a fraction Delta toward the target, truncates toward zero and
        // takes the absolute value. Example: from 0 toward 100 with Delta 0.25 the values run 25,
        // 43, 57 and so on. This approaches the target ever more slowly rather than reaching it in
        // Length steps.
        NextValue = Math.Abs((int)Interpolate(NextValue, position > CyclePoint ? ForwardStart : BackwardStart, Delta));
        return NextValue;
    }
    /// <summary>
    /// Delta is 1/Length for positive lengths. Zero gives Delta 0, so the value never moves. A
    /// negative length becomes a negative Delta, which moves away from the target.
    /// </summary>
    public void UpdateDelta() {
        //Length was specified in steps. Set delta value.
        if (Length > 0) {
            Delta = 1f / Length;
        } else {
            Delta = Length;
        }
        return;
    }
    /// <summary>
    ///   Returns a float value between start value and end value that is calculated from the
    ///   start value, end value and delta.
    /// </summary>
    /// <param name="startValue">Start value.</param>
    /// <param name="endValue">End value.</param>
    /// <param name="delta">Delta value between 0 and 1.</param>
    private float Interpolate(float startValue, float endValue, float delta) {
        // Linear interpolation: delta 0 returns the start value and delta 1 returns the end value.
        float Result = (startValue + delta * (endValue - startValue));
        return Result;
    }
    /// <summary>
    /// Only marks the object as disposed. No resources are held.
    /// </summary>
    public void Dispose() {
        GC.SuppressFinalize(this);
        Dispose(true);
    }
    protected virtual void Dispose(bool disposing) {
        isDisposed = true;
    }
    public bool IsDisposed {
        [DebuggerStepThrough()]
        get {
            return isDisposed;
        }
    }
}
