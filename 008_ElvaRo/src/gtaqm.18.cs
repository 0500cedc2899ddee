/*
 * Fills vertex and index arrays for the rendering engine one element, one row or one column per
 * call. Most nested classes hold their inputs and outputs as public fields, and an index-taking
 * method writes its output at slots derived from that index, so a caller sets the fields once and
 * then runs the method over a range of indices. Some methods build geometry directly: a ring
 * segment, grid triangles or strip indices. Others copy positions and colors from source arrays
 * into vertex structs. The eavew, eavex, eavez, eavfa and eavfd methods build one mesh per line
 * segment through the engine's ceiav and place it with ceihg.
 */
#pragma warning disable CS0618

using System;
using ElvaRo.RenderingDefinitions;
using ElvaRo.RenderingEngine;
using SharpDX;

internal partial class gtaqm : RenderingEngineBase, gtast
{
    private sealed partial class eaven
    {
        /// <summary>
        /// Writes segment index of a closed ring as 12 vertices, that is four triangles: a cap on
        /// the oixrh level, a two-triangle wall between the oixrh and oixrj levels, and a cap on
        /// the oixrj level. The segment runs from angle-oixrb to angle around the centre (oixrd,
        /// oixrf) at radius oixre, and every vertex gets the same oixri by reference. Example:
        /// index 0 spans angle 0 to oixrb.
        /// </summary>
        internal void uxlgj(int index)
        {
            double angle = (double)(index + 1) * oixrb;
            // The last segment ends at angle 0 instead of oixrc*oixrb. Its end point is then
            // computed from the same angle as segment 0's start, so the ring closes on identical
            // coordinates rather than on a product that rounding can shift.
            if (index == oixrc - 1)
            {
                angle = 0.0;
            }
            float startX = oixrd + (float)(Math.Cos(angle - oixrb) * (double)oixre);
            float startZ = oixrf + (float)(Math.Sin(angle - oixrb) * (double)oixre);
            float endX = oixrd + (float)(Math.Cos(angle) * (double)oixre);
            float endZ = oixrf + (float)(Math.Sin(angle) * (double)oixre);
            // Each segment owns 12 consecutive slots; for example, index 3 writes oixrg[36]
            // through oixrg[47].
            int vertex = index * 12;
            // Lower cap: centre, start, end.
            oixrg[vertex++] = new gtamz(oixrd, oixrh, oixrf, ref oixri);
            oixrg[vertex++] = new gtamz(startX, oixrh, startZ, ref oixri);
            oixrg[vertex++] = new gtamz(endX, oixrh, endZ, ref oixri);
            // Side wall as two triangles: (start low, start high, end high) and (end low, start
            // low, end high).
            oixrg[vertex++] = new gtamz(startX, oixrh, startZ, ref oixri);
            oixrg[vertex++] = new gtamz(startX, oixrj, startZ, ref oixri);
            oixrg[vertex++] = new gtamz(endX, oixrj, endZ, ref oixri);
            oixrg[vertex++] = new gtamz(endX, oixrh, endZ, ref oixri);
            oixrg[vertex++] = new gtamz(startX, oixrh, startZ, ref oixri);
            oixrg[vertex++] = new gtamz(endX, oixrj, endZ, ref oixri);
            // The upper cap lists end before start, the reverse of the lower cap, so the two caps
            // wind in opposite directions.
            oixrg[vertex++] = new gtamz(oixrd, oixrj, oixrf, ref oixri);
            oixrg[vertex++] = new gtamz(endX, oixrj, endZ, ref oixri);
            oixrg[vertex++] = new gtamz(startX, oixrj, startZ, ref oixri);
        }
    }

    /// <summary>
    /// Copies a vertex from mesh bstyh into bstyg at the same index, keeping the position and
    /// mapping the color through RenderingEngineBase.hnqdo with bstyi and bstyj.
    /// </summary>
    private sealed class eaveo
    {
        public gtaqf bstyg;

        public gtaqf bstyh;

        public int bstyi;

        public double bstyj;

        internal void ateuu(int index)
        {
            bstyg.apfmm[index].dvaep = bstyh.apfmm[index].dvaep;
            bstyg.apfmm[index].dvaeq = bstyh.apfmm[index].dvaeq;
            bstyg.apfmm[index].dvaer = RenderingEngineBase.hnqdo(bstyh.apfmm[index].dvaer, bstyi, bstyj);
        }

        /// <summary>
        /// 3D counterpart of ateuu for apfmp: it writes the three npjhv position components and the
        /// hnqdo-mapped color npjhx.
        /// </summary>
        internal void ateuv(int index)
        {
            bstyg.apfmp[index].npjhv.X = bstyh.apfmp[index].npjhv.X;
            bstyg.apfmp[index].npjhv.Y = bstyh.apfmp[index].npjhv.Y;
            bstyg.apfmp[index].npjhv.Z = bstyh.apfmp[index].npjhv.Z;
            bstyg.apfmp[index].npjhx = RenderingEngineBase.hnqdo(bstyh.apfmp[index].npjhx, bstyi, bstyj);
        }
    }

