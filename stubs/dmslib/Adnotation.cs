// Stand-in for dmslib (outside DMS code, not in the repo):
using System;
using System.Windows;
using System.Windows.Controls;

namespace dmslib
{
  public class Adnotation : UserControl
  {
  }
}
