using ElvaRo.WinForms.Charting.TypeConverters;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.Serialization;
using System.Windows.Threading;
using System.Windows;
using System;

namespace ElvaRo.WinForms.Charting.Views.View3D
{
    [Description("User interaction based rotation snapping options for View3D & Camera3D.")]
    public class UserInteractionRotateSnappingOptions : ChartNode
    {
        /// <summary>
        /// Only m_ownerView is excluded from serialization. m_ownerViewTemp carries the same owner
        /// through serialization, and OnDeserialized copies it back.
        /// </summary>
        [NonSerialized]
        internal View3DBase m_ownerView;
        internal View3DBase m_ownerViewTemp;

        protected const bool m_bDefaultSnapEnabled = false;
        protected const double m_dDefaultSnapTolerance = 10;
        protected const SnapAngles m_eDefaultEnabledVertAngles = SnapAngles.a0;

        internal bool m_bSnapEnabled;
        /// <summary>
        /// These field copies are written by OnSnapEnabled and OnSnapTolerance, and by
        /// ClonePrivates.
        /// </summary>
        internal double m_dSnapTolerance = 10;
        /// <summary>
        /// Enabled vertical angles as a flag set, starting with a0. The SnapToVertAngle0 and
        /// SnapToVertAngle45 getters read this field, not their dependency properties.
        /// </summary>
        private SnapAngles m_eEnabledVertAngles = SnapAngles.a0;
        /// <summary>
        /// Cached list of enabled angles in degrees. Null means stale, and GetActiveSnapAngles
        /// rebuilds it.
        /// </summary>
        private List<double> m_lVertAngles;

        #region InternalCaller

        /// <summary>
        /// Values are distinct bits so several angles can be enabled together. A new angle needs
        /// the next free bit (4), a case in GetSnapToVertAngle_deepinvoke, and a property routed
        /// through OnSnapToAngleChanged.
        /// </summary>
        [Flags]
        protected internal enum SnapAngles
        {
            none = 0,
            a0 = 1,
            a45 = 2
        }

        #endregion

        #region Dependency Properties

        /// <summary>
        /// Snapping enabled.
        /// </summary>
        public static readonly DependencyProperty SnapEnabledProperty = DependencyProperty.Register(
            "SnapEnabled",
            typeof(bool), typeof(UserInteractionRotateSnappingOptions),
            new PropertyMetadata(
                m_bDefaultSnapEnabled,
                OnSnapEnabled));

        public static readonly DependencyProperty SnapToleranceProperty = DependencyProperty.Register(
            "SnapTolerance",
            typeof(double), typeof(UserInteractionRotateSnappingOptions),
            new PropertyMetadata(
                m_dDefaultSnapTolerance,
                OnSnapTolerance));



        /// <summary>
        /// Snap to vert angle.
        /// </summary>
        public static readonly DependencyProperty SnapToVertAngle0Property = DependencyProperty.Register(
             "SnapToVertAngle0",
             typeof(bool), typeof(UserInteractionRotateSnappingOptions),
             new PropertyMetadata(
                 true,
                 OnSnapToAngleChanged));

        public static readonly DependencyProperty SnapToVertAngle45Property = DependencyProperty.Register(
             "SnapToVertAngle45",
             typeof(bool), typeof(UserInteractionRotateSnappingOptions),
             new PropertyMetadata(
                 false,
                 OnSnapToAngleChanged));

        #endregion properties

        #region Constructor

        /// <summary>
        /// Leaves both owner fields null. CreateInstanceCore uses this constructor.
        /// </summary>
        public UserInteractionRotateSnappingOptions() { }

        #region -- Description comments --
        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="owner">Must pass owner object, so that in deserialization we know the owner.</param>
        #endregion
        [Description("Constructor.")]
        public UserInteractionRotateSnappingOptions(View3DBase owner) : base(owner)
        {
            // Both owner fields start equal, so serialization has an owner to restore.
            this.m_ownerViewTemp = this.m_ownerView = owner;
        }

        #endregion constructors

        #region Dispose
        /// <summary>
        /// Revert all events and bindings created
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
        }

        #endregion

        #region --- OnDeserialized --- (Tested, OK!)
        /// <summary>
        /// Deserialization override.
        /// </summary>
        /// <param name="context">The serialization context.</param>
        [System.Runtime.Serialization.OnDeserialized]
        protected void OnDeserialized(StreamingContext context)
        {
            // Restores the owner from the serialized copy, because m_ownerView itself is not
            // serialized.
            this.m_ownerView = this.m_ownerViewTemp;
        }
        #endregion

        #region -- VertAngle --


