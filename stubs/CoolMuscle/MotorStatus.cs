// Stand-in for the CoolMuscle library's status constants: the bits of a motor's status word.
namespace CoolMuscle.Constants
{
    public static class MotorStatus
    {
        public const int PositionError = 0x1;
        public const int Overspeed = 0x2;
        public const int Overload = 0x4;
        public const int InPosition = 0x8;
        public const int Disabled = 0x10;
    }
}
