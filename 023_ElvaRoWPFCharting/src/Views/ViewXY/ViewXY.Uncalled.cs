// ViewXY: members that nothing reads or writes: the four border-width fields, moved verbatim
// from ViewXY.cs. Their type xtozs is declared in no part and no file in any part names the fields. Kept out of the build
// (exclude.txt); the README names them as uncalled members on names no part declares.
using System;

namespace ElvaRo.WPF.Charting.Views.ViewXY
{
    public partial class ViewXY : View2D
    {
        [NonSerialized()]
        internal xtozs m_xtozs_topborderwidth, m_xtozs_rightborderwidth, m_xtozs_bottomborderwidth, m_xtozs_leftborderwidth;
    }
}
