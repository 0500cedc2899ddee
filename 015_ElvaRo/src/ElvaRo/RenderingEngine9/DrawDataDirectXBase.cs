/*
 * Holds the state shared by the Direct3D 9 draw data classes: the engine reference, line settings,
 * 16- or 32-bit index data and an engine texture ID. A TextureID of 0 or more means the instance
 * holds a texture reference in the engine. CopyTo adds one reference for each copy that shares the
 * ID, and ClearTextures hands it back through the engine and resets the ID to -1.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;

using RenderingDefinitions = ElvaRo.RenderingDefinitions;
using RenderingEngine = ElvaRo.RenderingEngine;


namespace ElvaRo.RenderingEngine9
{
    internal class DrawDataDirectXBase : RenderingEngine.DrawData
    {
        /// <summary>
        /// Engine reference
        /// </summary>
        internal RenderingEngine9 m_re = null;
        
        /// <summary>
        /// Poly Line width
        /// </summary>
        internal float LineWidth = 1.0f;
        /// <summary>
        /// LinePattern
        /// </summary>
        internal RenderingDefinitions.LinePattern LinePattern = RenderingDefinitions.LinePattern.Solid;
        /// <summary>
        /// Line antialias
        /// </summary>
        internal RenderingDefinitions.LineAntialias LineAntiAliasing = RenderingDefinitions.LineAntialias.None;
        /// <summary>
        /// Poly line color
        /// </summary>
        internal Color LineColor = Color.White;
        /// <summary>
        /// Poly lines index buffer data
        /// </summary>
        internal UInt16[] Indices16;
        /// <summary>
        /// IndexCount reports Indices16 when both are set.
        /// </summary>
        internal UInt32[] Indices32;
        /// <summary>
        /// index count
        /// </summary>
        internal int IndexCount
        {
            get
            {
                if (Indices16 != null)
                    return Indices16.Length;
                else if (Indices32 != null)
                    return Indices32.Length;
                // 0 when neither index array exists.
                return 0;
            }
        } 

        /// <summary>
        /// TextureID is the engine's texture index. 
        /// </summary>
        internal Int32 TextureID = -1;
        /// <summary>
        /// Texture reference 
        /// </summary>
        internal RenderingEngine.TextureUVBase Texture;


        public DrawDataDirectXBase(RenderingEngine9 re)
        {
            m_re = re;
        }
        /// <summary>
        /// Textures are cleared only on an explicit dispose, and before m_re is nulled, because
        /// ClearTextures needs the engine to release the ID; with disposing false the ID is dropped
        /// without an engine call.
        /// </summary>
        protected override void Dispose(Boolean disposing)
        {
            if (disposing)
            {
                ClearTextures();
            }


            m_re = null;
            this.TextureID = -1;
            this.Texture = null;

            base.Dispose(disposing);
        }

        /// <summary>
        /// Used to delete all textures used by this draw data.
        /// </summary>
        public override void DisposeTextures()
        {
            base.DisposeTextures();
            ClearTextures();
        }

        private void ClearTextures()
        {
            // Negative IDs mean no engine texture; without an engine the ID is still reset, so no
            // release is attempted later.
            if (0 <= TextureID)
            {
                if (m_re != null)
                {
                    m_re.DisposeTexture(TextureID);
                }

                this.TextureID = -1;
            }
            
            this.Texture = null;
        }

        /// <summary>
        /// Copies index arrays (skipping empty ones), line settings and the texture into ddCopy;
        /// m_re must be set, since the debug assertion checks it and it is used to add the texture
        /// reference.
        /// </summary>
        internal void CopyTo(DrawDataDirectXBase ddCopy)
        {
            Debug.Assert(m_re != null, "Engine is null in d9 DrawData.CopyTo(..)");

            if (Indices16 != null && Indices16.Length > 0)
            {
                ddCopy.Indices16 = new UInt16[Indices16.Length];
                this.Indices16.CopyTo(ddCopy.Indices16,0);
            }
            if (Indices32 != null && Indices32.Length > 0)
            {
                ddCopy.Indices32 = new UInt32[Indices32.Length];
                this.Indices32.CopyTo(ddCopy.Indices32, 0);
            }

            // The Texture object is shared, not cloned; the engine reference added below lets each
            // instance release the ID on its own.
            ddCopy.Texture = Texture;
            ddCopy.TextureID = TextureID;
            if(0 <= ddCopy.TextureID) m_re.AddReferenceToTexture(ddCopy.TextureID, 1);

            ddCopy.LineWidth = LineWidth;
            ddCopy.LinePattern = LinePattern;
            ddCopy.LinePatternScale = LinePatternScale;
            ddCopy.LineAntiAliasing = LineAntiAliasing;
            ddCopy.LineColor = LineColor;

        }
    }
}
