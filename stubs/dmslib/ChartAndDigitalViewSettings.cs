// Stand-in for dmslib (outside DMS code, not in the repo):
using System;
using System.Collections.Generic;
using System.Windows;

namespace dmslib
{
  public class ChartAndDigitalViewSettings : Window
  {
  }
}
