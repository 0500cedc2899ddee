// Stand-in for dmslib (outside DMS code, not in the repo): the settings of the BottomHole view.
namespace dmslib
{
  public class BottomHoleSettings
  {
    public string VolumeUnit = "";
    /// <summary>The five colours of the concentration scale, from Minimum to Maximum.</summary>
    public SerializedColor[] barBolors = new SerializedColor[5];
    public double Minimum = 0;
    public double Maximum = 0;
    public bool lockCreatingData = false;
  }
}
