/*
 * Projects chart data into screen pixels and precomputes scene coordinates for 3D surfaces, using
 * small nested worker classes. The caller fills each worker's public fields (source arrays, axis
 * ranges, projection matrix, viewport size and offset), then calls a per-index method that writes
 * only that index's slot of an output array, or one row or column of a grid. The pixel projection
 * (matrix transform, viewport mapping, rounding half away from zero) is repeated in mtzgw and both
 * mtzgx methods. bkdjh tests a series for a hit under a ray and appends any hit to a shared list
 * under a lock.
 */
using ElvaRo.WPF.ChartingMVVM.Axes;
using ElvaRo.RenderingDefinitions;
using System;
using System.Collections.Generic;
using SharpDX;
using Point = System.Windows.Point;
using Vector3 = SharpDX.Vector3;

namespace ElvaRo.WPF.ChartingMVVM.Views.View3D
{
    public partial class View3D
    {
        private sealed partial class bkdjc<a>
        {
            /// <summary>
            /// Converts point index of whichever source array is set into integer screen
            /// coordinates in mtzgq[index].
            /// </summary>
            internal void mtzgw(int index)
            {
                double x, y, z;

                // If no source array is set, all three stay NaN and pass on into the scaling
                // below.
                x = double.NaN;
                y = double.NaN;
                z = double.NaN;

                // Sources are tried in this order and only the first non-null one is read, so
                // several set arrays never mix.
                if (mtzfq != null)
                {
                    x = mtzfq[index].X;
                    y = mtzfq[index].Y;
                    z = mtzfq[index].Z;
                }
                else if (mtzgn != null)
                {
                    x = mtzgn[index].muawa.X;
                    y = mtzgn[index].muawa.Y;
                    z = mtzgn[index].muawa.Z;
                }
                else if (mtzgo != null)
                {
                    x = mtzgo[index].X;
                    y = mtzgo[index].Y;
                    z = mtzgo[index].Z;
                }
                else if (mtzgp != null) 
                { 
                    x = mtzgp[index].X; 
                    y = mtzgp[index].Y; 
                    z = mtzgp[index].Z; 
                }
                // With mtzft on, gap points get Int32.MinValue for both X and Y and skip
                // projection; mtzfu chooses between the ChartTools.mtuev test and exact equality
                // with mtzfv on any coordinate.
                if (mtzft)
                {
                    if (mtzfu && (ChartTools.mtuev(x) || ChartTools.mtuev(y) || ChartTools.mtuev(z)))
                    {
                        mtzgq[index].X = Int32.MinValue;
                        mtzgq[index].Y = Int32.MinValue;
                        return;
                    }
                    else if (!mtzfu && (x == mtzfv || y == mtzfv || z == mtzfv))
                    {
                        mtzgq[index].X = Int32.MinValue;
                        mtzgq[index].Y = Int32.MinValue;
                        return;
                    }
                }

                float sceneX, sceneY, sceneZ; // X, Y, Z converted to normalized 3D scene coordinates.

                // Linear mapping starts at -mtzfz/2 and steps (x - mtzga) * mtzgb; mtzfy mirrors
                // it from +mtzfz/2. Example: mtzfz = 200, mtzga = 0, mtzgb = 2, x = 50 gives -100
                // + 100 = 0, the scene centre. Otherwise the X axis object maps the value.
                if (mtzfx)
                {
                    if (mtzfy)
                        sceneX = (float)(mtzfz / 2d - (x - mtzga) * mtzgb);
                    else
                        sceneX = (float)(-mtzfz / 2d + (x - mtzga) * mtzgb);
                }
                else
                    sceneX = mtygx.mucqg(x, mtzfz);

                // Same scheme for Y, with mtygt choosing the mirrored direction.
                if (mtzgc)
                {
                    if (mtygt)
                        sceneY = (float)(mtzgd / 2d - (y - mtzge) * mtzgf);
                    else
                        sceneY = (float)(-mtzgd / 2d + (y - mtzge) * mtzgf);
                }
                else
                    sceneY = mtygy.mucqg(y, mtzgd);

                // Same scheme for Z, with mtzgh choosing the mirrored direction.
                if (mtzgg)
                {
                    if (mtzgh)
                        sceneZ = (float)(mtzgi / 2d - (z - mtzgj) * mtzgk);
                    else
                        sceneZ = (float)(-mtzgi / 2d + (z - mtzgj) * mtzgk);
                }
                else
                    sceneZ = mtzgl.mucqg(z, mtzgi);

                // TransformCoordinate divides by w, so the result is in normalized device space
                // where the visible range is about -1 to 1.
                Vector3 vector3 = Vector3.TransformCoordinate(new Vector3(sceneX, sceneY, sceneZ), mtzgr);
                // Maps -1..1 onto a width of mtzgs starting at mtzgt. Example: mtzgs = 800, mtzgt
                // = 0, X = 0.5 gives 200 + 0 + 400 = 600.
                float screenX = mtzgs / 2.0f * vector3.X + mtzgt + mtzgs / 2.0f;

                // Casting truncates toward zero, so negative values are redone with -0.5 to round
                // half away from zero: -3.6 gives (int)(-4.1) = -4, not -3.
                mtzgq[index].X = (Int32)(screenX + 0.5f);
                if (screenX < 0.0f)
                    mtzgq[index].X = (Int32)(screenX - 0.5f);

                // Y is negated because screen Y grows downward. Example: mtzgu = 600, mtzgv = 0, Y
                // = 0.5 gives 300 + 0 - 150 = 150.
                float screenY = mtzgu / 2.0f + mtzgv - vector3.Y * mtzgu / 2.0f;

                mtzgq[index].Y = (Int32)(screenY + 0.5f);
                if (screenY < 0.0f)
                    mtzgq[index].Y = (Int32)(screenY - 0.5f);
            }
        }