    /// <summary>
    /// Turns a grid held one column per sflxb entry into vertex and index buffers. sflxb[index]
    /// holds sflxj points, and point i of that column becomes vertex index + i*sflxc, so sflxc is
    /// the row stride of the output arrays.
    /// </summary>
    private sealed class eavep
    {
        public gtati[][] sflxb;

        public int sflxc;

        public gtarp sflxd;

        public int sflxe;

        public bool sflxf;

        public int sflxg;

        public int sflxh;

        public bool sflxi;

        public int sflxj;

        public gtank[] sflxk;

        public PointFloat[] sflxl;

        public int[] sflxm;

        public uint[] sflxn;

        public bool sflxo;

        public uint[] sflxp;

        /// <summary>
        /// Processes one column: it fills that column's vertices and, for each point that starts a
        /// grid cell, writes that cell's six triangle indices.
        /// </summary>
        internal unsafe void bifqb(int index)
        {
            // Pinning the column lets ptr walk it. No bounds check is made, so sflxb[index] needs
            // at least sflxj elements.
            fixed (gtati* array = sflxb[index])
            {
                gtati* ptr = array;
                for (int i = 0; i < sflxj; i++)
                {
                    int vertex = index + i * sflxc;
                    float x = ptr->dkplr;
                    float y = ptr->dkpls;
                    sflxk[vertex].iyhni = x;
                    sflxk[vertex].iyhnj = y;
                    sflxk[vertex].iyhnl.Y = (float)ptr->dkplt;
                    // esjts and esjtu give every vertex the constant sflxe, esjtt takes each
                    // point's own dkplu, and any other mode leaves iyhnk unchanged.
                    switch (sflxd)
                    {
                        case gtarp.esjts:
                        case gtarp.esjtu:
                            sflxk[vertex].iyhnk = sflxe;
                            break;
                        case gtarp.esjtt:
                            sflxk[vertex].iyhnk = ptr->dkplu;
                            break;
                    }
                    // Optional side copy of the 2D position and dkplu into sflxl and sflxm at the
                    // same vertex slot.
                    if (sflxf)
                    {
                        sflxl[vertex].X = x;
                        sflxl[vertex].Y = y;
                        sflxm[vertex] = ptr->dkplu;
                    }
                    // Only points below column sflxg and row sflxh start a cell, because the cell
                    // also uses column index+1 and row i+1. Example: sflxc=4, sflxg=3, index=1,
                    // i=2 gives offset (1+2*3)*6=42 and corners a=9, b=10, c=13, d=14.
                    if (index < sflxg && i < sflxh)
                    {
                        int offset = (index + i * sflxg) * 6;
                        sflxn[offset] = (uint)(i * sflxc + index);
                        sflxn[offset + 3] = (uint)((i + 1) * sflxc + index);
                        // sflxo reverses the winding. Without it the triangles are (a,b,c) and
                        // (c,b,d); with it they are (a,c,b) and (c,d,b).
                        if (sflxo)
                        {
                            sflxn[offset + 2] = (uint)(i * sflxc + index + 1);
                            sflxn[offset + 1] = (uint)((i + 1) * sflxc + index);
                            sflxn[offset + 5] = (uint)(i * sflxc + index + 1);
                            sflxn[offset + 4] = (uint)((i + 1) * sflxc + index + 1);
                        }
                        else
                        {
                            sflxn[offset + 1] = (uint)(i * sflxc + index + 1);
                            sflxn[offset + 2] = (uint)((i + 1) * sflxc + index);
                            sflxn[offset + 4] = (uint)(i * sflxc + index + 1);
                            sflxn[offset + 5] = (uint)((i + 1) * sflxc + index + 1);
                        }
                        // sflxp gets the same cell split along the other diagonal, a to d: (a,b,d)
                        // and (a,d,c), or (a,d,b) and (a,c,d) when sflxo is set.
                        if (sflxi)
                        {
                            sflxp[offset] = (uint)(i * sflxc + index);
                            sflxp[offset + 3] = (uint)(i * sflxc + index);
                            if (sflxo)
                            {
                                sflxp[offset + 2] = (uint)(i * sflxc + index + 1);
                                sflxp[offset + 1] = (uint)((i + 1) * sflxc + index + 1);
                                sflxp[offset + 5] = (uint)((i + 1) * sflxc + index + 1);
                                sflxp[offset + 4] = (uint)((i + 1) * sflxc + index);
                            }
                            else
                            {
                                sflxp[offset + 1] = (uint)(i * sflxc + index + 1);
                                sflxp[offset + 2] = (uint)((i + 1) * sflxc + index + 1);
                                sflxp[offset + 4] = (uint)((i + 1) * sflxc + index + 1);
                                sflxp[offset + 5] = (uint)((i + 1) * sflxc + index);
                            }
                        }
                    }
                    // Moves to the next point of this column in step with i.
                    ptr++;
                }
            }
        }
    }

