// Stand-in for the CoolMuscle library's root and Constants namespaces: a file of 002 imports them and
// uses none of their types, so they are declared empty.
namespace CoolMuscle
{
}

namespace CoolMuscle.Constants
{
}
