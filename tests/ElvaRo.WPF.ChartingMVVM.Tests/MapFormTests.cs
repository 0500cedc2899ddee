using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using ChartingMVVM_NET6.net47_maps;
using ElvaRo.WPF.ChartingMVVM.Maps;
using Maps_WPF_2D_CS;
using Xunit;
using LayerType = ElvaRo.WPF.ChartingMVVM.Maps.MapLayer.LayerType;

namespace ElvaRo.WPF.ChartingMVVM.Tests
{
    // The two WinForms map forms, run once each under Mono in Xvfb through their first-commit
    // constructors and the handlers their designers wire, on a small shape file pair.
    public class MapFormTests
    {
        static T Find<T>(Form form, string name) where T : Control
        {
            return (T)form.Controls.Find(name, true).Single();
        }

        [Fact]
        public void LayerFormListsTheAreasOfTheChosenFieldAndChecksThemTogether()
        {
            string dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "mvvm-layerform")).FullName;
            string shp = MapFiles.WritePolygons(dir, new[] { new double[] { 0, 0, 10, 10 }, new double[] { 20, 5, 30, 15 } },
                new[] { "NAME", "KIND" }, new[] { new[] { "Alpha", "a" }, new[] { "Beta", "b" } }, new[] { false, false });

            // As ShapeFileReader.ReadPolygonLayer opens it for a land layer, field 1 preselected.
            var form = new layerform(LayerType.Land, shp, "areas", 1);
            form.SetAndFillLayerListData(new ShapeFileReader().GetDbfTable(shp));
            form.Show();
            Application.DoEvents();
            try
            {
                var areas = Find<CheckedListBox>(form, "checkedlistboxAreas");
                Assert.Equal(new[] { "a", "b" }, areas.Items.Cast<string>().Select(s => s.Trim()));
                Assert.False(Find<ComboBox>(form, "comboareacolor").Visible);
                Assert.Equal(1, form.GetSelectedLayerIndex());
                Assert.Equal(-1, form.GetSelectedAreaItem());

                // "All" checks every area, Invert flips them, and the next "All" clears them.
                var all = Find<Button>(form, "buttonall");
                all.PerformClick();
                Assert.Equal(new[] { 0, 1 }, form.GetSelectedDescriptios());
                areas.SetItemChecked(0, false);
                Find<CheckBox>(form, "invertmatch").Checked = true;
                Assert.Equal(new[] { 0 }, form.GetSelectedDescriptios());
                all.PerformClick();
                Assert.Empty(form.GetSelectedDescriptios());

                // Another field rebuilds the list from its values, and "All" checks all again.
                Find<ComboBox>(form, "comboAreaType").SelectedIndex = 0;
                Assert.Equal(new[] { "Alpha", "Beta" }, areas.Items.Cast<string>().Select(s => s.Trim()));
                all.PerformClick();
                Assert.Equal(new[] { 0, 1 }, form.GetSelectedDescriptios());
            }
            finally
            {
                form.Close();
            }
        }

        [Fact]
        public void LayerMapsFormTakesOneFileAndEveryLayerTypeItOffers()
        {
            var form = new Form_LayerMaps("world.shp");
            form.Show();
            Application.DoEvents();
            try
            {
                Assert.Equal(new[] { "world.shp" }, form.fileList());
                Assert.Equal(new[] { "1" }, form.versionList());
                Assert.Equal(new[] { LayerType.City }, form.layerTypeList());
                Assert.False(Find<Button>(form, "btn_Add").Visible);

                // Each name the type box offers is stored in the row and parsed back into a LayerType.
                var types = Find<ComboBox>(form, "comboBox_layerType");
                for (int i = 0; i < types.Items.Count; i++)
                {
                    types.SelectedIndex = i;
                    Assert.Equal(types.Items[i].ToString(), form.layerTypeList()[0].ToString());
                }

                // A click on the row's "last modified" cell marks it, a second click clears it.
                var modified = Find<ListBox>(form, "lastModified_listBox");
                modified.SelectedIndex = 0;
                MethodInfo click = typeof(Control).GetMethod("OnMouseClick", BindingFlags.Instance | BindingFlags.NonPublic);
                click.Invoke(modified, new object[] { new MouseEventArgs(MouseButtons.Left, 1, 5, 5, 0) });
                Assert.Equal(0, form.lastModifiedIndex());
                click.Invoke(modified, new object[] { new MouseEventArgs(MouseButtons.Left, 1, 5, 5, 0) });
                Assert.Equal(-1, form.lastModifiedIndex());
            }
            finally
            {
                form.Close();
            }
        }
    }
}
