using System;

namespace CyreNia.Model
{
    /// <summary>
    /// Snapshot of an axis: its name, number, motor, colour, run-to settings and copies of its
    /// properties and homing parameters, compared to tell whether an axis has unsaved changes.
    /// </summary>
    public class AxisMemento : IMemento, IEquatable<AxisMemento>
    {
        public AxisMemento(Axis axis)
        {
            Id = axis.Id;
            Name = axis.Name;
            Number = axis.Number;
            SerialNo = axis.SerialNo;
            Color = axis.Color;
            TargetSpeed = axis.TargetSpeed;
            TargetAcceleration = axis.TargetAcceleration;
            PositionDecimalPoints = axis.PositionDecimalPoints;
            Ap = new AxisProperties(axis.AxisProperties);
            Ahp = new AxisHomingParameters(axis.AxisHomingParameters, null);
        }

        public Guid Id { get; private set; }
        public string Name { get; private set; }
        public int Number { get; private set; }
        public string SerialNo { get; private set; }
        public System.Windows.Media.Color Color { get; private set; }
        public double TargetSpeed { get; private set; }
        public double TargetAcceleration { get; private set; }
        public int PositionDecimalPoints { get; private set; }
        public AxisProperties Ap { get; private set; }
        public AxisHomingParameters Ahp { get; private set; }

        public bool Equals(AxisMemento other)
        {
            if (other is null)
            {
                return false;
            }
            if (ReferenceEquals(this, other))
            {
                return true;
            }
            return Id.Equals(other.Id) && string.Equals(Name, other.Name) && Number == other.Number &&
                   string.Equals(SerialNo, other.SerialNo) && Color.Equals(other.Color) &&
                   Utilities.AboutEqual(TargetSpeed, other.TargetSpeed) &&
                   Utilities.AboutEqual(TargetAcceleration, other.TargetAcceleration) &&
                   PositionDecimalPoints == other.PositionDecimalPoints &&
                   Ap.Equals(other.Ap) && Ahp.Equals(other.Ahp);
        }

        public override bool Equals(object obj)
        {
            return obj != null && obj.GetType() == GetType() && Equals((AxisMemento)obj);
        }

        /// <summary>
        /// Only Id is hashed; equal mementos always share an Id.
        /// </summary>
        public override int GetHashCode() => Id.GetHashCode();
    }
}
