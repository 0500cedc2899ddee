// Stand-in for dmslib (outside DMS code, not in the repo): the settings of the data table view.
namespace dmslib
{
  public class DataTableViewSettings
  {
    public bool extendedFilterEnabled = false;
    public int recordPeriodFilterIndex = 0;
    public int nrOfRecordsFilterIndex = 0;
  }
}