        /// <summary>
        /// Projects points already in scene coordinates from mtqmh into integer pixels in mtzgq,
        /// with the same matrix, viewport and rounding as mtzgw but no axis scaling or gap check.
        /// </summary>
        private sealed class bkdjd
        {
            public CoordXYZ[] mtqmh;
            public SharpDX.Matrix mtzgr;
            public float mtzgs;
            public float mtzgt;
            public PointInt[] mtzgq;
            public float mtzgu;
            public float mtzgv;

            public bkdjd()
            { }
    
            internal void mtzgx(int index)
            {
                float screenX, screenY;

                Vector3 vector3 = Vector3.TransformCoordinate(new Vector3(mtqmh[index].X, mtqmh[index].Y, mtqmh[index].Z), mtzgr);
                screenX = mtzgs / 2.0f * vector3.X + mtzgt + mtzgs / 2.0f;

                mtzgq[index].X = (Int32)(screenX + 0.5f);
                if (screenX < 0.0f)
                    mtzgq[index].X = (Int32)(screenX - 0.5f);

                screenY = mtzgu / 2.0f + mtzgv - vector3.Y * mtzgu / 2.0f;

                mtzgq[index].Y = (Int32)(screenY + 0.5f);
                if (screenY < 0.0f)
                    mtzgq[index].Y = (Int32)(screenY - 0.5f);
            }
        }


        
        /// <summary>
        /// Float version of the projection that keeps each point's Index so the caller can map
        /// pixels back to source points.
        /// </summary>
        private sealed class bkdje
        {
            public PointFloat3DWithIndex[] mtqmh;
            public SharpDX.Matrix mtzgr;
            public float mtzgs;
            public float mtzgt;
            public PointWithIndex[] mtzgq;
            public float mtzgu;
            public float mtzgv;
    
            public bkdje()
            {
            }
    
            internal void mtzgx(int index)
            {
                float screenX, screenY;
                Vector3 vector3 = Vector3.TransformCoordinate(new Vector3(mtqmh[index].X, 
                    mtqmh[index].Y, mtqmh[index].Z), mtzgr);
                screenX = mtzgs / 2.0f * vector3.X + mtzgt + mtzgs / 2.0f;

                // The ±0.5 bias is added but the value is not truncated, so the stored float is
                // shifted by half a pixel away from zero.
                if (screenX < 0.0f)
                    mtzgq[index].X = screenX - 0.5f;
                else
                    mtzgq[index].X = screenX + 0.5f;

                screenY = mtzgu / 2.0f + mtzgv - vector3.Y * mtzgu / 2.0f;

                if (screenY < 0.0f)
                    mtzgq[index].Y = screenY - 0.5f;
                else
                    mtzgq[index].Y = screenY + 0.5f;
                mtzgq[index].Index = mtqmh[index].Index;
            }
        }



        /// <summary>
        /// Fills the float grid mtzgy with Y scene values from the Value of each surface point, one
        /// row or one column per call.
        /// </summary>
        private sealed class bkdjf
        {
            public SurfacePoint[,] mtqmb;
            public float[,] mtzgy;
            public bool mtzgz;
            public double mtzha;
            public double mtzhb;
            public double mtygr;
            public ElvaRo.WPF.ChartingMVVM.Axes.Axis3DBase mtygy;
            public double mtzgd;
            public int mtzhc;
            public int mtzhd;

            public bkdjf()
            { }
    
            /// <summary>
            /// Handles row index across mtzhc columns; with mtzgz the linear form starts at -mtzha,
            /// otherwise the axis mtygy maps the value into mtzgd.
            /// </summary>
            internal void mtzhe(int index)
            {
                double value;

                for (int i = 0; i < mtzhc; i++)
                {
                    value = mtqmb[index, i].Value;

                    mtzgy[index, i] = mtzgz ? (float)(-mtzha + (value - mtzhb) * mtygr) : mtygy.mucqg(value, mtzgd);
                }
            }
    
