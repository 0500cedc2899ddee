/*
 * Holds the chart's time span and the minimum and maximum limits for position, speed and torque,
 * as change-notifying properties shown in a property grid. Values are serialized through their
 * DataMember fields. A new instance either copies another instance or takes its values from the
 * application's saved settings. Equality compares time exactly and the six limits approximately,
 * and hashing mixes all seven fields.
 */
using System;
using System.Runtime.Serialization;
using Xceed.Wpf.Toolkit.PropertyGrid.Attributes;

namespace CyreNia.Model {
    [DataContract(Namespace = "")]
    public class ChartProperties : ObservableObject, IEquatable<ChartProperties> {
        /// <summary>
        /// All seven fields are serialized under their field names in the empty namespace set on
        /// the contract.
        /// </summary>
        [DataMember] private double maxPosition;
        [DataMember] private double maxSpeed;
        [DataMember] private double maxTorque;
        [DataMember] private double minPosition;
        [DataMember] private double minSpeed;
        [DataMember] private double minTorque;
        [DataMember] private int time;

        /// <summary>
        /// Passing an instance copies its seven values into an independent object; passing null
        /// takes each value from Properties.Settings.Default instead.
        /// </summary>
        public ChartProperties(ChartProperties chartProperties = null) {
            if (chartProperties != null) {
                time = chartProperties.Time;
                maxPosition = chartProperties.MaxPosition;
                minPosition = chartProperties.MinPosition;
                maxSpeed = chartProperties.MaxSpeed;
                minSpeed = chartProperties.MinSpeed;
                maxTorque = chartProperties.MaxTorque;
                minTorque = chartProperties.minTorque;
            } else {
                // Each default comes from its own settings entry, so changing a saved chart
                // setting changes the values that later new instances start with.
                time = Properties.Settings.Default.ChartTime;
                maxPosition = Properties.Settings.Default.ChartMaxPosition;
                minPosition = Properties.Settings.Default.ChartMinPosition;
                maxSpeed = Properties.Settings.Default.ChartMaxSpeed;
                minSpeed = Properties.Settings.Default.ChartMinSpeed;
                maxTorque = Properties.Settings.Default.ChartMaxTorque;
                minTorque = Properties.Settings.Default.ChartMinTorque;
            }
        }

        /// <summary>
        /// Time is an int and is compared exactly, unlike the double limits below.
        /// </summary>
        [PropertyOrder(1)]
        [LocalizedDisplay("ChartPropertyTimeDisplay")]
        [LocalizedDescription("ChartPropertyTimeDescription")]
        public int Time {
            get => time;
            set => Set(ref time, value);
        }

        [PropertyOrder(2)]
        [LocalizedDisplay("ChartPropertyMaxPositionDisplay")]
        [LocalizedDescription("ChartPropertyMaxPositionDescription")]
        public double MaxPosition {
            get => maxPosition;
            set => Set(ref maxPosition, value);
        }

        [PropertyOrder(3)]
        [LocalizedDisplay("ChartPropertyMinPositionDisplay")]
        [LocalizedDescription("ChartPropertyMinPositionDescription")]
        public double MinPosition {
            get => minPosition;
            set => Set(ref minPosition, value);
        }

        [PropertyOrder(4)]
        [LocalizedDisplay("ChartPropertyMaxSpeedDisplay")]
        [LocalizedDescription("ChartPropertyMaxSpeedDescription")]
        public double MaxSpeed {
            get => maxSpeed;
            set => Set(ref maxSpeed, value);
        }

        [PropertyOrder(5)]
        [LocalizedDisplay("ChartPropertyMinSpeedDisplay")]
        [LocalizedDescription("ChartPropertyMinSpeedDescription")]
        public double MinSpeed {
            get => minSpeed;
            set => Set(ref minSpeed, value);
        }

        [PropertyOrder(6)]
        [LocalizedDisplay("ChartPropertyMaxTorqueDisplay")]
        [LocalizedDescription("ChartPropertyMaxTorqueDescription")]
        public double MaxTorque {
            get => maxTorque;
            set => Set(ref maxTorque, value);
        }

        [PropertyOrder(7)]
        [LocalizedDisplay("ChartPropertyMinTorqueDisplay")]
        [LocalizedDescription("ChartPropertyMinTorqueDescription")]
        public double MinTorque {
            get => minTorque;
            set => Set(ref minTorque, value);
        }
        #region IEquatable

        //=============
        // IEqualible 
        //=============
        public bool Equals(ChartProperties other) {
            if (other == null) return false;
            if (ReferenceEquals(this, other)) return true;

            return time == other.time &&
                   Utilities.AboutEqual(maxPosition, other.maxPosition) &&
                   Utilities.AboutEqual(minPosition, other.minPosition) &&
                   Utilities.AboutEqual(maxSpeed, other.maxSpeed) &&
                   Utilities.AboutEqual(minSpeed, other.minSpeed) &&
                   Utilities.AboutEqual(maxTorque, other.maxTorque) &&
                   Utilities.AboutEqual(minTorque, other.minTorque);
        }

        /// <summary>
        /// Returns an empty string, so the object shows no text wherever its ToString result is
        /// displayed.
        /// </summary>
        public override string ToString() => string.Empty;

        public override bool Equals(object obj) {
            if (obj is null) return false;
            if (ReferenceEquals(this, obj)) return true;
            // The exact runtime types must match before the typed comparison runs, so a derived
            // instance is never equal to a base instance.
            return obj.GetType() == GetType() && Equals((ChartProperties) obj);
        }

        public override int GetHashCode() {
            // The multiply-by-397 and xor chain runs unchecked, so overflow wraps; the field order
            // matters, since swapping two values usually changes the hash.
            unchecked {
                var hashCode = time.GetHashCode();
                hashCode = (hashCode * 397) ^ maxPosition.GetHashCode();
                hashCode = (hashCode * 397) ^ minPosition.GetHashCode();
                hashCode = (hashCode * 397) ^ maxSpeed.GetHashCode();
                hashCode = (hashCode * 397) ^ minSpeed.GetHashCode();
                hashCode = (hashCode * 397) ^ maxTorque.GetHashCode();
                hashCode = (hashCode * 397) ^ minTorque.GetHashCode();
                return hashCode;
            }
        }
        #endregion IEquatable
    }
}
