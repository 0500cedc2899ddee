/*
 * Part of a Direct3D 9 rendering engine built on SharpDX that turns chart data into device state
 * and vertex geometry. It reads the device's render target back into an ARGB byte array, loads
 * fixed-function lights and clip planes, and builds filled triangles between foreground and
 * background value bands and polylines with arrow or marker caps. It also rewrites vertex colours
 * of existing meshes and records back-buffer size changes. Several members share state on the
 * engine: the device amtep, the light list amtcn with its counters amtfs and amtft, the flag
 * amteo, and the surface-choice flags read by angei. Static helpers probe Direct3D or Direct3DEx
 * for hardware support and dispose meshes.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using ElvaRo.DirectXInit;
using ElvaRo.RenderingDefinitions;
using ElvaRo.RenderingEngine;
using ElvaRo.WPF.ChartingMVVM;
using SharpDX;
using SharpDX.Direct3D9;
using SharpDX.Mathematics.Interop;
namespace ImageLasting
{
    using ColorRD=ElvaRo.RenderingDefinitions.ColorRD;
    internal partial class tasfn:RenderingEngineBase
    {
        public override byte[] angea(out int width, out int height, out PixelFormat pixelFormat)
        {
            // The outputs start as -1, -1 and None, so a null return leaves the caller with these
            // values instead of a real size.
            width = -1;height = -1;pixelFormat = PixelFormat.None;
            Surface backbuffer = amtep.GetRenderTarget(0);
            if (backbuffer==null)
            {
                // With no render target there is nothing to read back, so the caller gets null and
                // the sentinel outputs.
                return null;
            }
            //convert bytes from surface into byte array
            if (backbuffer.Description.Format!=Format.A8R8G8B8)
            {
                //invalid format
                amwrp(MessageSeverity.Warning, EngineMessageType.InvalidSaveFileFormat,
                    tastd.anfys(17703),tastd.anfys(16935), this, this,
                    DateTime.Now);
                pixelFormat=PixelFormat.None;
                
            }
            // The tasny wrapper around the surface supplies both the reported size and the pixel
            // bytes. Its size becomes width and height, and angii(false) produces the returned
            // array.
            var _info2=new tasny(backbuffer);
            var _si=_info2.angif();
            width = (int) _si.Width;
            height=(int) _si.Height;
            pixelFormat=PixelFormat.ARGB;
            return _info2.angii(false);
        }

        public override tasjl angeb(int option=-1)
        {
            // Uses the same export path as amtjt, with the format fixed to Bmp and the caller's
            // option passed through unchanged.
            return amtjt(ImageFileFormat.Bmp, option);
        }

        public override bool angec()
        {
            // A non-WPF host always reports true. A WPF host reports true only when amwtu is set
            // and m_d3dImageWPF exists. The second m_bIsWPFControl test is redundant, because the
            // left operand has already ruled out the non-WPF case.
            return !m_bIsWPFControl || (m_bIsWPFControl && amwtu && m_d3dImageWPF!=null);
        }
        public override void anged(bool value)
        {
            amteo = value;
        }

        public override void angee(IList<taskd> lights,SharpDX.Vector3 viewerPosition)
        {
            // A null list returns before anything is cleared, so the previous lights, viewer
            // position and counters stay in place.
            if (lights == null) return;
            amtcn.Clear();
            amwrd = viewerPosition;
            // i is both the Direct3D light slot and the position in the list, so the n-th entry
            // always goes into slot n-1.
            int i = 0;
            amtft = 0;
            amtfs = 0;
            foreach (var l in lights)
            {
                Light light=new Light ();
                // amvqd gives the colour as a packed ARGB int, which Color4 splits into float
                // channels.
                light.Ambient=new SharpDX.Color4(l.amvoj.amvqd());
                light.Diffuse = new SharpDX.Color4(l.amvok.amvqd());
                light.Specular = new SharpDX.Color4(l.amvol.amvqd());

                // Only the amvip kind becomes a directional light; every other kind, including
                // amviq, is set up as a point light.
                if (l.amvoi==tasiy.amvip) light.Type = LightType.Directional;
                else light.Type = LightType.Point;

                // When amvon is set, the light follows the viewer by taking viewerPosition as its
                // position.
                if (l.amvon) light.Position = viewerPosition;
                else light.Position = new SharpDX.Vector3 ((float) l.amvoo.X, (float) l.amvoo.Y, (float) l.amvoo.Z);

                // The direction is the target point amvom minus the light position. For example, a
                // target (10,0,0) with the light at the origin gives direction (10,0,0).
                light.Direction = new SharpDX.Vector3((float) l.amvom.X - light.Position.X,
                    (float) l.amvom.Y - light.Position.Y, (float) l.amvom.Z - light.Position.Z);
                light.Falloff = (float) l.amvop;
                // amvoq is converted from degrees to radians. The inner cone angle Theta is half
                // of Phi, so 60 degrees gives Phi of about 1.047 and Theta of about 0.524.
                light.Phi = (float) (l.amvoq*Math.PI/180);
                light.Theta = light.Phi/2;
                light.Range = 5000;
                light.Attenuation0 = (float) l.amvor;
                light.Attenuation1 = (float) l.amvos;
                light.Attenuation2 = (float) l.amvot;
                // Direct3D 9 divides by the sum of the attenuation terms. When all three are zero,
                // the constant term is forced to 1, which gives no falloff with distance.
                if (l.amvor==0 & l.amvos==0 & l.amvot==0)
                {
                    light.Attenuation0 = 1;
                }

                // The light is sent to the device and enabled according to amvoh. A copy is kept
                // in amtcn, in slot order.
                amtep.SetLight(i, ref light);
                amtep.EnableLight(i, l.amvoh);
                amtcn.Add(light);
                i++;
                // amtfs counts amvip lights and amtft counts amviq lights; any other kind is
                // counted in neither.
                switch (l.amvoi)
                {
                    case tasiy.amvip:
                        amtfs++;
                        break;
                    case tasiy.amviq:
                        amtft++;
                        break;
                }
            }
        }

        public override void angef()
        {
            // Turns every light off by calling the shared enable loop with false.
            amthg(false);
        }
        
        private void amthg(bool enable)
        {
            // Only slots 0 to 9 are switched. A light that angee placed at index 10 or higher
            // keeps its enabled state.
            for (int i = 0; i < 10; i++)
            {
                amtep.EnableLight(i, enable);
            }
        }
        public override void angeg(int index, RawVector4 plane)
        {
            // Without a device the plane is silently dropped.
            if (amtep==null)
                return;
            amtep.SetClipPlane(index, plane);
        }
        

        public override void amwca(ref tasog foreground, tasjx[] points, float valueA, float valueB,
            bool inverted, bool whiteOnly, ColorRD foregroundColor, ColorRD backgroundColor, ref tasog background)
        {
            // The old background is released and replaced by an empty tasfk, so it is never left
            // holding stale geometry. The placeholder is released again before the merged result
            // is assigned.
            tasog.amuzh(background);
            background = new tasfk(this);
            // With no points, both outputs end up empty. A single point passes this check, but the
            // loop then runs zero times and both results are merged from empty lists.
            if (points.Length < 1)
            {
                tasog.amuzh(foreground);
                foreground = new tasfk(this);
                return;
            }

            // Each segment adds at most two triangles to each list, so (n-1)*2 is an upper bound
            // on the number of entries.
            List<tasog> _gListFgPairs = new List<tasog>((points.Length - 1)*2);
            List<tasog> _gListBgPairs = new List<tasog>((points.Length - 1)*2);

            // These vertex arrays are refilled for every segment and every call instead of being
            // allocated each time.
            PointFloat[] _p6 = new PointFloat[6];
            PointFloat[] _p3 = new PointFloat[3];
            PointFloat pFgColCross,pBgColCross,pTemp,pCross,pFinalCross;

            int iCnt = points.Length-1;
            int _iFgColorARGB = foregroundColor.amvqd();
            int _iBgColorARGB = backgroundColor.amvqd();
            // whiteOnly paints both bands white, which overrides both colour arguments.
            if (whiteOnly)
            {
                _iFgColorARGB = _iBgColorARGB = ColorRD.White.amvqd();
            }
            for (var i = 0; i < iCnt; i++)
            {
                // For each point, amvmi and amvmh hold the two foreground values and amvmk and
                // amvmj the two background values. Index i is the left end of the segment and i+1
                // the right end.
                float _y0FG = points[i].amvmi;
                float _y1FG = points[i].amvmh;
                float _y0BG = points[i].amvmk;
                float _y1BG = points[i].amvmj;
                float _y2FG = points[i+1].amvmi;
                float _y3FG = points[i+1].amvmh;
                float _y2BG = points[i+1].amvmk;
                float _y3BG = points[i+1].amvmj;

                //if inverted, substitute all the values
                if (inverted)
                {
                    // Inverting swaps the left and right values of each band, so the segment is
                    // evaluated from the other end.
                    float r;
                    r = _y0FG;_y0FG = _y2FG;_y2FG = r;
                    r = _y1FG;_y1FG = _y3FG;_y3FG = r;
                    r = _y0BG;_y0BG = _y2BG;_y2BG = r;
                    r = _y1BG;_y1BG = _y3BG;_y3BG = r;

                }
                //find min and max values in range between x0 and x1,
                float _minValue = _y0BG;
                // The left bounds are the minimum and maximum of all four values at point i (y0BG,
                // y1BG, y0FG, y1FG). The right bounds are the same over y2FG, y3FG, y2BG and y3BG.
                // These bounds, not the raw values, become the vertex heights.
                float _maxValue = _y1BG;
                float _minValue2 = _y2FG;
                float _maxValue2 = _y3FG;
                if (_y1BG < _minValue) _minValue = _y1BG;
                if (_y0FG < _minValue) _minValue = _y0FG;
                if (_y1FG < _minValue) _minValue = _y1FG;
                if (_y0BG > _maxValue) _maxValue = _y0BG;
                if (_y0FG > _maxValue) _maxValue = _y0FG;
                if (_y1FG > _maxValue) _maxValue = _y1FG;

                //find min and max values in range between x2 and x3
                if (_y3BG < _minValue2) _minValue2 = _y3BG;
                if (_y2BG < _minValue2) _minValue2 = _y2BG;
                if (_y3FG < _minValue2) _minValue2 = _y3FG;
                if (_y3BG > _maxValue2) _maxValue2 = _y3BG;
                if (_y2BG > _maxValue2) _maxValue2 = _y2BG;
                if (_y2FG > _maxValue2) _maxValue2 = _y2FG;

                // amvmf is the x position of each point.
                float xFG0 = points[i].amvmf;
                float xFG1 = points[i+1].amvmf;
                //if inverted, substitute
                if (inverted)
                {
                    // When inverted, the x ends swap and each widens by half a unit. For x0=10 and
                    // x1=11, xFG0 becomes 10.5 and xFG1 becomes 10.5, and the next check moves
                    // xFG1 to 11.
                    float r = xFG0;
                    xFG0 = xFG1 - 0.5f;
                    xFG1 = r+0.5f;
                }

                // This keeps each quad at least half a unit wide when both ends share an x
                // position.
                if (xFG1==xFG0) xFG1+=0.5f;

                // These four values are cut to integers (toward zero) only for the comparisons
                // below. For example, 3.7 and 3.2 both become 3 and count as equal. The vertex
                // heights keep the fractional bounds found above.
                _y0FG = (int)_y0FG;
                _y0BG = (int)_y0BG;
                _y2BG = (int)_y2BG;
                _y2FG = (int)_y2FG;

                // The foreground is at or below the background at both ends, so the whole quad
                // from the left bounds to the right bounds becomes two foreground triangles. These
                // share the edge from (x0,min) to (x1,max2).
                if (_y0FG <= _y0BG && _y2FG <= _y2BG)
                {
                    _p6[0].X = xFG0;
                    _p6[0].Y = _minValue;
                    _p6[1].X = xFG0;
                    _p6[1].Y = _maxValue;
                    _p6[2].X = xFG1;
                    _p6[2].Y = _maxValue2;
                    _p6[3].X = xFG0;
                    _p6[3].Y = _minValue;
                    _p6[4].X = xFG1;
                    _p6[4].Y = _maxValue2;
                    _p6[5].X = xFG1;
                    _p6[5].Y = _minValue2;

                    tasog _fgItem = null;
                    amwcb(ref _fgItem, _p6, _iFgColorARGB, false);
                    _gListFgPairs.Add(_fgItem);
                    
                }
                else if (_y0BG < _y0FG && _y2BG < _y2FG)
                {
                    _p6[0].X = xFG0;
                    _p6[0].Y = _minValue;
                    _p6[1].X = xFG0;
                    _p6[1].Y = _maxValue;
                    _p6[2].X = xFG1;
                    _p6[2].Y = _maxValue2;
                    _p6[3].X = xFG0;
                    _p6[3].Y = _minValue;
                    _p6[4].X = xFG1;
                    _p6[4].Y = _maxValue2;
                    _p6[5].X = xFG1;
                    _p6[5].Y = _minValue2;
                    tasog _bgItem = null;
                    amwcb(ref _bgItem, _p6, _iBgColorARGB, false);
                    _gListBgPairs.Add(_bgItem);
                    
                }
                else if(_y0FG < _y0BG && _y2BG < _y2FG)
                {
                    // The bands cross within the segment: the foreground is lower on the left and
                    // the background is lower on the right. The quad's two diagonals are built so
                    // that amwsq can find where they meet.
                    pTemp.X = xFG0;
                    pTemp.Y = _minValue;

                    pBgColCross.X = xFG0;
                    pBgColCross.Y = _maxValue;
                    
                    pCross.X = xFG1;
                    pCross.Y = _minValue2;

                    pFinalCross.X = xFG1;
                    pFinalCross.Y = _maxValue2;

                    //find cross point
                    if (!amwsq(pTemp, pFinalCross, pBgColCross, pCross, out pFgColCross))
                    {
                        float _fHeightAverage = (_minValue + _maxValue + _minValue2 + _maxValue2) / 4f;
                        pFgColCross = new PointFloat(xFG0, _fHeightAverage);
                    }

                    //foreground
                    _p3[0] = pTemp;
                    _p3[1] = pBgColCross;
                    _p3[2] = pFgColCross;

                    tasog _item = null;
                    amwcb(ref _item, _p3, _iFgColorARGB, false);
                    _gListFgPairs.Add(_item);
                    //background
                    _p3[0] = pFgColCross;
                    _p3[1] = pFinalCross;
                    _p3[2] = pCross;

                    _item = null;
                    amwcb(ref _item, _p3, _iBgColorARGB, false);
                    _gListBgPairs.Add(_item);
                }
                else if(_y0FG == _y0BG)
                {
                    pTemp.X = xFG0;
                    pTemp.Y = _minValue;

                    pCross.X = xFG1;
                    pCross.Y = _minValue2;

                    pFinalCross.X = xFG1;
                    pFinalCross.Y = _maxValue2;

                    _p3[0] = pTemp;
                    _p3[1] = pFinalCross;
                    _p3[2] = pCross;
                    if (_y2BG < _y2FG)
                    {
                        tasog _bgItem = null;
                        amwcb(ref _bgItem, _p3, _iBgColorARGB, false);
                        _gListBgPairs.Add(_bgItem);
                    }
                    else
                    {
                        tasog _fgItem = null;
                        amwcb(ref _fgItem, _p3, _iFgColorARGB, false);
                        _gListFgPairs.Add(_fgItem);
                    }
                    
                }
                else if (_y2BG==_y2FG)
                {
                    pTemp.X = xFG0;
                    pTemp.Y = _minValue;
                    pBgColCross.X = xFG0;
                    pBgColCross.Y = _maxValue;
                    pCross.X = xFG1;
                    pCross.Y = _minValue2;
                    _p3[0] = pTemp;
                    _p3[1] = pBgColCross;
                    _p3[2] = pCross;
                    if (_y0FG < _y0BG)
                    {
                        tasog _fgItem = null;
                        amwcb(ref _fgItem, _p3, _iFgColorARGB, false);
                        _gListFgPairs.Add(_fgItem);
                    }
                    else
                    {
                        tasog _bgItem = null;
                        amwcb(ref _bgItem, _p3, _iBgColorARGB, false);
                        _gListBgPairs.Add(_bgItem);
                    }

                }
                else
                {
                    // The remaining ordering is the crossing the other way round. Here the
                    // background is on the left of the crossing point and the foreground on the
                    // right.
                    pTemp.X = xFG0;
                    pTemp.Y = _minValue;

                    pBgColCross.X = xFG0;
                    pBgColCross.Y = _maxValue;
                    
                    pCross.X = xFG1;
                    pCross.Y = _minValue2;

                    pFinalCross.X = xFG1;
                    pFinalCross.Y = _maxValue2;

                    //find cross point
                    bool _positive=amwsq(pTemp, pFinalCross, pBgColCross, pCross, out pFgColCross);
                    tasog _item = null;
                    // When no intersection is found, only one background triangle is emitted for
                    // this segment and the foreground gets nothing.
                    if (_positive)
                    {
                        //background
                        _p3[0] = pTemp;
                        _p3[1] = pBgColCross;
                        _p3[2] = pFgColCross;
                        amwcb(ref _item, _p3, _iBgColorARGB, false);
                        _gListBgPairs.Add(_item);
                        //foreground 
                        
                        _p3[0] = pFgColCross;
                        _p3[1] = pFinalCross;
                        _p3[2] = pCross;
                        _item = null;
                        amwcb(ref _item, _p3, _iFgColorARGB, false);
                        _gListFgPairs.Add(_item);
                    }
                    else
                    {
                        //background
                        
                        _p3[0] = pTemp;
                        _p3[1] = pBgColCross;
                        _p3[2] = pCross;
                        amwcb(ref _item, _p3, _iBgColorARGB, false);
                        _gListBgPairs.Add(_item);
                    }

                }


            }//for i

            tasog.amuzh(background);
            //Merge
            background = amtgs(_gListBgPairs,false,true);
            foreground = amtgs(_gListFgPairs,false,true);
        }

        public override void amwcf(PointFloat[] points, float lineWidth, tasis lineStyle, int styleValue, tasit styleMode, tasiw styleOption,int color,
            tasid startStyle, tasid endStyle, float scale,
            ref tasog line, ref tasog startCap,ref tasog endCap)
        {
            // With fewer than two points there is no direction for the caps, so line, startCap and
            // endCap are left untouched.
            if (points == null || points.Length < 2)
            {
                return;
            }

            // This holds the number of points, not segments, and is used to index the last point.
            int _iSegmentCount = points.Length;
            // These are the line's end vertices. They move in when an arrowhead is drawn, so the
            // stroke ends at the arrow's base instead of running through it.
            PointFloat _p0FinalTemp = points[0];
            PointFloat _pnFinalTemp = points[_iSegmentCount - 1];
            int _iColorLog = color;

            if (startStyle == tasid.amvft || startStyle == tasid.amvfv)
            {
                // The arrow side is three line widths, and pY is the height of an equilateral
                // triangle with that side. For lineWidth 2, the side is 6 and pY is sqrt(36-9),
                // about 5.196.
                float _fSizePX = lineWidth * 3;
                float pY = (float) Math.Sqrt((double) (_fSizePX*_fSizePX - (_fSizePX/2f)*(_fSizePX/2f)));
                PointFloat _I;
                // amwsr finds the point _I at distance pY from the tip along the first segment. If
                // it fails, no arrow is drawn and the first vertex stays where it is.
                if(amwsr(points[0], points[1], pY, out _I))
                {
                    _p0FinalTemp = _I;

                    tasfp[] _trianBufferf=new tasfp[3];

                    // The tip vertex sits exactly on the first point.
                    _trianBufferf[0].amsyz=points[0].X;_trianBufferf[0].amsza=points[0].Y;_trianBufferf[0].amsyu=_iColorLog;

                    float _rot = amwse(points[0].X, points[0].Y, points[1].X, points[1].Y);

                    // The base corners are defined in a local frame at (+side/2, pY) and (-side/2,
                    // pY). They are rotated by the segment angle from amwse, offset by cfPI_Per2,
                    // and moved to the tip.
                    Matrix _m = Matrix.RotationZ(_rot-cfPI_Per2) *
                                Matrix.Translation(_trianBufferf[0].amsyz, _trianBufferf[0].amsza, 0);

                    Vector2 _p=new Vector2();
                    _p.X = _fSizePX / 2;
                    _p.Y = pY;
                    _p = Vector2.TransformCoordinate(_p,_m);

                    _trianBufferf[1].amsyz = _p.X; _trianBufferf[1].amsza = _p.Y; _trianBufferf[1].amsyu = _iColorLog;

                    _p.X = -_fSizePX / 2;
                    _p.Y = pY;
                    _p = Vector2.TransformCoordinate(_p, _m);
                    _trianBufferf[2].amsyz = _p.X; _trianBufferf[2].amsza = _p.Y; _trianBufferf[2].amsyu = _iColorLog;

                    tasfk _trianFl = new tasfk(this);
                    _trianFl.amszx=tasfl.amtbd;

                    // amtca chooses the vertex storage: the raw buffer is kept in amtat, or it is
                    // converted through amtir into amszz.
                    if (amtca)
                    {
                        _trianFl.amtat = _trianBufferf;
                    }
                    else
                    {
                        _trianFl.amszz = amtir(_trianBufferf);
                    }

                    // The amvfv style adds an amvhs marker at the tip, rotated by amwss(-_rot),
                    // and merges it with the filled triangle into one cap.
                    if (startStyle == tasid.amvfv)
                    {
                        //border
                        tasog _marker = null;
                        taskg _pars = new taskg(tasip.amvhs, 1,
                            _fSizePX, color,
                            color, color, color,
                            0, (float) amwss(-_rot), 1f);
                        _pars.amvpn = tasio.amvhf;
                        _pars.amvpo = tasil.amtzx;
                        amwbx(ref _marker, new[] {points[0]}, _pars, false, false, null, PointColoringTarget.Off);
                        startCap=amtgs(new List<tasog>(){_trianFl,_marker}, 0f, false);
                    }
                    else
                    {
                        startCap = _trianFl;
                    }

                }
                
            }
            else if (startStyle == tasid.amvfu)
            {
                // The amvfu style puts an amvfu-shaped marker, three line widths across, on the
                // first point. Unlike the arrow styles, the line is not shortened.
                taskg _pars = new taskg(tasip.amvfu, lineWidth * 3, lineWidth * 3,
                    color,color,color,color,0,0,1);
                _pars.amvpn=tasio.amvhf;
                _pars.amvpo=tasil.amtzx;
                amwbx(ref startCap, new[] {points[0]}, _pars, true, false, null, PointColoringTarget.Off);
            }
            else if (startStyle == tasid.amvfs)
            {
                // The amvfs style does the same with an amvhs-shaped marker.
                taskg _pars = new taskg(tasip.amvhs, lineWidth * 3, lineWidth * 3,
                    color, color, color, color, 0, 0, 1);
                _pars.amvpn = tasio.amvhf;
                _pars.amvpo = tasil.amtzx;
                amwbx(ref startCap, new[] {points[0]}, _pars, true, false, null, PointColoringTarget.Off);
            }

            //last point second enpoint style
            if (endStyle == tasid.amvft || endStyle == tasid.amvfv)
            {
                float _fSizePX = lineWidth * 3;
                float pY = (float)Math.Sqrt((double)(_fSizePX * _fSizePX - (_fSizePX / 2f) * (_fSizePX / 2f)));
                // Only the end cap uses scale. The arrow length is multiplied by it and the width
                // divided by it, so lineWidth 2 with scale 2 gives a length of about 10.39 and a
                // side of 3.
                pY = pY * scale;
                _fSizePX /= scale;
                PointFloat _I;
                // The end arrow is measured from the last point back toward the one before it,
                // mirroring the start cap.
                if (amwsr(points[_iSegmentCount - 1], points[_iSegmentCount - 2],pY, out _I))
                {
                    _pnFinalTemp = _I;

                    tasfp[] _trianBufferf = new tasfp[3];

                    _trianBufferf[0].amsyz = points[_iSegmentCount - 1].X; _trianBufferf[0].amsza = points[_iSegmentCount - 1].Y; _trianBufferf[0].amsyu = _iColorLog;

                    float _rot = amwse(points[_iSegmentCount - 1].X, points[_iSegmentCount - 1].Y,
                        points[_iSegmentCount - 2].X, points[_iSegmentCount - 2].Y);

                    Matrix _m = Matrix.RotationZ(_rot - cfPI_Per2) *
                                Matrix.Translation(_trianBufferf[0].amsyz, _trianBufferf[0].amsza, 0);

                    Vector2 _p = new Vector2();
                    _p.X = _fSizePX / 2;
                    _p.Y = pY;
                    _p = Vector2.TransformCoordinate(_p, _m);

                    _trianBufferf[1].amsyz = _p.X; _trianBufferf[1].amsza = _p.Y; _trianBufferf[1].amsyu = _iColorLog;

                    _p.X = -_fSizePX / 2;
                    _p.Y = pY;
                    _p = Vector2.TransformCoordinate(_p, _m);
                    _trianBufferf[2].amsyz = _p.X; _trianBufferf[2].amsza = _p.Y; _trianBufferf[2].amsyu = _iColorLog;

                    tasfk _trianFl = new tasfk(this);
                    _trianFl.amszx = tasfl.amtbd;

                    if (amtca)
                    {
                        _trianFl.amtat = _trianBufferf;
                    }
                    else
                    {
                        _trianFl.amszz = amtir(_trianBufferf);
                    }

                    if (endStyle == tasid.amvfv)
                    {
                        //border
                        tasog _marker = null;
                        taskg _pars = new taskg(tasip.amvhs, 
                            1, _fSizePX, color,
                            color, color, color,
                           0,  (float) amwss(-_rot)+180f, 1f);
                        _pars.amvpn = tasio.amvhf;
                        _pars.amvpo = tasil.amtzx;
                        amwbx(ref _marker, new[] { points[_iSegmentCount - 1] }, _pars, false, false, null, PointColoringTarget.Off);
                        endCap=amtgs(new List<tasog>(){_trianFl,_marker}, 0f, false);
                    }
                    else
                    {
                        endCap = _trianFl;
                    }

                }

            }
            else if (endStyle == tasid.amvfu)
            {
                // The end marker's size is also divided by scale. For example, lineWidth 2 with
                // scale 2 gives 3.
                float _d = lineWidth * 3/scale;
                taskg _pars = new taskg(tasip.amvfu, _d, _d,
                    color, color, color, color, 0, 0, 1);
                _pars.amvpn = tasio.amvhf;
                _pars.amvpo = tasil.amtzx;
                amwbx(ref endCap, new[] {points[_iSegmentCount - 1]}, _pars, true, false, null, PointColoringTarget.Off);
            }
            else if (endStyle == tasid.amvfs)
            {
                float _d = lineWidth * 3/scale;
                taskg _pars = new taskg(tasip.amvhs, _d, _d,
                    color, color, color, color, 0, 0, 1);
                _pars.amvpn = tasio.amvhf;
                _pars.amvpo = tasil.amtzx;
                amwbx(ref endCap, new[] {points[_iSegmentCount - 1]}, _pars, true, false, null, PointColoringTarget.Off);
            }

            //overall part
            PointFloat[] _segFinalArr = new PointFloat[_iSegmentCount];
            // The body works on a copy, so the caller's array is never changed. Only the first and
            // last entries are swapped for the shortened end points.
            Array.Copy(points, 0, _segFinalArr, 0, _iSegmentCount);
            _segFinalArr[0] = _p0FinalTemp;
            _segFinalArr[_iSegmentCount - 1] = _pnFinalTemp;

            // angbd draws the styled body from the adjusted points. It does this whether or not
            // any cap was produced.
            line= angbd(_segFinalArr, false, lineWidth, lineStyle, styleValue, styleMode, color, styleOption, false, false);

        }

        public override int amthh(object target, ColorRD color)
        {
            // A single tasfj is recoloured directly. The result is the first vertex's colour
            // before the change, or 0 when it has no vertices.
            if (target is tasfj)
            {
                tasfj _mesh=target as tasfj;
                int iIdx = 0;

                amthh(ref color, _mesh, ref iIdx);
                return iIdx;
                
            }
            if (target is tasol)
            {
                tasol _op=target as tasol;
                int iIdx = 0;
                // A tasol is followed as a chain through amwpt, and each mesh in it is recoloured.
                // If a node has no tasfj yet, angcc is called on it first, then amuxh is read
                // again.
                while (_op!=null)
                {
                    tasfj _mesh=(_op.amuxh) as tasfj;
                    if (_mesh == null)
                    {
                        angcc(_op);
                        _mesh=(_op.amuxh) as tasfj;
                    }

                    amthh(ref color, _mesh, ref iIdx);

                    _op = _op.amwpt;
                }
                // iIdx is overwritten by every mesh that has vertices, so the result is the old
                // first-vertex colour of the last such mesh in the chain.
                return iIdx;
            }
            

            // Any other target type, including null, returns -1 and changes nothing.
            return -1;
        }

        private static void amthh(ref ColorRD color, tasfj mesh, ref int previousColor)
        {
            var localMesh = mesh;
            var argb = color.amvqd();
            if (localMesh != null)
            {
                // The mesh's amszo colour is set as well as the vertex colours, so both agree
                // after the call.
                localMesh.amszo = System.Drawing.Color.FromArgb(argb);
                // amszy takes priority; amszz is rewritten only when amszy is null or empty. Only
                // the first vertex's old colour is reported back.
                if (localMesh.amszy != null && localMesh.amszy.Length !=0)
                {
                    previousColor = localMesh.amszy[0].amsyu;
                    // tasei.amsvv supplies the ParallelOptions. Each iteration writes only its own
                    // element, so the parallel loop does not write the same entry twice.
                    Parallel.For(0,
                                 localMesh.amszy.Length, tasei.amsvv, i =>
                        {
                            localMesh.amszy[i].amsyu = argb;
                        }); //for i
                }
                else if (localMesh.amszz != null && localMesh.amszz.Length != 0)
                {
                    previousColor = localMesh.amszz[0].amsyu;
                    Parallel.For(0,
                           localMesh.amszz.Length, tasei.amsvv, i =>
                        {
                            localMesh.amszz[i].amsyu = argb;
                        }); //for i
                }
            }
        }

        /// <summary>
        /// This is the sequential counterpart for tasfk meshes: amtat takes priority over amszz. It
        /// returns the first vertex's old colour, or 0 for a non-tasfk item or one with no
        /// vertices.
        /// </summary>
        public override int angeh(tasog item,int color)
        {
            tasfk _mesh=item as tasfk;
            if (_mesh == null) return 0;

            int iIdx = 0;

            if (_mesh.amtat != null && _mesh.amtat.Length !=0)
            {
                iIdx = _mesh.amtat[0].amsyu;
                for (int i = 0; i < _mesh.amtat.Length; i++)
                {
                    _mesh.amtat[i].amsyu = color;
                }
            }
            else if (_mesh.amszz!=null && _mesh.amszz.Length !=0)
            {
                iIdx = _mesh.amszz[0].amsyu;
                for (int i = 0; i < _mesh.amszz.Length; i++)
                {
                    _mesh.amszz[i].amsyu = color;
                }
            }

            return iIdx;
        }
        public override int angei()
        {
            // The surface is chosen in priority order: the save surface amtel, then the auxiliary
            // surface amtej, then a cached render target for WPF. The selection is wrapped in
            // tasfv and passed to amwre.amwny.
            if (m_bUseSaveSurface)
            {
                return amwre.amwny(new tasfv(amtel), true);
            }
            else if (m_bUseAuxSurface)
            {
                return amwre. amwny (new tasfv(amtej), true);
            }
            else if (m_bIsWPFControl)
            {
                // In WPF mode the render target is cached in amtfi and fetched again only when
                // amtfi is missing or disposed. When the cache is still live, control falls
                // through to the final line, which asks the device again.
                if (amtfi == null || amtfi.IsDisposed)
                {
                    amtfi = amtep.GetRenderTarget(0);
                    return amwre. amwny (new tasfv(amtfi), true);
                    
                }
            }
            return amwre. amwny (new tasfv(amtep.GetRenderTarget(0)), true);
        }
        public override void angej(int width,int height)
        {
            // amteo is set only when the size really changes. Resizing 800x600 to 800x600 clears
            // it, while going to 1024x600 sets it.
            amteo = m_iBackBufferW != width || m_iBackBufferH != height;
            m_iBackBufferW = width;
            m_iBackBufferH = height;
            
            if (m_bIsWPFControl)
            {
                // In WPF mode this turns on the save surface that angei checks first; angek turns
                // it off again.
                m_bUseSaveSurface = true;
            }
        }

        public override void angek(int width,int height)
        {
            amteo = m_iBackBufferW != width || m_iBackBufferH != height;
            m_iBackBufferW = width;
            m_iBackBufferH = height;
            
            if (m_bIsWPFControl)
            {
                m_bUseSaveSurface = false;
            }
        }
        
        public override bool angel()
        {
            // True only for a hardware device, not for reference or software types.
            return amtcb == SharpDX.Direct3D9.DeviceType.Hardware;
        }
        
        public override bool angem()
        {
            return amtdg == true;
        }
        
        public override bool angen()
        {
            return amtcc == true;
        }
        

        public static bool amthi(bool useEx)
        {
            // A zero window handle skips the per-monitor adapter search, so adapter 0 is probed
            // with a Direct3D object created and disposed just for this check.
            return amthi(new IntPtr(0), useEx, null);
        }
        
        private static Direct3D amthj(bool useEx, tasfn engine = null)
        {
            Direct3DEx d3dex = null;
            Direct3D d3d = null;
            if (useEx)
            {
                // Direct3DEx is tried first when asked for. Its success or failure is recorded on
                // the engine when one is given; failure also clears amteg.
                try
                {
                    d3dex = new Direct3DEx();
                    if (engine != null)
                    {
                        engine.amteq = true;
                    }
                    
                }
                catch (Exception)
                {
                    if (engine != null)
                    {
                        engine.amteq = false;
                        engine.amteg = false;
                    }
                    
                    
                }
            }
            // Direct3DEx derives from Direct3D, so it is returned as the base type. Otherwise
            // plain Direct3D is tried, and the result is null if that also fails.
            if (d3dex != null)
            {
                d3d = d3dex;
            }
            if (d3d == null)
            {
                try
                {
                    d3d = new Direct3D();
                }
                catch
                {
                }
            }

            return d3d;
        }
        private static bool amthi(IntPtr windowHandle, bool useEx, Direct3D direct3D = null)
        {
            bool shouldDispose = false;
            // A Direct3D object created here is also disposed here; one passed in by the caller is
            // left for the caller to release.
            if (direct3D == null)
            {
                direct3D = amthj(useEx);
                shouldDispose = true;
                
            }
            if (direct3D == null)
            {
                return false;
            }

            // Get the selected adapter
            int adapter = 0;
            DisplayMode mode;

            try
            {
                // The adapter search runs only with a real window and more than one adapter. Any
                // exception keeps adapter 0.
                if(windowHandle.ToInt64()!=0 && 1 < direct3D.AdapterCount)
                {
                    IntPtr monitorFromWindow = amwrr(windowHandle, 2u);
                    for (int i = 0; i < direct3D.AdapterCount; i++)
                    {
                        if (monitorFromWindow == direct3D.Adapters[i].Monitor)
                        {
                            adapter = i;
                            break;
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
            mode = direct3D.GetAdapterDisplayMode(adapter);

            // Check that hardware rasterization is available with alpha blended adapter format.
            bool _result = direct3D.CheckDeviceType(adapter, SharpDX.Direct3D9.DeviceType.Hardware, mode.Format, Format.A8R8G8B8, true);
            if (shouldDispose)
            {
                direct3D.Dispose();
            }
            return _result;
        }
        
        public override void amwbi(ColorRD color, int stencil=0)
        {
            if (amtep == null) return;
            var rawColor = new SharpDX.Mathematics.Interop.RawColorBGRA
                   {
                       A = color.A,
                       B = color.B,
                       G = color.G,
                       R = color.R
                   };
            // Only the stencil buffer is cleared, to the given stencil value. With
            // ClearFlags.Stencil, the colour and depth arguments leave the render target and depth
            // buffer unchanged.
            amtep.Clear(ClearFlags.Stencil, rawColor, 1.0f, stencil);
        }

        public override void angeo(int vendorId)
        {
            m_iRemoteDeskTopVendorId = vendorId;
        }

        public override void angep()
        {
            
        }
        
        public override void angeq()
        {
            
            
        }

        public static void amthk(object item)
        {
            // tasfk, tasfj and Direct3D meshes are disposed directly. Lists are walked
            // recursively, so nested lists of meshes are handled too. Null and any other type are
            // ignored.
            tasfk mesh = item as tasfk;
            tasfj mesh3 = item as tasfj;

            if (mesh != null)
            {
                mesh.Dispose();
            }
            else if (mesh3 != null)
            {
                mesh3.Dispose();
            }
            else if (item is SharpDX.Direct3D9.Mesh)
            {
                (item as SharpDX.Direct3D9.Mesh).Dispose();
            }
            else if (item is System.Collections.IList)
            {
                foreach (object objItem in item as System.Collections.IList)
                {
                    amthk(objItem);
                }
            }
        }



    }
}
