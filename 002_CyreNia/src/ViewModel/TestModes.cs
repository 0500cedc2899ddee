/*
 * Test sub-mode held in IDataService.TestMode: managing tests or running them.
 */
namespace CyreNia.ViewModel
{
    public enum TestModes { Manage, Run };
}