    /// <summary>
    /// Parallel point and int arrays that eaver reads; bagxz returns the int stored for an index.
    /// </summary>
    private sealed class eaveq
    {
        public PointFloat[] vppcu;

        public int[] vppcv;

        internal int bagxz(int index)
        {
            return vppcv[index];
        }
    }

    private sealed class eaver
    {
        public gtanc[] vwsuf;

        public eaveq vwsug;

        /// <summary>
        /// Copies the point and the int at the same index from vwsug into vwsuf.
        /// </summary>
        internal void mehkg(int index)
        {
            vwsuf[index].koqiy = vwsug.vppcu[index];
            vwsuf[index].koqiz = vwsug.vppcv[index];
        }
    }

    private sealed class eaves
    {
        public PointFloat[] hqqeq;

        public float[] hqqer;

        internal float pthgs(int index)
        {
            return hqqer[index];
        }
    }

    private sealed class eavet
    {
        public gtand[] trefu;

        public eaves trefv;

        /// <summary>
        /// Copies the point components and the float at the same index from trefv into trefu.
        /// </summary>
        internal void lghkt(int index)
        {
            trefu[index].scuub.X = trefv.hqqeq[index].X;
            trefu[index].scuub.Y = trefv.hqqeq[index].Y;
            trefu[index].scuuc = trefv.hqqer[index];
        }
    }

    /// <summary>
    /// Shared settings for the segment-mesh builders. xvqms holds the segment end points, xvqmt is
    /// the engine whose ceiav and ceihg are called, xvqmu is passed as both of ceiav's first two
    /// arguments, and xvqmv as both of its last two.
    /// </summary>
    private sealed class eaveu
    {
        public Vector3[] xvqms;

        public gtaqm xvqmt;

        public float xvqmu;

        public int xvqmv;
    }

    /// <summary>
    /// Adds qoliv, which the builders pass as ceiav's fourth argument.
    /// </summary>
    private sealed class eavev
    {
        public int qoliv;

        public eaveu qoliw;
    }

    private sealed class eavew
    {
        public gtanv[] kpyue;

        public eavev kpyuf;

        /// <summary>
        /// Builds the mesh for the segment from xvqms[index] to xvqms[index+1]. Consecutive
        /// segments share end points, so xvqms needs index+2 entries. A mesh as long as the segment
        /// is rotated by yaw atan2(x,z) and pitch acos(y)+π/2 of the unit direction, then moved to
        /// the midpoint by ceihg. Example: direction (0,5,0) gives length 5, yaw 0 and pitch π/2.
        /// </summary>
        internal void hboty(int index)
        {
            Vector3 start = kpyuf.qoliw.xvqms[index];
            Vector3 direction = kpyuf.qoliw.xvqms[index + 1] - kpyuf.qoliw.xvqms[index];
            gtaqf mesh = (gtaqf)(object)kpyuf.qoliw.xvqmt.ceiav(kpyuf.qoliw.xvqmu, kpyuf.qoliw.xvqmu, direction.Length(), kpyuf.qoliv, 1, kpyuf.qoliw.xvqmv, kpyuf.qoliw.xvqmv);
            // The translation uses the unnormalized direction, so the midpoint is half the real
            // segment away from start.
            Matrix worldMatrix = Matrix.Translation(start + direction / 2f);
            Vector3 unit = new Vector3(direction.X, direction.Y, direction.Z);
            unit.Normalize();
            float angleY = (float)Math.Atan2(unit.X, unit.Z);
            float angleX = (float)(Math.Acos(unit.Y) + Math.PI / 2.0);
            Matrix rotation = Matrix.RotationYawPitchRoll(angleY, angleX, 0f);
            kpyuf.qoliw.xvqmt.ceihg(ref mesh, ref rotation, ref worldMatrix);
            kpyue[index] = mesh;
        }
    }

    /// <summary>
    /// Like eavew, but reads disjoint pairs of gtant vertices: segment index runs from
    /// typqb[2*index] to typqb[2*index+1], so typqb holds two entries per segment.
    /// </summary>
    private sealed class eavex
    {
        public gtant[] typqb;

        public gtanv[] typqc;

        public eavev typqd;

