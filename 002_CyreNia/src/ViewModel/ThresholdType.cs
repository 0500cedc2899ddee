/*
 * Two threshold kinds, speed and torque, named in lower case.
 */
namespace CyreNia.ViewModel
{
    public enum ThresholdType { speed, torque };
}
