/*
 * Holds the saved settings of one motion axis and keeps the derived values consistent as they are
 * edited in a property grid. Gearing and units are kept in two forms: the stored gearRatio and
 * unitsPerGearRev, and the four turn counts gearMotorTurns, gearOutputTurns, unitTurns and
 * unitAmount. The setters of the turn counts, GearEnabled and InvertDirection call Recalculate,
 * which rewrites the two stored values and then positionMultiple. The signed analogPositionControl
 * and the controllerInvert flag are kept in step by their setters, and the allowed range is
 * checked again whenever the multiple or the unit name changes. After data-contract
 * deserialization, missing turn counts are rebuilt from the stored ratios before the loaded range
 * is validated.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Runtime.Serialization;
using CyreNia.Localization;
using CyreNia.Properties;
using System.Diagnostics.CodeAnalysis;
using CoolMuscle.Joysticks;
using Xceed.Wpf.Toolkit.PropertyGrid.Attributes;

namespace CyreNia.Model
{
    /// <summary>
    ///     Represents the properties of an axis
    /// </summary>
    [DataContract(Namespace = "")]
    public class AxisProperties: ObservableObject, IEquatable<AxisProperties>
    {
        #region Static Fields and Constants

        /// <summary>
        ///     The largest range that's practical to send to the controller with the default 
        ///     configuration.
        /// </summary>
        public const double MaxControllerTurns = 327.67;

        /// <summary>
        ///     The largest range for analog control.
        /// </summary>
        public const double MaxAnalogTurns = 0.65534;

        #endregion

        #region Instance Fields

        #region Persisted

        /// <summary>
        /// Signed controller position range; a negative value marks an inverted controller, and the
        /// AnalogPositionControl setter mirrors that sign into controllerInvert.
        /// </summary>
        [DataMember]
        private double analogPositionControl;

        [DataMember]
        private double analogSpeedControl;

        [DataMember]
        private double maxSpeed;

        [DataMember]
        private double maxTorque;

        /// <summary>
        /// Derived by CalculatePositionMultiple as 50000 × gearRatio × unitsPerGearRev, negated
        /// when invertDirection is set; MotorRevsPerUnit divides it back by 50000.
        /// </summary>
        [DataMember]
        private double positionMultiple;

        /// <summary>
        ///     Ratio of motor turns to gear output shaft turns.
        /// </summary>
        [DataMember]
        private double gearRatio;

        /// <summary>
        ///     Number of units per revolution of the gear output shaft.
        /// </summary>
        [DataMember]
        private double unitsPerGearRev;

        [DataMember]
        private string unitName;

        [DataMember]
        private JoystickAxis joystickAxis;

        /// <summary>
        /// Live joystick reading; it has no DataMember attribute, so it is neither written to nor
        /// read from saved files.
        /// </summary>
        private int joystickValue;

        [DataMember]
        private int k39Filter;

        // local fields
        [DataMember(IsRequired = false)]
        private bool gearEnabled;

        /// <summary>
        /// These members are optional in the contract so files saved without them still load; they
        /// then keep zero or false, and FillGearingFromRatios rebuilds them.
        /// </summary>
        [DataMember(IsRequired = false)]
        private double gearMotorTurns;

        [DataMember(IsRequired = false)]
        private double gearOutputTurns;

        [DataMember(IsRequired = false)]
        private double unitTurns;

        [DataMember(IsRequired = false)]
        private double unitAmount;

        [DataMember(IsRequired = false)]
        private bool invertDirection;

        /// <summary>
        /// Persisted on its own because a zero analogPositionControl has no sign, so only this flag
        /// can remember an inverted direction.
        /// </summary>
        [DataMember(IsRequired = false)]
        private bool controllerInvert;

        #endregion

        #endregion

        #region Instance Constructors

        /// <summary>
        /// With a source instance, every field is copied through its public getter, including the
        /// unpersisted joystick value. Without one, defaults come from application settings, and
        /// the turn counts are chosen so that unitTurns / unitAmount equals unitsPerGearRev. Fields
        /// are written directly, so Recalculate does not run, no change events fire, and
        /// positionMultiple is taken from settings as it is.
        /// </summary>
        public AxisProperties(AxisProperties axisProperties = null)
        {
            if (axisProperties != null)
            {
                gearEnabled 				 = axisProperties.GearEnabled;
                invertDirection				 = axisProperties.InvertDirection;
                controllerInvert			 = axisProperties.ControllerInvert;
                gearMotorTurns			     = axisProperties.GearMotorTurns;
                gearOutputTurns				 = axisProperties.GearOutputTurns;
                unitTurns					 = axisProperties.UnitTurns;
                unitAmount					 = axisProperties.UnitAmount;
                maxSpeed					 = axisProperties.MaxSpeed;
                maxTorque					 = axisProperties.MaxTorque;
                positionMultiple			 = axisProperties.PositionMultiple;
                unitName					 = axisProperties.UnitName;
                gearRatio					 = axisProperties.GearRatio;
                unitsPerGearRev				 = axisProperties.UnitsPerGearRev;
                analogPositionControl		 = axisProperties.AnalogPositionControl;
                analogSpeedControl			 = axisProperties.AnalogSpeedControl;
                joystickAxis				 = axisProperties.JoystickAxis;
                k39Filter					 = axisProperties.K39Filter;
                joystickValue				 = axisProperties.JoystickValue;
            }
            else
            {
                maxSpeed				     = Settings.Default.AxisMaxSpeed;
                maxTorque				     = Settings.Default.AxisMaxTorque;
                positionMultiple			 = Settings.Default.AxisPositionMultiple;
                unitName					 = Settings.Default.AxisUnitName;
                gearRatio					 = Settings.Default.AxisGearRatio;
                unitsPerGearRev				 = Settings.Default.AxisUnitsPerGearRev;
                analogPositionControl        = Settings.Default.AxisAnalogPositionControl;
                analogSpeedControl           = Settings.Default.AxisAnalogSpeedControl;
                k39Filter                    = Settings.Default.K39Filter;

                gearEnabled                  = false;
                gearMotorTurns               = 1;
                gearOutputTurns              = 1;
                unitTurns                    = 1;
                // Example: unitsPerGearRev 4 gives unitAmount 0.25, and 1 / 0.25 restores 4; a
                // zero or negative setting falls back to 1, so both unit counts stay positive for
                // Recalculate's guard.
                unitAmount                   = unitsPerGearRev > 0 ? 1 / unitsPerGearRev : 1;
            }
        }

        #endregion

        #region Instance Properties

        /// <summary>
        /// Runs after the serializer has filled the persisted fields. It first fills gaps in the
        /// gearing fields, then checks the loaded range against the limit derived from the loaded
        /// positionMultiple.
        /// </summary>
        [OnDeserialized]
        void OnDeserialized(StreamingContext context)
        {
            // if deserializing an old axis file without the newer gearing fields,
            // fill those in with the older fields
            FillGearingFromRatios();
           
            // Validate the position range of the loaded profile.
            Validate(ControllerPositionRange, nameof(ControllerPositionRange));
        }

        /// <summary>
        /// Treats any non-positive turn count as missing. Gear counts are rebuilt as |gearRatio| :
        /// 1 and unit counts as 1 : 1/|unitsPerGearRev|. Example: gearRatio -3 and unitsPerGearRev
        /// 4 give gearMotorTurns 3, gearOutputTurns 1, gearEnabled true, unitTurns 1 and unitAmount
        /// 0.25. Fields are written directly, so Recalculate does not run and gearRatio,
        /// unitsPerGearRev and positionMultiple keep their loaded values.
        /// </summary>
        void FillGearingFromRatios()
        {
            // Captured before the two repairs below overwrite the fields, so the direction is
            // inferred only when at least one count was missing.
            var wereFieldsEmpty = gearMotorTurns <= 0 ||
                                  gearOutputTurns <= 0 ||
                                  unitTurns <= 0 ||
                                  unitAmount <= 0;
            
            if (gearMotorTurns <= 0 || gearOutputTurns <= 0)
            {
                gearMotorTurns = gearRatio != 0 ? Math.Abs(gearRatio) : 1;
                gearOutputTurns = 1;
                gearEnabled = !Utilities.AboutEqual(gearMotorTurns, 1);
            }

            if (unitTurns <= 0 || unitAmount <= 0)
            {
                unitTurns = 1;
                unitAmount = unitsPerGearRev != 0 ? 1 / Math.Abs(unitsPerGearRev) : 1;
            }

            if (wereFieldsEmpty)
            {
                // Math.Abs above drops the sign of the ratios, so the direction is taken from the
                // sign of the loaded positionMultiple instead.
                invertDirection = positionMultiple < 0;
            }
            
            // Set the controllerInvert parameter if analogPositionControl is less than 0.
            if (analogPositionControl < 0)
            {
                // A non-negative range leaves the loaded flag alone, so an inversion saved
                // together with a zero range is kept.
                controllerInvert = true;
            }
        }

        #region Common
        [PropertyOrder(1)]
        [DisplayName("Units")]
        [Description("How the units should be displayed")]
        public string UnitName
        {
            get { return unitName; }

            set
            {
                // The derived unit labels have no setter of their own, so their changes are
                // announced here. The range is checked again because the range error message
                // embeds UnitName.
                Set(ref unitName, value);
                RaisePropertyChanged(nameof(PositionUnitsName));
                RaisePropertyChanged(nameof(SpeedUnitsName));
                RevalidatePositionRange();
            }
        }

        [PropertyOrder(2)]
        [ReadOnly(true)]
        [LocalizedDisplay(nameof(Localization.PropertyStrings.AxisPropertiesPropertyPositionMultipleDisplay))]
        [LocalizedDescription(nameof(Localization.PropertyStrings.AxisPropertiesPropertyPositionMultipleDescription))]
        public double PositionMultiple
        {
            get { return positionMultiple; }

            set
            {
                // Normally written by CalculatePositionMultiple; setting it directly does not
                // change any gear or unit field.
                Set(ref positionMultiple, value);
            }
        }

        [PropertyOrder(3)]
        [ReadOnly(true)]
        [DisplayName("Motor Resolution")]
        [Description("The motor resolution which is 50000 pulses per revolution")]
        public int PulsesPerRev { get { return 50000; } }

        /// <summary>
        /// The getter returns the stored ratio. The setter instead writes a value:1 gear through
        /// the turn properties, and each assignment runs Recalculate, which rebuilds gearRatio. A
        /// value about equal to 1 disables gearing and yields ratio 1. A non-positive value fails
        /// Recalculate's guard and is never stored as the ratio.
        /// </summary>
        [PropertyOrder(4)]
        [DisplayName("Gear Ratio")]
        [Description("Enter the gear ratio used on the system. If no gear is preset use the value 1")]
        public double GearRatio { get { return gearRatio; }
            set {
                // Example: with gearOutputTurns 2 and gearing on, setting 3 first yields ratio
                // 1.5, then 3 once the output count is reset to 1, and GearEnabled stays true.
                GearMotorTurns = value;
                GearOutputTurns = 1;
                GearEnabled = !Utilities.AboutEqual(value, 1);
            }
        }

        /// <summary>
        /// Stored as the ratio unitTurns / unitAmount, so setting 5 becomes 5 turns per 1 unit. A
        /// non-positive value is rejected by Recalculate and leaves unitsPerGearRev unchanged.
        /// </summary>
        [PropertyOrder(5)]
        [DisplayName("Gear revs per unit")]
        [Description("Set the number of gear revolutions per unit")]
        public double UnitsPerGearRev { get { return unitsPerGearRev; }
            set
            {
                UnitTurns = value;
                UnitAmount = 1;
            }
        }

        /// <summary>
        ///     Gets or sets the distance traveled per one turn of the motor and gear in the set unit.
        /// </summary>
        [Browsable(false)]
        public double TravelPerRev
        {
            // Inverse of unitsPerGearRev, rounded to nine decimals to hide floating-point noise: 4
            // gives 0.25 and 3 gives 0.333333333. Zero returns 0 instead of dividing.
            get { return unitsPerGearRev != 0 ? Math.Round((1 / unitsPerGearRev), 9) : 0; }

            set
            {
                Validate(value, nameof(TravelPerRev));
                // The value goes to Validate first so an error can be reported, but only positive
                // travel is applied. Setting 0.25 stores 1 turn per 0.25 units, which gives
                // unitsPerGearRev 4.
                if (value <= 0) return;

                UnitTurns = 1;
                UnitAmount = value;
            }
        }

        /// <summary>
        ///     Gets or sets a value indicating whether to invert the direction of controller movement.
        /// </summary>
        [Browsable(false)]
        public bool InvertDirection
        {
            get { return invertDirection; }
            set
            {
                Set(ref invertDirection, value);
                // Recalculate negates positionMultiple while this flag is set.
                Recalculate();
            }
        }

        /// <summary>
        ///     Gets or sets a value indicating whether to use gear ratio.
        /// </summary>
        [Browsable(false)]
        public bool GearEnabled
        {
            get { return gearEnabled; }
            set
            {
                Set(ref gearEnabled, value);
                // Turning gearing off makes Recalculate use ratio 1 but keeps the turn counts, so
                // turning it back on restores the earlier ratio.
                Recalculate();
            }
        }

        /// <summary>
        ///     The number of turns of the motor for a given ratio.
        /// </summary>
        [Browsable(false)]
        public double GearMotorTurns
        {
            get { return gearMotorTurns; }
            set
            {
                Set(ref gearMotorTurns, value);
                // While gearing is enabled, Recalculate ignores the change until both gear counts
                // are positive, so gearRatio keeps its previous value in the meantime.
                Recalculate();
            }
        }
        
        /// <summary>
        ///     The number of turns of the output shaft for a given ratio.
        /// </summary>
        [Browsable(false)]
        public double GearOutputTurns
        {
            get { return gearOutputTurns; }
            set
            {
                Set(ref gearOutputTurns, value);
                Recalculate();
            }
        }

        /// <summary>
        ///     The number of gear turns required for a given number of units.
        /// </summary>
        [Browsable(false)]
        public double UnitTurns
        {
            get { return unitTurns; }
            set
            {
                Set(ref unitTurns, value);
                // A non-positive unit count makes Recalculate return early, so no derived value
                // changes until both unit counts are positive.
                Recalculate();
            }
        }
        
        /// <summary>
        ///     The number of units traveled while the gear turns the given number of times.
        /// </summary>
        [Browsable(false)]
        public double UnitAmount
        {
            get { return unitAmount; }
            set
            {
                Set(ref unitAmount, value);
                Recalculate();
            }
        }

        /// <summary>
        /// Reverses the multiple using the same 50000 pulses per revolution as PulsesPerRev; a
        /// multiple of 600000 gives 12. The sign from invertDirection is kept here and dropped by
        /// MotorTurnsPerUnit.
        /// </summary>
        [Browsable(false)]
        public double MotorRevsPerUnit { get { return positionMultiple / 50000; } }

        [Browsable(false)]
        public double MotorTurnsPerUnit { get { return Math.Abs(MotorRevsPerUnit); } }

        /// <summary>
        ///     Gets the position user's unit name
        /// </summary>
        [Browsable(false)]
        public string PositionUnitsName { get { return UnitName + " per rev";  } }

        /// <summary>
        ///     Gets the speed user's unit name
        /// </summary>
        [Browsable(false)]
        public string SpeedUnitsName { get { return UnitName + " per rev/s"; } }

        /// <summary>
        ///     Gets or sets the axis's maximum speed.
        /// </summary>
        [Browsable(false)]
        [PropertyOrder(20)]
        [LocalizedDisplay(nameof(Localization.PropertyStrings.AxisPropertiesPropertyMaxSpeedDisplay))]
        [LocalizedDescription(nameof(Localization.PropertyStrings.AxisPropertiesPropertyMaxSpeedDescription))]
        public double MaxSpeed
        {
            get { return maxSpeed; }
            set
            {
                Set(ref maxSpeed, value);
            }
        }

        /// <summary>
        ///     Gets or sets the axis's maximum torque.
        /// </summary>
        [Browsable(false)]
        [PropertyOrder(30)]
        [LocalizedDisplay(nameof(Localization.PropertyStrings.AxisPropertiesPropertyMaxTorqueDisplay))]
        [LocalizedDescription(nameof(Localization.PropertyStrings.AxisPropertiesPropertyMaxTorqueDescription))]
        public double MaxTorque
        {
            get { return maxTorque; }
            set
            {
                Set(ref maxTorque, value);
            }
        }
        #endregion
        #region Controller
        [PropertyOrder(40)]
        [LocalizedDisplay(nameof(Localization.PropertyStrings.AxisPropertiesPropertyAnalogPositionControlDisplay))]
        [LocalizedDescription(nameof(Localization.PropertyStrings.AxisPropertiesPropertyAnalogPositionControlDescription))]
        public double AnalogPositionControl
        {
            get { return analogPositionControl; }
            set
            {
                // Makes sure ControllerInvert is kept up to date when the range is negative.
                if (value < 0) controllerInvert = true;
                else if (value > 0) controllerInvert = false;
                // Zero leaves controllerInvert as it was. The listed names are announced together
                // with this property; ControllerInvert is among them because its field was changed
                // directly above.
                Set(ref analogPositionControl, value, new[] { nameof(ControllerPosition), nameof(ControllerSpeed),
                    nameof(ControllerPositionRange), nameof(ControllerInvert) });
            }
        }

        /// <summary>
        ///     When finding the controller multiple we need to remove the inverted controller flag
        ///     in the multiple calculation. Otherwise we'll get confusing results.
        /// </summary>
        [Browsable(false)]
        public double ControllerPositionRange
        {
            // Magnitude only, so limits and validation ignore the inversion sign.
            get { return Math.Abs(analogPositionControl); }
            set
            {
                Validate(value, nameof(ControllerPositionRange));
                // The flag is captured before the assignment and written back after it, so the
                // direction chosen through ControllerInvert survives any change of magnitude,
                // including a change to zero.
                bool inverted = controllerInvert;
                AnalogPositionControl = inverted ? -Math.Abs(value) : Math.Abs(value);
                controllerInvert = inverted;
            }
        }

        /// <summary>
        ///     Gets or sets a value indicating whether the controller direction is inverted.
        /// </summary>
        [Browsable(false)]
        public bool ControllerInvert
        {
            get { return controllerInvert; }
            set
            {
                // The flag is written before the signed value so that the new sign and the flag
                // agree; with a zero range only the flag records the inversion. ControllerSpeed is
                // raised separately because it reads the flag rather than the sign.
                controllerInvert = value;
                var absControlRange = Math.Abs(analogPositionControl);
                Set(nameof(AnalogPositionControl), ref analogPositionControl,
                    value ? -absControlRange : absControlRange, new[] { nameof(ControllerPosition),
                    nameof(ControllerPositionRange) });
                RaisePropertyChanged(nameof(ControllerInvert));
                RaisePropertyChanged(nameof(ControllerSpeed));
            }
        }

        /// <returns>
        ///     The multiple based on the maximum controller position range
        /// </returns>
        public double PositionRangeMax(bool analog)
        {
            // Divides the turn limit by motor turns per unit to express it in user units. With 12
            // turns per unit, the controller limit is 327.67 / 12 ≈ 27.306 and the analog limit is
            // 0.65534 / 12 ≈ 0.0546. A zero multiple returns the raw limit.
            var rangeMax = analog ? MaxAnalogTurns : MaxControllerTurns;
            var multipleAbs = MotorTurnsPerUnit;
            return multipleAbs > 0 ? rangeMax / multipleAbs : rangeMax;
        }

        /// <summary>
        ///     The largest range of motion for axis with the current settings.
        /// </summary>
        [Browsable(false)]
        public double ControllerPositionRangeMax { get { return PositionRangeMax(false); } }

        /// <summary>
        /// Checks the magnitude of the current range against the analog or the controller limit;
        /// null means the range fits.
        /// </summary>
        public string PositionRangeError(bool analog)
        {
            return RangeError(Math.Abs(analogPositionControl), analog);
        }
        
        /// <summary>
        /// Returns null when the range fits. Otherwise it builds a message from the maximum in user
        /// units, the unit name and the turn limit that produced that maximum.
        /// </summary>
        string RangeError(double range, bool analog)
        {
            double max = PositionRangeMax(analog);
            
            // Some extra leeway here to prevent rounding errors at the outer edges of the range. 
            if (range <= max * (1.0 + 1e-9)) return null;

            string format = ErrorStrings.PositionRangeTooLarge;
            return string.Format(format, max, UnitName, analog ? MaxAnalogTurns : MaxControllerTurns);
        }
        
        /// <summary>
        /// Override of the base check. Non-numeric values, and negative values when unsigned, go to
        /// the base implementation. Anything else is checked by magnitude against the controller
        /// limit, not the analog one.
        /// </summary>
        protected override string PositionRangeError(object o, bool signed)
        {
            if (!(o is double || o is int)) return base.PositionRangeError(o, signed);

            var range = Convert.ToDouble(o);
            if (!signed && range < 0) return base.PositionRangeError(o, false);
            return RangeError(Math.Abs(range), false); 
        }

        [PropertyOrder(50)]
        [Range(1, 4000)]
        [LocalizedDisplay(nameof(Localization.PropertyStrings.AxisPropertiesPropertyAnalogSpeedControlDisplay))]
        [LocalizedDescription(nameof(Localization.PropertyStrings.AxisPropertiesPropertyAnalogSpeedControlDescription))]
        public double AnalogSpeedControl
        {
            get { return analogSpeedControl; }
            set
            {
                // ControllerSpeed is the only derived value that reads this field, so it is the
                // only extra property announced.
                Set(ref analogSpeedControl, value, new[] { nameof(ControllerSpeed) });
            }
        }

        [PropertyOrder(60)]
        [LocalizedDisplay(nameof(Localization.PropertyStrings.AxisPropertyJoystickAxisDisplay))]
        [LocalizedDescription(nameof(Localization.PropertyStrings.AxisPropertyJoystickAxisDescription))]
        public JoystickAxis JoystickAxis
        {
            get { return joystickAxis; }
            set
            {
                Set(ref joystickAxis, value);
            }
        }

        [ReadOnly(true)]
        [PropertyOrder(70)]
        [DisplayName("Controller Axis Value")]
        [Description("Shows the current controller axis value")]
        
        public int JoystickValue
        {
            get { return joystickValue; }

            set
            {
                // The reading drives all four joystick-derived outputs, so each of them is
                // announced with it.
                Set(ref joystickValue, value, new[] { nameof(ControllerPosition), nameof(ControllerSpeed), 
                    nameof(ControllerNegative), nameof(ControllerPositive) });
            }
        }

        /// <summary>
        ///     The full-scale joystick axis value.
        /// </summary>
        [Browsable(false)]
        public int ControllerFullScale => 32767;

        /// <summary>
        ///     The commanded position offset in revolutions based on the analog value of the joystick.
        /// </summary>
        [Browsable(false)]
        public double ControllerPosition { get { return ControllerFraction * analogPositionControl / 2; } }

        /// <summary>
        ///     The commanded speed in revolutions per second based on the analog value of the joystick.
        /// </summary>
        [Browsable(false)]
        public double ControllerSpeed
        {
            // The sign comes from the ControllerInvert flag, not from analogSpeedControl: half
            // deflection with speed 100 and inversion gives -50. ControllerPosition instead takes
            // its sign, and half its scale, from analogPositionControl.
            get { return ControllerFraction * analogSpeedControl * (ControllerInvert ? -1 : 1); }
        }

        /// <summary>
        /// The clamped fraction is split into two non-negative parts, and at most one of them is
        /// non-zero: -0.5 gives Negative 0.5 and Positive 0.
        /// </summary>
        [Browsable(false)]
        public double ControllerNegative { get { return Math.Max(0, -ControllerFraction); } }

        [Browsable(false)]
        public double ControllerPositive { get { return Math.Max(0, ControllerFraction); } }

        double ControllerFraction
        {
            get
            {
                // Normalizes against 32767 and clamps, since a reading of -32768 would otherwise
                // give about -1.00003.
                var ratio = (double) joystickValue / ControllerFullScale;
                return Math.Max(-1.0, Math.Min(1.0, ratio));
            }
        }
        #endregion

        #region Device Firmware
        
        [PropertyOrder(80)]
        [LocalizedDisplay(nameof(Localization.PropertyStrings.AxisPropertyK39FilterDisplay))]
        [LocalizedDescription(nameof(Localization.PropertyStrings.AxisPropertyK39FilterDescription))]
        [Range(1, 1024)]
        public int K39Filter
        {
            get { return k39Filter; }
            set
            {
                Set(ref k39Filter, value);
            }
        }
        #endregion

        #endregion

        #region Instance Methods

        /// <summary>
        /// Doubles are compared with Utilities.AboutEqual and the other fields exactly. The live
        /// joystickValue is not part of equality.
        /// </summary>
        [SuppressMessage("ReSharper", "CompareOfFloatsByEqualityOperator")]
        public bool Equals(AxisProperties other)
        {
            if (other == null)
            {
                return false;
            }
            
            if (ReferenceEquals(this, other))
            {
                return true;
            }

            return Utilities.AboutEqual(maxSpeed, other.maxSpeed) &&
                   Utilities.AboutEqual(maxTorque, other.maxTorque) &&
                   Utilities.AboutEqual(positionMultiple, other.positionMultiple) &&
                   Utilities.AboutEqual(analogPositionControl, other.analogPositionControl) &&
                   Utilities.AboutEqual(analogSpeedControl, other.analogSpeedControl) &&
                   Equals(joystickAxis, other.joystickAxis) &&
                   Equals(k39Filter, other.k39Filter) &&
                   Utilities.AboutEqual(gearRatio, other.gearRatio) &&
                   Utilities.AboutEqual(unitsPerGearRev, other.unitsPerGearRev) &&
                   string.Equals(unitName, other.unitName) &&
                   gearEnabled == other.gearEnabled &&
                   invertDirection == other.invertDirection &&
                   controllerInvert == other.controllerInvert &&
                   Utilities.AboutEqual(gearMotorTurns, other.gearMotorTurns) &&
                   Utilities.AboutEqual(gearOutputTurns, other.gearOutputTurns) &&
                   Utilities.AboutEqual(unitTurns, other.unitTurns) &&
                   Utilities.AboutEqual(unitAmount, other.unitAmount);
        }

        public override string ToString()
        {
            // Stub to prevent throwing an assert in the observable model when raising the changed event
            return String.Empty;
        }

        /// <summary>
        /// Requires the exact runtime type, so an instance of a derived type never equals an
        /// instance of this one.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj == null)
            {
                return false;
            }

            if (ReferenceEquals(this, obj))
            {
                return true;
            }

            if (obj.GetType() != GetType())
            {
                return false;
            }

            return Equals((AxisProperties)obj);
        }

        /// <summary>
        /// Combines six of the persisted values with the multiplier 397; unchecked lets the
        /// multiplication wrap instead of throwing.
        /// </summary>
        public override int GetHashCode()
        {
            unchecked
            {
                var hashCode = maxSpeed.GetHashCode();
                hashCode = (hashCode * 397) ^ maxTorque.GetHashCode();
                hashCode = (hashCode * 397) ^ positionMultiple.GetHashCode();
                hashCode = (hashCode * 397) ^ analogPositionControl.GetHashCode();
                hashCode = (hashCode * 397) ^ analogSpeedControl.GetHashCode();
                hashCode = (hashCode * 397) ^ K39Filter.GetHashCode();
                return hashCode;
            }
        }

        /// <summary>
        /// Derives gearRatio (gearMotorTurns / gearOutputTurns, or 1 with gearing off) and
        /// unitsPerGearRev (unitTurns / unitAmount), then positionMultiple. It returns without
        /// changes while a count it needs is not positive, so neither a division by zero nor a
        /// negative ratio is stored. Example: 3:1 gearing and 1 turn per 0.25 units give ratio 3
        /// and unitsPerGearRev 4.
        /// </summary>
        void Recalculate()
        {
            if (gearEnabled)
            {
                if (gearMotorTurns <= 0 || gearOutputTurns <= 0) return;
            }

            if (unitTurns <= 0 || unitAmount <= 0) return;
            
            var newRatio = gearEnabled ? gearMotorTurns / gearOutputTurns : 1;
            // Passing the property name lets Set raise the GearRatio and UnitsPerGearRev
            // notifications while writing the backing fields directly.
            Set(nameof(GearRatio), ref gearRatio, newRatio);
            
            var newUnitsPerRev = unitTurns / unitAmount;
            Set(nameof(UnitsPerGearRev), ref unitsPerGearRev, newUnitsPerRev);
            
            CalculatePositionMultiple();
            RaisePropertyChanged(nameof(TravelPerRev));
        }

        void CalculatePositionMultiple()
        {
            // Leaves the multiple unchanged when either factor is zero.
            if (gearRatio == 0 || UnitsPerGearRev == 0) return;
            
            // Example: ratio 3 and 4 units per gear revolution give 50000 × 3 × 4 = 600000, or
            // -600000 when inverted.
            PositionMultiple = 50000 * gearRatio * UnitsPerGearRev * (invertDirection ? -1 : 1);
            RaisePropertyChanged(nameof(MotorRevsPerUnit));
            RaisePropertyChanged(nameof(MotorTurnsPerUnit));
            // The range limit depends on the multiple, so the current range is validated again.
            RevalidatePositionRange();
        }

        void RevalidatePositionRange()
        {
            // Checks the existing range against the new limit, then announces the new limit.
            Validate(ControllerPositionRange, nameof(ControllerPositionRange));
            RaisePropertyChanged(nameof(ControllerPositionRangeMax));
        }
        #endregion
    }
}