            /// <summary>
            /// Handles column index down mtzhd rows, with the same mapping as mtzhe, so a grid can
            /// be split either way.
            /// </summary>
            internal void mtzhf(int index)
            {
                double value;

                for (int i = 0; i < mtzhd; i++)
                {
                    value = mtqmb[i, index].Value;

                    mtzgy[i, index] = mtzgz ? (float)(-mtzha + (value - mtzhb) * mtygr) : mtygy.mucqg(value, mtzgd);
                }
            }
        }
        


        /// <summary>
        /// Turns one row of surface points into an array of scene-space Vector3 stored in
        /// mtzgy[index].
        /// </summary>
        private sealed class bkdjg
        {
            public int mtzhc;
            public SurfacePoint[,] mtqmb;
            public double mtzfz;
            public double mtzhg; 
            public double mtwgf;
            public double mtzgd;
            public double mtzhb;
            public double mtygr;
            public double mtzgi;
            public double mtzhh;
            public double mtzhi;
            public Vector3[][] mtzgy;
            public bool mtzhj;
            public ElvaRo.WPF.ChartingMVVM.Axes.Axis3DBase mtygx;
            public bool mtzgz;
            public ElvaRo.WPF.ChartingMVVM.Axes.Axis3DBase mtygy;
            public bool mtzhk;
            public ElvaRo.WPF.ChartingMVVM.Axes.Axis3DBase mtzgl;

            public bkdjg()
            { }
    
            /// <summary>
            /// Maps all three coordinates linearly from each range's -half size, ignoring the axis
            /// objects. A new array is built per call, so rows never share storage.
            /// </summary>
            internal void mtzhl(int index)
            {
                Vector3[] vector = new Vector3[mtzhc];
                SurfacePoint surfacePoint;

                for (int i = 0; i < mtzhc; i++)
                {
                    surfacePoint = mtqmb[index, i];
                    vector[i].X = (float)(-mtzfz / 2.0 + (surfacePoint.X - mtzhg) * mtwgf); 
                    vector[i].Y = (float)(-mtzgd / 2.0 + (surfacePoint.Y - mtzhb) * mtygr);
                    vector[i].Z = (float)(-mtzgi / 2.0 + (surfacePoint.Z - mtzhh) * mtzhi);
                }
    
                mtzgy[index] = vector;
            }
    
            /// <summary>
            /// Chooses per axis: mtzhj, mtzgz and mtzhk select the linear form, otherwise mtygx,
            /// mtygy or mtzgl maps the value into its scene size.
            /// </summary>
            internal void mtzhm(int index)
            {
                Vector3[] vector = new Vector3[mtzhc];
                Vector3 vector2;
                SurfacePoint surfacePoint;

                for (int i = 0; i < mtzhc; i++)
                {
                    surfacePoint = mtqmb[index, i];
                    vector2 = new Vector3 {
                        X = mtzhj 
                            ? (float) (-mtzfz/2.0 + (surfacePoint.X - mtzhg)*mtwgf) 
                            : mtygx.mucqg(surfacePoint.X, mtzfz), 
                        Y = mtzgz ? (float) (-mtzgd/2.0 + (surfacePoint.Y - mtzhb)*mtygr) : mtygy.mucqg(surfacePoint.Y, mtzgd), 
                        Z = mtzhk 
                            ? (float) (-mtzgi/2.0 + (surfacePoint.Z - mtzhh)*mtzhi) 
                            : mtzgl.mucqg(surfacePoint.Z, mtzgi)
                    };

                    vector[i] = vector2;
                }
    
                mtzgy[index] = vector;
            }
        }



        /// <summary>
        /// Hit-tests one series at a time against screen position (mtzhn, mtzho) and ray mtqqx,
        /// collecting hits into the shared list mtzhr.
        /// </summary>
        private sealed class bkdjh
        {
            public int mtzhn;
            public int mtzho;
            public Ray mtqqx;
            public UserInteractiveDeviceEventArgs mtzhp;
            public object mtzhq;
            public List<jjkug> mtzhr;

            public bkdjh()
            { }
    
            internal void mtzhs(ElvaRo.WPF.ChartingMVVM.Series3D.SeriesBase3D series)
            {
                // Set before the visibility test, so each series passed here is marked whether or
                // not it is hit.
                series.muawr = true;
                
                float distance = float.MaxValue;
                // IsPositionOver runs only for visible series, and its out distance is put in the
                // hit item built by mtzec.
                if (series.m_bVisible && series.IsPositionOver(mtzhn, mtzho, mtqqx, out distance, false))
                {
                    jjkug item = mtzec(mtzhp, distance, series);
                    // mtzhq guards mtzhr, so calls for several series at once can add to the list
                    // without losing items.
                    lock (mtzhq)
                    {
                        mtzhr.Add(item);
                    }
                }
            }
        }
    }
}
