/*
 * An observable holder for one Axis. Setting Axis notifies bindings through Set, and AxisName
 * reads that axis's Name, so Axis must be set first.
 */
using System.Windows;
using GalaSoft.MvvmLight;
using CyreNia.Messages;
using CyreNia.Model;

namespace CyreNia.ViewModel
{
    public class ProgressMotor : ObservableObject
    {
        private Axis axis;

        public Axis Axis
        {
            get { return axis; }
            set
            {
                Set(ref axis, value);
            }
        }

        public string AxisName
        {
            get { return axis.Name; }
        }
    }
}
