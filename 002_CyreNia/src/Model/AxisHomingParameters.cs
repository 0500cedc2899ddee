/*
 * Holds an axis's homing settings for a property grid and for serialization, keeping speed and
 * offset in user units and converting them to device integers through the attached axis's
 * PositionMultiple. The speed and offset setters clamp values to limits scaled by the magnitude of
 * the multiple. When homing to a hard stop, the offset setter also forces the offset's sign to
 * match the direction in device terms. Changing the direction or method calls UpdateAll, which
 * runs both setters again. A PositionMultiple change on the subscribed AxisProperties raises the
 * derived limits and re-validates, negating the offset if the multiple's sign flipped.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Runtime.Serialization;
using CyreNia.Localization;
using Xceed.Wpf.Toolkit.PropertyGrid.Attributes;

namespace CyreNia.Model {
    /// <summary>
    /// Only the DataMember fields are serialized; axisProperties and lastMultipleSign are runtime
    /// links and are not.
    /// </summary>
    [DataContract(Name = "AxisHomingParametersV1", Namespace = "")]
    public class AxisHomingParameters : ObservableObject, IEquatable<AxisHomingParameters> {
        private AxisProperties axisProperties;
        [DataMember] private int k45HomingDirection;
        [DataMember] private int k46HomingMethod;
        [DataMember] private int k47HomingTorque;
        [DataMember] private double homingOffset;
        [DataMember] private int k27HomingInput;
        [DataMember] private double homingSpeed;
        /// <summary>
        /// Sign of PositionMultiple at the last attach or change, kept so the handler can detect a
        /// flip; it starts at 1, matching MultipleSign when no axis is attached.
        /// </summary>
        private int lastMultipleSign = 1;

        public AxisHomingParameters(AxisHomingParameters axisHomingParameters = null, AxisProperties axisProp = null) {
            // The constructor only stores the axis; subscribing to its PropertyChanged happens
            // solely in the AxisProperties setter.
            axisProperties = axisProp;
            // Copying sets the fields directly and bypasses the setters, so copied values are not
            // re-clamped.
            if (axisHomingParameters != null) {
                k45HomingDirection = axisHomingParameters.k45HomingDirection;
                k46HomingMethod = axisHomingParameters.k46HomingMethod;
                k47HomingTorque = axisHomingParameters.k47HomingTorque;
                homingOffset = axisHomingParameters.homingOffset;
                homingSpeed = axisHomingParameters.homingSpeed;
                k27HomingInput = axisHomingParameters.k27HomingInput;
            } else {
                k45HomingDirection = 1;
                k46HomingMethod = 0;
                k47HomingTorque = 30;
                homingOffset = 0;
                // Goes through the device-unit setter, which scales by the axis multiple, e.g. a
                // multiple of 10 gives 50 * 100 / 10 = 500, inside the clamp range 200..50000.
                K42HomingSpeed = 50;
                K27HomingInput = 0;
            }
        }

        [PropertyOrder(1)]
        [LocalizedDisplay("HomingK45Display")]
        [LocalizedDescription("HomingK45Description")]
        [ItemsSource(typeof(K45HomingDirections))]
        public int K45HomingDirection {
            get => k45HomingDirection;
            set {
                // Set is also given the names of DirectionCw, DirectionCcw and OffsetRule, whose
                // values derive from this field.
                Set(ref k45HomingDirection, value, new []
                {
                    "DirectionCw", "DirectionCcw", "OffsetRule"
                });
                // Update homing offset sign based on direction if homing to hard stop.
                UpdateAll();
            }
        }

        [PropertyOrder(2)]
        [LocalizedDisplay("HomingK46Display")]
        [LocalizedDescription("HomingK46Description")]
        [ItemsSource(typeof(K46HomingMethods))]
        public int K46HomingMethod {
            get => k46HomingMethod;
            set {
                Set(ref k46HomingMethod, value, new[] {"HomeToHardStop", "HomeToSensor", "HomeOnPowerUp", "OffsetRule"});
                UpdateAll();
            }
        }

        [Browsable(false)]
        public bool HomeToHardStop {
            // k46HomingMethod packs two flags: 2 and 3 home to a sensor, 0 and 1 home to a hard
            // stop, and odd values also home on power-up.
            get => k46HomingMethod < 2;
            set {
                // Keeps the power-up bit and clears the sensor bit, e.g. 3 becomes 1; assigning
                // false does nothing, as with the other radio-style setters.
                if (value) K46HomingMethod = k46HomingMethod % 2;
            }
        }

        [Browsable(false)]
        public bool HomeToSensor {
            get => k46HomingMethod >= 2;
            set {
                // Sets the sensor bit and keeps the power-up bit, e.g. 1 becomes 3.
                if (value) K46HomingMethod = 2 + k46HomingMethod % 2;
            }
        }

        [Browsable(false)]
        public bool HomeOnPowerUp {
            get => k46HomingMethod % 2 == 1;
            // Clears the low bit and sets it from value, e.g. 2 with true becomes 3, and 3 with
            // false becomes 2.
            set => K46HomingMethod = k46HomingMethod / 2 * 2 + (value ? 1 : 0);
        }

        [Browsable(false)]
        public bool DirectionCw {
            get => k45HomingDirection == 0;
            set {
                if (value) K45HomingDirection = 0;
            }
        }

        [Browsable(false)]
        public bool DirectionCcw {
            get => k45HomingDirection == 1;
            set {
                if (value) K45HomingDirection = 1;
            }
        }

        /// <summary>
        /// At a multiple of 10 the speed limits are 200 and 50000 user units, which K42HomingSpeed
        /// turns into 20 and 5000 device units.
        /// </summary>
        [Browsable(false)]
        public double HomingSpeedMin => 2000.0 / Multiple;

        [Browsable(false)]
        public double HomingSpeedMax => 500000.0 / Multiple;

        /// <summary>
        /// 3276700 / |multiple| maps back through K48HomingOffset to exactly 32767 device units,
        /// the bound that FitsMotor checks.
        /// </summary>
        [Browsable(false)]
        public double HomingOffsetLimit => 3276700.0 / Multiple;

        /// <summary>
        /// Magnitude of PositionMultiple, falling back to 1 when no axis is attached or the
        /// multiple is zero, so the limit divisions above stay finite.
        /// </summary>
        private double Multiple => axisProperties?.PositionMultiple == 0 ? 1 : Math.Abs(axisProperties?.PositionMultiple ?? 1);

        /// <summary>
        /// A null axis does not compare as less than zero, so the sign defaults to 1.
        /// </summary>
        private int MultipleSign => axisProperties?.PositionMultiple < 0 ? -1 : 1;

        [Browsable(false)]
        public string OffsetRule {
            get {
                // No sign rule applies when homing to a sensor, so a single help text covers both
                // directions.
                if (!HomeToHardStop) return UIStrings.AxisSetupOffsetSensorHelp;
                var multipleIsNegative = MultipleSign < 0;
                if (k45HomingDirection == 0) {
                    return multipleIsNegative ? UIStrings.AxisSetupOffsetCwInverted : UIStrings.AxisSetupOffsetCw;
                } else {
                    return multipleIsNegative ? UIStrings.AxisSetupOffsetCcwInverted : UIStrings.AxisSetupOffsetCcw;
                }
            }
        }
        #region 45 Homing Parameters

        [PropertyOrder(3)]
        [LocalizedDisplay("HomingK47Display")]
        [LocalizedDescription("HomingK47Description")]
        [Range(10, 100)]
        public int K47HomingTorque {
            get => k47HomingTorque;
            set => Set(ref k47HomingTorque, value);
        }

        [PropertyOrder(4)]
        [LocalizedDisplay("HomingK48Display")]
        [LocalizedDescription("HomingK48Description")]
        public double HomingOffset {
            get => homingOffset;
            set {
                // This reads axisProperties directly rather than Multiple, so an axis must be
                // attached before the setter runs.
                var multiple = Math.Abs(axisProperties.PositionMultiple);
                value = Math.Max(value, -3276700.0 / multiple);
                value = Math.Min(value, 3276700.0 / multiple);
                // Force to correct sign for homing to hard stop
                if (HomeToHardStop) {
                    // Example: direction 0 with multiple +2 turns 100 into 0, while with multiple
                    // -2 the device-side offset is -100, which is allowed, so 100 is kept.
                    var multipleSign = MultipleSign;
                    var offset = value * multipleSign;
                    offset = k45HomingDirection == 0 ? Math.Min(offset, 0) : Math.Max(offset, 0); // sign always matches direction
                    value = offset * multipleSign;
                }
                Set(ref homingOffset, value);
            }
        }

        [PropertyOrder(5)]
        [LocalizedDisplay("HomingK27Display")]
        [LocalizedDescription("HomingK27Description")]
        [ItemsSource(typeof(K27HomingInputs))]
        public int K27HomingInput {
            get => k27HomingInput;
            set => Set(ref k27HomingInput, value);
        }

        [PropertyOrder(6)]
        [LocalizedDisplay("HomingK42Display")]
        [LocalizedDescription("HomingK42Description")]
        public double HomingSpeed {
            get => homingSpeed;
            set {
                var multiple = Multiple;
                value = Math.Max(value, 2000.0 / multiple);
                value = Math.Min(value, 500000.0 / multiple);
                Set(ref homingSpeed, value);
            }
        }

        [LocalizedCategory("CategoryProperties")]
        [PropertyOrder(7)]
        [LocalizedDisplay("HomingQueryMotorDisplay")]
        [LocalizedDescription("HomingQueryMotorDescription")]
        public int QueryMotor => k47HomingTorque;

        #endregion

        #region Helper products/properties

        [Browsable(false)]
        public int K48HomingOffset {
            // Uses the signed multiple, so a negative multiple flips the device sign, e.g. an
            // offset of 500 with a multiple of -2 gives -10.
            get => (int)Math.Round(homingOffset * axisProperties.PositionMultiple / 100);
            set => HomingOffset = value * 100 / axisProperties.PositionMultiple;
        }

        [Browsable(false)]
        public int K42HomingSpeed {
            get => (int)Math.Round(homingSpeed * Math.Abs(axisProperties.PositionMultiple) / 100);
            // Uses the magnitude of the multiple, so the device speed keeps the sign of the user
            // speed whatever the multiple's sign.
            set => HomingSpeed = value * 100 / Math.Abs(axisProperties.PositionMultiple);
        }

        [Browsable(false)]
        public AxisProperties AxisProperties {
            set {
                // Unsubscribes from the previous axis first, so an old axis no longer drives this
                // object.
                if (axisProperties != null) axisProperties.PropertyChanged -= AxisProperties_PropertyChanged;
                axisProperties = value;
                if (axisProperties != null) axisProperties.PropertyChanged += AxisProperties_PropertyChanged;
                // Records the new sign without touching the offset; only later PositionMultiple
                // changes trigger the flip in the handler.
                lastMultipleSign = MultipleSign;
            }
        }

        private void AxisProperties_PropertyChanged(object sender, PropertyChangedEventArgs e) {
            if (e.PropertyName != "PositionMultiple") return;
            RaisePropertyChanged("HomingSpeedMin");
            RaisePropertyChanged("HomingSpeedMax");
            RaisePropertyChanged("HomingOffsetLimit");
            RaisePropertyChanged("OffsetRule");
            var multipleSign = MultipleSign;
            // A sign flip reverses the device direction, so negating a hard-stop offset keeps its
            // device sign on the side the direction rule requires.
            if (multipleSign != lastMultipleSign) {
                lastMultipleSign = multipleSign;
                if (HomeToHardStop) HomingOffset = -homingOffset; // update homing offset accordingly
            }
            // Forces validation
            HomingSpeed = homingSpeed;
            HomingOffset = homingOffset;
        }

        [Browsable(false)]
        public bool FitsMotor {
            get {
                // Device values cannot be computed without an axis, so the fit test fails.
                if (axisProperties == null) return false;
                var speed = K42HomingSpeed;
                var offset = K48HomingOffset;
                // Speed must lie in 0..32766 and offset in -32767..32767 device units; through the
                // setters, offsets reach ±32767, but speeds reach only 5000.
                return speed >= 0
                    && speed < 32767
                    && offset >= -32767
                    && offset <= 32767;
            }
        }

        /// <summary>
        /// Called after direction or method changes, because the hard-stop sign rule and the clamps
        /// depend on both.
        /// </summary>
        public void UpdateAll() {
            HomingSpeed = HomingSpeed;
            HomingOffset = HomingOffset;
        }

        #endregion // Helper products/properties
        #region IEquatable
        //=============
        // IEquatable 
        //=============
        public bool Equals(AxisHomingParameters other) {
            if (other == null) return false;
            if (ReferenceEquals(this, other)) return true;

            // Torque, speed and offset go through Utilities.AboutEqual, while method, direction
            // and input must match exactly; the axis link is not compared.
            return k46HomingMethod.Equals(other.k46HomingMethod) &&
                   k45HomingDirection.Equals(other.k45HomingDirection) &&
                   k27HomingInput.Equals(other.k27HomingInput) &&
                   Utilities.AboutEqual(k47HomingTorque, other.k47HomingTorque) &&
                   Utilities.AboutEqual(homingSpeed, other.homingSpeed) &&
                   Utilities.AboutEqual(homingOffset, other.homingOffset);
        }

        /// <summary>
        /// Returns an empty string rather than the type name.
        /// </summary>
        public override string ToString() => string.Empty;

        public override bool Equals(object obj) {
            if (obj is null) return false;
            if (ReferenceEquals(this, obj)) return true;
            // The exact runtime types must match, so a derived instance is never equal to a base
            // instance here.
            return obj.GetType() == GetType() && Equals((AxisHomingParameters)obj);
        }

        public override int GetHashCode() {
            // The multiply-by-397 and xor chain runs unchecked, so overflow wraps instead of
            // throwing in a checked build.
            unchecked {
                var hashCode = k45HomingDirection.GetHashCode();
                hashCode = (hashCode * 397) ^ k46HomingMethod.GetHashCode();
                hashCode = (hashCode * 397) ^ k47HomingTorque.GetHashCode();
                hashCode = (hashCode * 397) ^ k27HomingInput;
                hashCode = (hashCode * 397) ^ homingSpeed.GetHashCode();
                hashCode = (hashCode * 397) ^ homingOffset.GetHashCode();
                return hashCode;
            }
        }
        #endregion // IEquatable
    }
}
