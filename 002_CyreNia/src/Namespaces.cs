// These namespaces are imported by files of the program that use none of their types (Show.cs,
// RecordProfileViewModel.cs, ProgressMotor.cs, RecentProjectViewModel.cs); they are declared empty.
namespace CyreNia.Linear
{
}

namespace CyreNia.Helper
{
}

namespace CyreNia.Messages
{
}
