/*
 * Enum with two values, FixedInterval and Recorded, naming a spline's source.
 */
namespace CyreNia.Model
{
    public enum SplineGenerationSource {  FixedInterval, Recorded };
}