        internal void bvpdw(int index)
        {
            Vector3 start = typqb[index * 2].ebhwd;
            Vector3 direction = typqb[index * 2 + 1].ebhwd - typqb[index * 2].ebhwd;
            gtaqf mesh = (gtaqf)(object)typqd.qoliw.xvqmt.ceiav(typqd.qoliw.xvqmu, typqd.qoliw.xvqmu, direction.Length(), typqd.qoliv, 1, typqd.qoliw.xvqmv, typqd.qoliw.xvqmv);
            Matrix worldMatrix = Matrix.Translation(start + direction / 2f);
            Vector3 unit = new Vector3(direction.X, direction.Y, direction.Z);
            unit.Normalize();
            float angleY = (float)Math.Atan2(unit.X, unit.Z);
            float angleX = (float)(Math.Acos(unit.Y) + Math.PI / 2.0);
            Matrix rotation = Matrix.RotationYawPitchRoll(angleY, angleX, 0f);
            typqd.qoliw.xvqmt.ceihg(ref mesh, ref rotation, ref worldMatrix);
            typqc[index] = mesh;
        }
    }

    /// <summary>
    /// Same settings as eavev, used by the builders that read point pairs.
    /// </summary>
    private sealed class eavey
    {
        public int aqvni;

        public eaveu aqvnj;
    }

    private sealed class eavez
    {
        public gtanv[] vhnwf;

        public eavey vhnwg;

        /// <summary>
        /// Same as eavex.bvpdw, but reads disjoint pairs straight from xvqms: segment index uses
        /// points 2*index and 2*index+1.
        /// </summary>
        internal void gyahv(int index)
        {
            int first = index * 2;
            Vector3 start = vhnwg.aqvnj.xvqms[first];
            Vector3 direction = vhnwg.aqvnj.xvqms[first + 1] - start;
            gtaqf mesh = (gtaqf)(object)vhnwg.aqvnj.xvqmt.ceiav(vhnwg.aqvnj.xvqmu, vhnwg.aqvnj.xvqmu, direction.Length(), vhnwg.aqvni, 1, vhnwg.aqvnj.xvqmv, vhnwg.aqvnj.xvqmv);
            Matrix worldMatrix = Matrix.Translation(start + direction / 2f);
            // Normalizing in place works only because the length and midpoint were already taken
            // from direction above. Moving this line earlier would make the mesh length 1 and
            // place it wrongly.
            direction.Normalize();
            float angleY = (float)Math.Atan2(direction.X, direction.Z);
            float angleX = (float)(Math.Acos(direction.Y) + Math.PI / 2.0);
            Matrix rotation = Matrix.RotationYawPitchRoll(angleY, angleX, 0f);
            vhnwg.aqvnj.xvqmt.ceihg(ref mesh, ref rotation, ref worldMatrix);
            vhnwf[index] = mesh;
        }
    }

    /// <summary>
    /// Pair-based segment builder over gtant vertices that takes its settings from eavey.
    /// </summary>
    private sealed class eavfa
    {
        public gtant[] qhhtx;

        public gtanv[] qhhty;

        public eavey qhhtz;

        internal void ulaxo(int index)
        {
            Vector3 start = qhhtx[index * 2].ebhwd;
            Vector3 direction = qhhtx[index * 2 + 1].ebhwd - qhhtx[index * 2].ebhwd;
            gtaqf mesh = (gtaqf)(object)qhhtz.aqvnj.xvqmt.ceiav(qhhtz.aqvnj.xvqmu, qhhtz.aqvnj.xvqmu, direction.Length(), qhhtz.aqvni, 1, qhhtz.aqvnj.xvqmv, qhhtz.aqvnj.xvqmv);
            Matrix worldMatrix = Matrix.Translation(start + direction / 2f);
            Vector3 unit = new Vector3(direction.X, direction.Y, direction.Z);
            unit.Normalize();
            float angleY = (float)Math.Atan2(unit.X, unit.Z);
            float angleX = (float)(Math.Acos(unit.Y) + Math.PI / 2.0);
            Matrix rotation = Matrix.RotationYawPitchRoll(angleY, angleX, 0f);
            qhhtz.aqvnj.xvqmt.ceihg(ref mesh, ref rotation, ref worldMatrix);
            qhhty[index] = mesh;
        }
    }

    /// <summary>
    /// Points, colors, engine and a float passed as both of ceiav's first two arguments, shared by
    /// eavfc and eavfd.
    /// </summary>
    private sealed class eavfb
    {
        public Vector3[] ctinj;

        public ColorRD[] ctink;

        public gtaqm ctinl;

        public float ctinm;
    }

    private sealed class eavfc
    {
        public gtant[] bppcn;

        public eavfb bppco;

        /// <summary>
        /// Stores the point and the ColorRD converted by ivhfw as the vertex's int color.
        /// </summary>
        internal void tjwaj(int index)
        {
            bppcn[index].ebhwd = bppco.ctinj[index];
            bppcn[index].ebhwe = bppco.ctink[index].ivhfw();
        }
    }

