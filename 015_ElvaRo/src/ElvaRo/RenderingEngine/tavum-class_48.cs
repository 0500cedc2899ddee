/*
 * Holds per-label state for drawing text with DirectWrite. tavuo wraps a text object and its
 * TextLayout, builds a rotation matrix from the object's angle, measures the rotated corners and
 * their bounds, and places that box around an anchor point. Build it through the constructor
 * first: on a null layout or empty text it sets rbgix and measures nothing. Bounds are written
 * only by rbgjl, which the constructor calls for angled text; rbgjn, rbgji and rbgjh then read
 * them. tavup lets hashed collections compare tavuq objects through their own rbgka test, and the
 * RenderingEngine3D nested types are plain data holders and numbered enums.
 */
using System;
using System.Collections.Generic;
using System.Windows;


using SharpDX;
using System.Collections.Concurrent;
using ElvaRo.RenderingDefinitions;

namespace ElvaRo.RenderingEngine
{
    internal partial class RenderingEngine3D : RenderingEngineBase, tavwt
    {
        /// <summary>
        /// Six float fields and no behaviour.
        /// </summary>
        internal struct daoem
        {
            public float rbgfj;
            public float rbgfk;
            public float rbgfl;
            public float rbgfm;
            public float rbgfn;
            public float rbgfo;
        }

        internal enum daoef : int
        {
            rbgec = 1,
            rbged = 2,
            rbgee = 3,
            rbgef = 4,
            rbgeg = 5,
            rbgeh = 6,
            rbgei = 7,
            rbgej = 8,
            rbgek = 9,
            rbgel = 10,
            rbgem = 11,
            rbgen = 12,
            rbgeo = 13,
            rbgep = 14,
            rbgeq = 15,
            rbger = 16,
            rbges = 17,
        }

        /// <summary>
        /// Pairs a minimum with an increment for both angle and amplitude, alongside several float
        /// and int settings.
        /// </summary>
        struct daoeg
        {
            internal float rbget;
            internal float rbgeu;
            internal float rbgev;
            internal float rbejy;
            internal float rbgew;
            internal float rbgex;
            internal float MinAngle;
            internal float AngleInc;
            internal float MinAmplitude;
            internal float AmplitudeInc;
            internal int rbgey;
            internal int rbgez;
            internal int rbgfa;
            internal int rbgfb;
            internal int rbfkk;
            internal int rbgfc;
        }

        struct daoeh
        {
            public int rbgfd;
        }

        internal enum daoej : int
        {
            rbgff = 0,
            rbgfg = 1,
            rbgfh = 2,
            rbgfi = 3,
        }

        /// <summary>
        /// Two ints together with an array of 3D points.
        /// </summary>
        internal struct daoel
        {
            internal int rbevs;
            internal int rbevt;
            internal SharpDX.Vector3[] rbevv;
        }

        private enum daoen : int
        {
            rbgfp = 0,
            rbgfq = 1,
            rbfiy = 2,
            rbfla = 3,
        }
    }

    internal class tavuo
    {
        public SharpDX.Matrix3x2 rbgjm
        {
            get
            {
                return rbgiy;
            }
        }

        internal const int rbfxg = 1;

        public bool rbgir;
        public tavuq rbgis;
        // Measured location of text object
        public PointFloat rbejm;
        public tavur rbekd;
        public SharpDX.DirectWrite.TextLayout rbgfp;
        public bool rbgit;
        public uint rbgiu;
        public uint rbgiv;
        public tavun rbgiw;
        // Transformation matrix of text
        private SharpDX.Matrix3x2 rbgiy = SharpDX.Matrix3x2.Identity;
        // Rotated and measured bounding rectangle.
        public SharpDX.Vector2[] rbgiz = new SharpDX.Vector2[4];
        private ElvaRo.RenderingDefinitions.RectangleRD rbgja = ElvaRo.RenderingDefinitions.RectangleRD.Empty;
        public bool rbgix;

        public tavuf rbgjc;
        public ElvaRo.RenderingDefinitions.SizeInt rbgjd;
        public bool rbgje;
        public bool rbgjf;

        private PointFloat rbgjb = new PointFloat(1, 1);

        public ElvaRo.RenderingDefinitions.RectangleRD rbgjn
        {
            get
            {
                return rbgja;
            }
        }

