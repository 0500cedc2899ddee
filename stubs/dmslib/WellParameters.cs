// Stand-in for dmslib (outside DMS code, not in the repo): the volumes of a well, kept per job in the
// wellparameters table.
namespace dmslib
{
  public class WellParameters
  {
    public class OldWellParameters
    {
      public double SurfaceVolume = 0;
      public string SurfaceVolumeUnit = "";
      public double WellboreVolume = 0;
      public string WellboreVolumeUnit = "";
    }
  }
}