        /// <summary>
        /// Passing none always returns true, since HasFlag(0) is true for every value.
        /// </summary>
        internal bool GetSnapToVertAngle(SnapAngles snapAngle)
        {
            return m_eEnabledVertAngles.HasFlag(snapAngle);
        }
        /// <summary>
        /// enable true sets the bit and false clears it. Clearing the cache forces
        /// GetActiveSnapAngles to rebuild.
        /// </summary>
        internal void SuppressSnapToVertAngle(SnapAngles snapAngle, bool enable)
        {
            if (enable)
            {
                m_eEnabledVertAngles = m_eEnabledVertAngles | snapAngle;
            }
            else
            {
                m_eEnabledVertAngles = m_eEnabledVertAngles & ~snapAngle;
            }
            m_lVertAngles = null;
        }
        /// <summary>
        /// Maps a single flag to its angle in degrees, e.g. a45 gives 45. none or a combined value
        /// gives -1.
        /// </summary>
        private double GetSnapToVertAngle_deepinvoke(SnapAngles snapAngle)
        {
            switch (snapAngle)
            {
                case SnapAngles.a0:
                    return 0;
                case SnapAngles.a45:
                    return 45;
            }
            return -1;
        }
        /// <summary>
        /// Enum.GetValues yields values in ascending order, so the list is sorted: with both flags
        /// set it is [0, 45], and with none set it is empty. Callers receive the cached list
        /// itself.
        /// </summary>
        internal List<double> GetActiveSnapAngles()
        {
            if (m_lVertAngles == null)
            {
                m_lVertAngles = new List<double>();

                foreach (SnapAngles flag in Enum.GetValues(typeof(SnapAngles)))
                {
                    if (flag == SnapAngles.none) continue;

                    if (m_eEnabledVertAngles.HasFlag(flag))
                    {
                        m_lVertAngles.Add(GetSnapToVertAngle_deepinvoke(flag));
                    }
                }
            }
            return m_lVertAngles;
        }

        #endregion Vert angle

        #region --- ToString() ---

        /// <summary>
        /// Information text about the item. Displayed e.g. in Edit ColorBand... Dialog form.
        /// </summary>
        public override string ToString()
        {
            return "";
        }

        #endregion ToString()

        #region Dependency property callbacks

        /// <summary>
        /// The cast with as always succeeds here, because the property is registered with this
        /// class as owner.
        /// </summary>
        private static void OnSnapEnabled(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            UserInteractionRotateSnappingOptions dp = d as UserInteractionRotateSnappingOptions;
            dp.m_bSnapEnabled = (bool)e.NewValue;
        }
        private static void OnSnapTolerance(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            UserInteractionRotateSnappingOptions dp = d as UserInteractionRotateSnappingOptions;
            dp.m_dSnapTolerance = (double)e.NewValue;
        }

        /// <summary>
        /// Both angle properties share this callback and are told apart by registered name. A
        /// renamed or added angle property must get a case here, or it throws.
        /// </summary>
        private static void OnSnapToAngleChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            UserInteractionRotateSnappingOptions dp = d as UserInteractionRotateSnappingOptions;
            bool value = (bool)e.NewValue;
            switch (e.Property.Name)
            {
                case "SnapToVertAngle0":
                    dp.SuppressSnapToVertAngle(SnapAngles.a0, value);
                    break;
                case "SnapToVertAngle45":
                    dp.SuppressSnapToVertAngle(SnapAngles.a45, value);
                    break;
                default:
                    throw new NotImplementedException("Uknown property name. " + e.Property + " must be implemented!");
            }
        }

        #endregion

        #region Dependency properties

        /// <summary>
        /// Defines if the snapping is enabled or not.
        /// </summary>
        [Description("Defines if the snapping is enabled or not.")]
        [DefaultValue("True")]
        public bool SnapEnabled
        {
            get { return (bool)GetValue(SnapEnabledProperty); }
            set { SetValue(SnapEnabledProperty, value); }
        }

        /// <summary>
        /// Tolerance of the snapping in degrees.
        /// </summary>
        [Description("Tolerance of the snapping in degrees.")]
        [DefaultValue(m_dDefaultSnapTolerance)]
        public double SnapTolerance
        {
            get { return (double)GetValue(SnapToleranceProperty); }
            set { SetValue(SnapToleranceProperty, value); }
        }
        /// <summary>
        /// Snap to vertical plane of angle 0 
        /// </summary>
        [Description("Snap to vertical plane of angle 0.")]
        [DefaultValue("fafalselse")]
        public bool SnapToVertAngle0
        {
            get
            {
                return GetSnapToVertAngle(SnapAngles.a0);
            }
            set
            {
                SetValue(SnapToVertAngle0Property, value);
            }
        }
        /// <summary>
        /// Snap to vertical plane of angle 45 
        /// </summary>
        [Description("Snap to vertical plane of angle 45.")]
        [DefaultValue("false")]
        public bool SnapToVertAngle45
        {
            get
            {
                return GetSnapToVertAngle(SnapAngles.a45);
            }
            set { SetValue(SnapToVertAngle45Property, value); }
        }

        #endregion dependency properties

        #region clone



        #endregion clone
    }
}