    private sealed class eavfd
    {
        public int gvsdq;

        public gtant[] gvsdr;

        public gtanv[] gvsds;

        public eavfb gvsdt;

        /// <summary>
        /// Unlike the other segment builders, this passes each end's own ebhwe color to ceiav's
        /// last two arguments, the slots where the others pass xvqmv twice.
        /// </summary>
        internal void aobsl(int index)
        {
            Vector3 start = gvsdr[index * 2].ebhwd;
            Vector3 direction = gvsdr[index * 2 + 1].ebhwd - gvsdr[index * 2].ebhwd;
            int startColor = gvsdr[index * 2].ebhwe;
            int endColor = gvsdr[index * 2 + 1].ebhwe;
            gtaqf mesh = (gtaqf)(object)gvsdt.ctinl.ceiav(gvsdt.ctinm, gvsdt.ctinm, direction.Length(), gvsdq, 1, startColor, endColor);
            Matrix worldMatrix = Matrix.Translation(start + direction / 2f);
            Vector3 unit = new Vector3(direction.X, direction.Y, direction.Z);
            unit.Normalize();
            float angleY = (float)Math.Atan2(unit.X, unit.Z);
            float angleX = (float)(Math.Acos(unit.Y) + Math.PI / 2.0);
            Matrix rotation = Matrix.RotationYawPitchRoll(angleY, angleX, 0f);
            gvsdt.ctinl.ceihg(ref mesh, ref rotation, ref worldMatrix);
            gvsds[index] = mesh;
        }
    }

    private sealed class eavfe
    {
        public PointFloat[] ecjpe;

        public ColorRD[] ecjpf;

        public gtanh[] ecjpg;

        /// <summary>
        /// Copies the 2D point and the ivhfw-converted color at the same index into gtanh.
        /// </summary>
        internal void snmck(int index)
        {
            ecjpg[index].dvaep = ecjpe[index].X;
            ecjpg[index].dvaeq = ecjpe[index].Y;
            ecjpg[index].dvaer = ecjpf[index].ivhfw();
        }
    }

    private sealed class eavff
    {
        public gtant[] eiheb;

        public int eihec;

        public PointFloat3DWithIndex[] eihed;

        /// <summary>
        /// Gives every vertex the same color eihec and copies the 3D position.
        /// </summary>
        internal void rfqdv(int index)
        {
            eiheb[index].ebhwe = eihec;
            eiheb[index].ebhwd.X = eihed[index].X;
            eiheb[index].ebhwd.Y = eihed[index].Y;
            eiheb[index].ebhwd.Z = eihed[index].Z;
        }
    }

    private sealed class eavfg
    {
        public gtant[] ygerc;

        public ColorRD[] ygerd;

        public PointFloat3DWithIndex[] ygere;

        /// <summary>
        /// Per-vertex variant of eavff: the color comes from ygerd[index] through ivhfw.
        /// </summary>
        internal void xgwyp(int index)
        {
            ygerc[index].ebhwe = ygerd[index].ivhfw();
            ygerc[index].ebhwd.X = ygere[index].X;
            ygerc[index].ebhwd.Y = ygere[index].Y;
            ygerc[index].ebhwd.Z = ygere[index].Z;
        }
    }

    private sealed class eavfh
    {
        public int[] wdmtt;

        public gtaqf wdmtu;

        public gtatn wdmtv;

        public Vector3[] wdmtw;

        /// <summary>
        /// wdmtt supplies per-vertex colors where it exists and is long enough; a null or shorter
        /// array falls back to wdmtv.wrnwx. Example: if wdmtt has length 3, vertices 0 to 2 use it
        /// and every later vertex gets wrnwx.
        /// </summary>
        internal void nthot(int index)
        {
            if (wdmtt != null && index < wdmtt.Length)
            {
                wdmtu.apfmo[index].ebhwe = wdmtt[index];
            }
            else
            {
                wdmtu.apfmo[index].ebhwe = wdmtv.wrnwx;
            }
            wdmtu.apfmo[index].ebhwd.X = wdmtw[index].X;
            wdmtu.apfmo[index].ebhwd.Y = wdmtw[index].Y;
            wdmtu.apfmo[index].ebhwd.Z = wdmtw[index].Z;
        }
    }

    private sealed class eavfi
    {
        public PointFloat3DWithIndex[] hjkws;

        public gtaqf hjkwt;

        /// <summary>
        /// Writes only the X, Y and Z of apfkz from the source point.
        /// </summary>
        internal void rgkyf(int index)
        {
            hjkwt.apfkz[index].X = hjkws[index].X;
            hjkwt.apfkz[index].Y = hjkws[index].Y;
            hjkwt.apfkz[index].Z = hjkws[index].Z;
        }
    }

