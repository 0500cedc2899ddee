/*
 * A Y-axis segment that is shown or hidden through its height. ShowSegment hides it by setting
 * Height to 0 and shows it again by restoring the height given to the constructor.
 */
using ElvaRo.WPF.Charting.Views.ViewXY;

namespace CyreNia.ViewModel
{
    class CreateSegment : YAxisSegment
    {
        private double originalHeight;

        public CreateSegment(ElvaRo.WPF.Charting.Views.ViewXY.AxisLayout al, double height) : base(al)
        {
            originalHeight = height;
        }

        public bool ShowSegment
        {
            get { return !Utilities.AboutEqual(Height, 0); }
            set 
            {
                if (value && Utilities.AboutEqual(Height, 0))
                    Height = originalHeight;
                else if (!value && !Utilities.AboutEqual(Height, 0))
                    Height = 0;
            }
        }
    }
}
