// Stand-in for dmslib (outside DMS code, not in the repo): the value range seen so far on one channel.
namespace dmslib
{
  public class MinMaxDoubleType
  {
    public double Min = -1;
    public double Max = -1;
    public bool Initiated = false;
  }
}