    private sealed class eavfj
    {
        public gtaqf ukyjf;

        public PointDouble3D[] ukyjg;

        public int ukyjh;

        /// <summary>
        /// Narrows double coordinates to float and gives every vertex the same color ukyjh.
        /// </summary>
        internal void hqbsv(int index)
        {
            ukyjf.apfmp[index].npjhv.X = (float)ukyjg[index].X;
            ukyjf.apfmp[index].npjhv.Y = (float)ukyjg[index].Y;
            ukyjf.apfmp[index].npjhv.Z = (float)ukyjg[index].Z;
            ukyjf.apfmp[index].npjhx = ukyjh;
        }
    }

    private sealed class eavfk
    {
        public gtanh[] hjffo;

        public int hjffp;

        public PointFloat[] hjffq;

        public int hjffr;

        /// <summary>
        /// Writes triangle index, made of source points 3*index to 3*index+2, into hjffo from slot
        /// hjffp+3*index, all with color hjffr. Example: hjffp=6 and index=2 write hjffo[12] to
        /// hjffo[14].
        /// </summary>
        internal void srkmg(int index)
        {
            hjffo[hjffp + index * 3].dvaep = hjffq[index * 3].X;
            hjffo[hjffp + index * 3].dvaeq = hjffq[index * 3].Y;
            hjffo[hjffp + index * 3].dvaer = hjffr;
            hjffo[hjffp + index * 3 + 1].dvaep = hjffq[index * 3 + 1].X;
            hjffo[hjffp + index * 3 + 1].dvaeq = hjffq[index * 3 + 1].Y;
            hjffo[hjffp + index * 3 + 1].dvaer = hjffr;
            hjffo[hjffp + index * 3 + 2].dvaep = hjffq[index * 3 + 2].X;
            hjffo[hjffp + index * 3 + 2].dvaeq = hjffq[index * 3 + 2].Y;
            hjffo[hjffp + index * 3 + 2].dvaer = hjffr;
        }

        /// <summary>
        /// Same as srkmg, but stores the second and third source points swapped, which reverses
        /// each triangle's winding.
        /// </summary>
        internal void srkmh(int index)
        {
            hjffo[hjffp + index * 3].dvaep = hjffq[index * 3].X;
            hjffo[hjffp + index * 3].dvaeq = hjffq[index * 3].Y;
            hjffo[hjffp + index * 3].dvaer = hjffr;
            hjffo[hjffp + index * 3 + 1].dvaep = hjffq[index * 3 + 2].X;
            hjffo[hjffp + index * 3 + 1].dvaeq = hjffq[index * 3 + 2].Y;
            hjffo[hjffp + index * 3 + 1].dvaer = hjffr;
            hjffo[hjffp + index * 3 + 2].dvaep = hjffq[index * 3 + 1].X;
            hjffo[hjffp + index * 3 + 2].dvaeq = hjffq[index * 3 + 1].Y;
            hjffo[hjffp + index * 3 + 2].dvaer = hjffr;
        }
    }

    private sealed class eavfl
    {
        public gtaqf roeel;

        public PointFloat[] roeem;

        public int roeen;

        /// <summary>
        /// Copies a 2D point into apfmm and gives it the constant color roeen.
        /// </summary>
        internal void ahopf(int index)
        {
            roeel.apfmm[index].dvaep = roeem[index].X;
            roeel.apfmm[index].dvaeq = roeem[index].Y;
            roeel.apfmm[index].dvaer = roeen;
        }
    }

    private sealed class eavfm
    {
        public gtaqf dnuth;

        public PointFloat[] dnuti;

        public int dnutj;

        /// <summary>
        /// Same copy as eavfl.ahopf, using dnuti and dnutj.
        /// </summary>
        internal void hkgpp(int index)
        {
            dnuth.apfmm[index].dvaep = dnuti[index].X;
            dnuth.apfmm[index].dvaeq = dnuti[index].Y;
            dnuth.apfmm[index].dvaer = dnutj;
        }
    }

    private sealed class eavfn
    {
        public gtaqf vspbx;

        public PointFloat3D[] vspby;

        public int vspbz;

        /// <summary>
        /// Copies a 3D point into apfmo and gives it the constant color vspbz.
        /// </summary>
        internal void runem(int index)
        {
            vspbx.apfmo[index].ebhwd.X = vspby[index].X;
            vspbx.apfmo[index].ebhwd.Y = vspby[index].Y;
            vspbx.apfmo[index].ebhwd.Z = vspby[index].Z;
            vspbx.apfmo[index].ebhwe = vspbz;
        }
    }

    private sealed class eavfo
    {
        public gtaqf rswsv;

        public PointFloat3DNormal[] rswsw;

