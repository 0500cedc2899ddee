// Stand-in for dmslib (outside DMS code, not in the repo): the font sizes of chart annotations.
namespace dmslib
{
  public enum AnnotationFontSize
  {
    SMALL = 8,
    NORMAL = 10,
    LARGE = 13
  }
}
