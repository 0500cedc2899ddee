// Stand-in for the FirstFloor ModernUI library: maps its XAML namespace to the stand-in's controls.
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://firstfloorsoftware.com/ModernUI", "FirstFloor.ModernUI.Windows.Controls")]
[assembly: XmlnsPrefix("http://firstfloorsoftware.com/ModernUI", "mui")]