        public int rswsx;

        public PointFloat3DNormal[] rswsy;

        /// <summary>
        /// Copies position, normal and color from rswsw into the same index.
        /// </summary>
        internal void seodh(int index)
        {
            int target = index;
            rswsv.apfmp[target].npjhv.X = rswsw[index].X;
            rswsv.apfmp[target].npjhv.Y = rswsw[index].Y;
            rswsv.apfmp[target].npjhv.Z = rswsw[index].Z;
            rswsv.apfmp[target].npjhw.X = rswsw[index].NX;
            rswsv.apfmp[target].npjhw.Y = rswsw[index].NY;
            rswsv.apfmp[target].npjhw.Z = rswsw[index].NZ;
            rswsv.apfmp[target].npjhx = rswsw[index].Color;
        }

        /// <summary>
        /// Places the second array after the first: rswsy[index] goes to slot rswsx+index, so
        /// rswsx=100 puts rswsy[0] at slot 100.
        /// </summary>
        internal void seodi(int index)
        {
            int target = rswsx + index;
            rswsv.apfmp[target].npjhv.X = rswsy[index].X;
            rswsv.apfmp[target].npjhv.Y = rswsy[index].Y;
            rswsv.apfmp[target].npjhv.Z = rswsy[index].Z;
            rswsv.apfmp[target].npjhw.X = rswsy[index].NX;
            rswsv.apfmp[target].npjhw.Y = rswsy[index].NY;
            rswsv.apfmp[target].npjhw.Z = rswsy[index].NZ;
            rswsv.apfmp[target].npjhx = rswsy[index].Color;
        }
    }

    private sealed class eavfp
    {
        public int hvgod;

        public gtaqf hvgoe;

        public int hvgof;

        public float[] hvgog;

        /// <summary>
        /// Scrolls one row of hvgod vertices by one step. Each vertex takes the Y and the normal of
        /// its successor while X and Z stay in place, and the last vertex gets the new height
        /// hvgog[index]. Example: row heights 1,2,3,4 with hvgog[index]=9 become 2,3,4,9.
        /// </summary>
        internal void juqni(int index)
        {
            int rowStart = index * hvgod;
            // Ascending order is required: each vertex reads its successor before the next pass
            // overwrites that successor.
            for (int i = 1; i < hvgod; i++)
            {
                int current = rowStart + i;
                // Uses apfmp when it exists; otherwise it works on apfml, with vqtel as the
                // position and vqtem in place of the normal.
                if (hvgoe.apfmp != null)
                {
                    hvgoe.apfmp[current - 1].npjhv.Y = hvgoe.apfmp[current].npjhv.Y;
                    hvgoe.apfmp[current - 1].npjhw = hvgoe.apfmp[current].npjhw;
                }
                else
                {
                    hvgoe.apfml[current - 1].vqtel.Y = hvgoe.apfml[current].vqtel.Y;
                    hvgoe.apfml[current - 1].vqtem = hvgoe.apfml[current].vqtem;
                }
            }
            // Rows at or past hvgof get no new height, so their last vertex keeps its old Y and
            // ends up equal to its neighbour.
            if (index < hvgof)
            {
                int last = rowStart + hvgod - 1;
                if (hvgoe.apfmp != null)
                {
                    hvgoe.apfmp[last].npjhv.Y = hvgog[index];
                }
                else
                {
                    hvgoe.apfml[last].vqtel.Y = hvgog[index];
                }
            }
        }
    }

    /// <summary>
    /// Fills a grid mesh row by row: gsatm vertices per row, gsatj by gsatk cells, positions from
    /// gsatr[column][row] and values from gsatq[column,row]. Normals come from the engine's ceidz
    /// with gsatu when gsats is set, and unless gsatv is set each vertex also calls cnmau to emit
    /// index data for the cell it starts.
    /// </summary>
    private sealed class eavfq
    {
        public int gsatj;

        public int gsatk;

        public uint[] gsatl;

        public int gsatm;

        public bool gsatn;

        public uint[] gsato;

        public gtaqf gsatp;

        public float[,] gsatq;

        public Vector3[][] gsatr;

        public bool gsats;

        public gtaqm gsatt;

        public float gsatu;

        public bool gsatv;

        public bool gsatw;