        internal tavuo(tavuq textObject, SharpDX.DirectWrite.TextLayout textLayout, uint color, PointFloat scale)
        {
            // Color goes into both rbgiv and rbgiu, so they start out equal.
            rbgis = textObject;
            rbgfp = textLayout;

            rbgit = false;

            rbgjb = scale;

            rbgiv = color;
            rbgiu = color;

            rbgix = false;

            // Exits early with rbgix set, leaving the matrix at identity and the bounds Empty.
            if (textLayout == null || string.IsNullOrEmpty(rbgis.rbgkf))
            {
                rbgix = true;
                return;
            }
            rbgfp.ParagraphAlignment = SharpDX.DirectWrite.ParagraphAlignment.Near;
            rbgfp.TextAlignment = SharpDX.DirectWrite.TextAlignment.Leading;
            
            if (!double.IsNaN(rbgis.Angle))
            {
                // The angle is in degrees and is negated before it is turned into radians, so 90
                // becomes -π/2.
                SharpDX.Matrix3x2 m = SharpDX.Matrix3x2.Rotation((float)(-rbgis.Angle * Math.PI / 180f));
                rbgiy = m;

                // Measures while the matrix is still a pure rotation, so the corners and bounds
                // leave out the anchor shift added next.
                rbgjl();

                SharpDX.Vector2 p = -tavul.rbfmy(textLayout, rbgis.rbgkf, true);
                // In SharpDX's row-vector order the text is first moved by the negated offset from
                // tavul.rbfmy and then rotated, so that offset point lands on the origin.
                rbgiy = (SharpDX.Matrix3x2)SharpDX.Matrix.Translation(p.X, p.Y, 0) * m;

                return;
            }
            // With a NaN angle the text stays unrotated and is not measured here, so rbgja stays
            // Empty unless rbgjl is called later.
            rbgiy = SharpDX.Matrix3x2.Identity;
            rbgiw = tavun.rbgiq;
        }

        /// <summary>
        /// Returns measured bounding rectangle location
        /// </summary>
        public ElvaRo.RenderingDefinitions.RectangleRD rbgjh()
        {
            SharpDX.Vector2 p = rbgji();
            long x = 2;
            
            // Pads the box by 2 on every side, so a 100 by 20 box placed at (10,5) becomes 104 by
            // 24 at (8,3).
            return new ElvaRo.RenderingDefinitions.RectangleRD(p.X - x, p.Y - x, rbgja.Width + x * 2, rbgja.Height + x * 2);
        }

        /// <summary>
        /// Returns location of bounding rectangle. Location is measured on text alignments.
        /// </summary>
        public SharpDX.Vector2 rbgji()
        {
            // Adds the measured location rbejm to the offset taken relative to the anchor.
            return rbgjj() + new SharpDX.Vector2(rbejm.X, rbejm.Y);
        }

        /// <summary>
        /// Returns location relative to [0,0]
        /// </summary>
        public SharpDX.Vector2 rbgjj()
        {
            // Central location
            SharpDX.Vector2 c = new SharpDX.Vector2(rbgja.Width / 2f, rbgja.Height / 2f);

            int minHeight = 1;
            // The box sits before, centred on, or after the anchor on each axis, with a 1-unit
            // gap. For a 100 by 20 box with sign (-1,0): c=(50,10), giving (-51,0)-c=(-101,-10).
            return (rbgjk() * (c + new SharpDX.Vector2(minHeight, minHeight))) - c;
        }

        public SharpDX.Vector2 rbgjk()
        {
            SharpDX.Vector2 result = new SharpDX.Vector2();
            // Each axis yields -1 for rbgfn, 1 for rbgfo and 0 for any other value. rbgjj
            // multiplies by these signs.
            switch (rbgis.rbgjy)
            {
                case tavvt.rbgfn:
                    result.X = -1;
                    break;
                case tavvt.rbgfo:
                    result.X = 1;
                    break;
            }
            switch (rbgis.rbgjz)
            {
                case tavvt.rbgfn:
                    result.Y = -1;
                    break;
                case tavvt.rbgfo:
                    result.Y = 1;
                    break;
            }
            return result;
        }

        internal void rbgjl()
        {
            float width = tavul.rbfmw(rbgfp, true);
            float height = tavul.rbfmv(rbgfp, true);

            // Text that starts with a layout marker takes its size from the layout's own Metrics
            // rather than the tavul measurements.
            if (rbgis.rbgkf.StartsWith("<LeftLayout>") || rbgis.rbgkf.StartsWith("<RightLayout>"))
            {
                width = rbgfp.Metrics.Width;
                height = rbgfp.Metrics.Height;
            }

            // Rotates the four corners of the width by height box through the current matrix.
            rbgiz = RenderingEngine3D.rbgdl(ref rbgiy, width, height);

            // The bounds come from the rotated corners and are then scaled by rbgjb.
            rbgja = tavul.rbfnd(RenderingEngine3D.rbgdm(ref rbgiz), rbgjb);

            rbgjg = tavul.rbfmx(rbgfp, false);
        }
        private SharpDX.Vector2 rbgjg;

        public override string ToString()
        {
            return base.ToString();
        }
    }

    internal class tavup : EqualityComparer<tavuq>
    {
        public override int GetHashCode(tavuq textObject)
        {
            // Hashes with the object's own GetHashCode. Equality, though, goes through rbgka.
            return textObject.GetHashCode();
        }

        public override bool Equals(tavuq first, tavuq second)
        {
            // Calls rbgka on first, so a null first argument throws a NullReferenceException.
            return first.rbgka(second);
        }
    }
}
