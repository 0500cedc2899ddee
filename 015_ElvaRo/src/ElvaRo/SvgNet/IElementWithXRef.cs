/*
 * Elements implementing this expose a settable SvgXRef and a settable Href string.
 */
using System;
using ElvaRo.SvgNet.SvgTypes;

namespace ElvaRo.SvgNet
{
    internal interface IElementWithXRef
    {
        SvgXRef XRef { get; set; }
        String Href { get; set; }
    }
}