        /// <summary>
        /// For the cell whose top-left vertex is a=row*gsatm+column and with c=a+gsatm, writes
        /// triangles (a, a+1, c) and (c, a+1, c+1) into gsatl at (column+row*gsatj)*6. Vertices in
        /// the last column or row start no cell and are skipped. Example: gsatm=4, gsatj=3, column
        /// 1, row 2 gives offset 42, a=9, c=13.
        /// </summary>
        internal void cnmau(int column, int row)
        {
            if (column < gsatj && row < gsatk)
            {
                int offset = (column + row * gsatj) * 6;
                gsatl[offset] = (uint)(row * gsatm + column);
                gsatl[offset + 1] = (uint)(row * gsatm + column + 1);
                gsatl[offset + 2] = (uint)((row + 1) * gsatm + column);
                // The second triangle reuses the first one's values, and offset+5 is c+1, the
                // vertex right of c.
                gsatl[offset + 3] = gsatl[offset + 2];
                gsatl[offset + 4] = gsatl[offset + 1];
                gsatl[offset + 5] = gsatl[offset + 2] + 1;
                // Without gsatn, only the triangle list is built.
                if (!gsatn)
                {
                    return;
                }
                // The strip in gsato visits columns in pairs. An even column writes a, c, a+1, c+1
                // for itself and the next column, and the last column always writes so that an odd
                // cell count is covered; where both write, the shared slots get identical values.
                // Each row takes gsatm*2+2 slots.
                if (column % 2 == 0 || column == gsatj - 1)
                {
                    offset = column * 2 + row * gsatm * 2 + row * 2;
                    gsato[offset] = (uint)(row * gsatm + column);
                    gsato[offset + 1] = (uint)((row + 1) * gsatm + column);
                    gsato[offset + 2] = (uint)(row * gsatm + column + 1);
                    gsato[offset + 3] = (uint)((row + 1) * gsatm + column + 1);
                    // Except on the last row, the row ends with c+1 and then the first vertex of
                    // the next row, which links this row's strip to the next. Example: with
                    // gsatm=4 and gsatj=3 these go to slots 8 and 9 of row 0, and row 1 starts at
                    // slot 10.
                    if (column == gsatj - 1 && row < gsatk - 1)
                    {
                        gsato[offset + 4] = (uint)((row + 1) * gsatm + column + 1);
                        gsato[offset + 5] = (uint)((row + 1) * gsatm);
                    }
                }
            }
        }

        /// <summary>
        /// Writes all gsatm vertices of one row into apfmq. i runs to gsatm-1, but cnmau ignores
        /// columns at or past gsatj.
        /// </summary>
        internal void cnmav(int row)
        {
            for (int i = 0; i < gsatm; i++)
            {
                int vertex = i + row * gsatm;
                gsatp.apfmq[vertex].tynud = gsatq[i, row];
                gsatp.apfmq[vertex].tynub = gsatr[i][row];
                if (gsats)
                {
                    gsatp.apfmq[vertex].tynuc = gsatt.ceidz(i, row, gsatr, gsatj, gsatk, gsatu);
                }
                if (!gsatv)
                {
                    cnmau(i, row);
                }
            }
        }
    }

    /// <summary>
    /// Row filler for meshes with apfmp vertices that shares eavfq's settings. When gsatw is set,
    /// bacxm adds per-vertex colors indexed by the same vertex number.
    /// </summary>
    private sealed class eavfr
    {
        public int[] bacxm;

        public eavfq bacxn;

        internal void qgadb(int row)
        {
            for (int i = 0; i < bacxn.gsatm; i++)
            {
                int vertex = i + row * bacxn.gsatm;
                bacxn.gsatp.apfmp[vertex].npjhv = bacxn.gsatr[i][row];
                if (bacxn.gsatw)
                {
                    bacxn.gsatp.apfmp[vertex].npjhx = bacxm[vertex];
                }
                if (bacxn.gsats)
                {
                    bacxn.gsatp.apfmp[vertex].npjhw = bacxn.gsatt.ceidz(i, row, bacxn.gsatr, bacxn.gsatj, bacxn.gsatk, bacxn.gsatu);
                }
                if (!bacxn.gsatv)
                {
                    bacxn.cnmau(i, row);
                }
            }
        }
    }

    private sealed class eavfs
    {
        public gtaqm.eavdz[] xvqsw;

        public uint[] xvqsx;

        public uint[] xvqsy;

        /// <summary>
        /// Copies the three indices of one triangle from xvqsy, starting at xvqsw[index].jktgx, to
        /// slot index*3 of xvqsx, so xvqsx follows xvqsw's order. Example: index 2 with jktgx 9
        /// copies xvqsy[9] to xvqsy[11] into xvqsx[6] to xvqsx[8].
        /// </summary>
        internal void clrfu(int index)
        {
            int offset = index * 3;
            int source = xvqsw[index].jktgx;
            xvqsx[offset] = xvqsy[source];
            xvqsx[offset + 1] = xvqsy[source + 1];
            xvqsx[offset + 2] = xvqsy[source + 2];
        }
    }

    private sealed partial class eavft<d>
        where d : gtans
    {
        public uint[] kogpn;

        public d[] kogpo;

        public Vector3 kogpp;

        public gtaqm.eavdz[] kogpq;
    }
}
