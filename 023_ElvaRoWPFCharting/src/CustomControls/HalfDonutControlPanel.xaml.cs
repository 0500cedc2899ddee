/*
 * Lets a user pick one half-donut chart from a collection and edit its settings through text boxes
 * and combo boxes. Load fills the chart picker with each chart's name or a fallback label. It runs
 * again whenever the collection changes or is replaced. Selecting a chart copies that chart's
 * values into the editors while the editor handlers are detached, then reattaches them so later
 * edits write back to the selected chart. The theme choice lives in a dependency property that
 * SelectTheme keeps in step with its combo box.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using System.Collections.Specialized;
namespace ElvaRo.WPF.Charting.CustomControls
{
    public partial class HalfDonutControlPanel : UserControl
    {
        /// <summary>
        /// The default is DarkTheme. The constructor later selects index 1 in the theme picker,
        /// which is LightTheme in the enum's declared order.
        /// </summary>
        public static readonly DependencyProperty ThemeSelectProperty = DependencyProperty.Register(
            nameof(ThemeSelect),
           typeof(Themes),
            typeof(HalfDonutControlPanel),
           new UIPropertyMetadata(
               Themes.DarkTheme));
        /// <summary>
        /// The declared order matters: the theme picker lists Enum.GetValues in this order, and
        /// SelectTheme uses the enum's int value as the picker index, so 0 is DarkTheme and 1 is
        /// LightTheme.
        /// </summary>
        public enum Themes
        {
            DarkTheme, LightTheme
        }
        internal Themes ThemeSelect
        {
            get { return (Themes)GetValue(ThemeSelectProperty);
            }
            set { SetValue(ThemeSelectProperty, value); }
        }
        /// <summary>
        /// Labels shown in the chart picker; Load swaps in a new list each time.
        /// </summary>
        private List<string> Items = new List<string>();
        internal ObservableCollection<HalfDonut> halfDonuts = new ObservableCollection<HalfDonut>();
        /// <summary>
        /// Builds one label per chart, using its Name unless that is the empty string; an unnamed
        /// chart at index 2 gets "Half donut chart 2". A fresh list instance is assigned because a
        /// plain List raises no change notifications, so the picker only refreshes when ItemsSource
        /// receives a different object.
        /// </summary>
        void Load()
        {
            Items = new List<string> { };
            // Label i always belongs to chart i, so the handlers below can use the picker's
            // SelectedIndex directly as an index into HalfDonuts.
            for (int i = 0; i < HalfDonuts.Count; i++)
            {
                if(HalfDonuts[i].Name!="")
                Items.Add(HalfDonuts[i].Name);
                else
                Items.Add("Half donut chart " + i);
            }
            CBHalfDonutLV.ItemsSource = Items;
        }
        public  ObservableCollection<HalfDonut> HalfDonuts
        {
            get
            {
                return halfDonuts;
            }
            set
            {
                // Replacing the collection moves the CollectionChanged hook to the new one and
                // loads its names, so later adds and removes on it reload the picker.
                halfDonuts.CollectionChanged -= OnCollectionChange;
                halfDonuts = value;
                halfDonuts.CollectionChanged += OnCollectionChange;
                Load();
            }
        }
        /// <summary>
        /// The control serves as its own data context, and the three option pickers are filled from
        /// their enum values in declared order.
        /// </summary>
        public HalfDonutControlPanel()
        {
            DataContext = this;
            InitializeComponent();
            // Hooks the initial collection; the HalfDonuts setter moves this hook if the
            // collection is replaced.
            HalfDonuts.CollectionChanged += OnCollectionChange;
            CBHalfDonutsColorScale.ItemsSource = Enum.GetValues(typeof(HalfDonut.ColorScale));
            CBSliceClick.ItemsSource = Enum.GetValues(typeof(HalfDonut.SliceClickFunction));
            CBThemeSelect.ItemsSource = Enum.GetValues(typeof(Themes));
            CBHalfDonutLV.ItemsSource = Items;
            CBHalfDonutLV.SelectedIndex = 0;
            CBThemeSelect.SelectedIndex = 1;
        }
        void OnCollectionChange(object sender, NotifyCollectionChangedEventArgs e)
        {
            Load();
        }
        /// <summary>
        /// Writes the chosen palette to the selected chart; the index check skips the case where no
        /// chart is selected (index -1).
        /// </summary>
        void cComboDataDonuts(object sender, SelectionChangedEventArgs e)
        {
            if (CBHalfDonutLV.SelectedIndex >= 0 && CBHalfDonutLV.SelectedItem != null)
                HalfDonuts[CBHalfDonutLV.SelectedIndex].SelectedColorPalette = (HalfDonut.ColorScale)(sender as ComboBox).SelectedItem;
        }
        /// <summary>
        /// A value that is not a number shows "Invalid input". The colour text goes through
        /// ColorConverter, so names like "Red" or hex like "#FF0000" work. Text it cannot convert
        /// throws inside the try, and the empty catch then drops the slice without any message, as
        /// it also does for any exception from AddSlice.
        /// </summary>
        void AddSlice_Click(object sender, RoutedEventArgs e)
        {
            if (double.TryParse(AddingValue.Text, out double value))
            {
                string name = AddingIndicator.Text;
                if (CBHalfDonutLV.SelectedIndex >= 0 && CBHalfDonutLV.SelectedItem != null)
                {
                    Color col= Colors.White;
                    try
                    {
                         col = (Color)ColorConverter.ConvertFromString(SliceColor.Text);
                        HalfDonuts[CBHalfDonutLV.SelectedIndex].AddSlice(value, name, col);
                    }
                    catch
                    { }
                }
            }
            else
                MessageBox.Show("Invalid input");
        }
        /// <summary>
        /// Copies the chosen click behaviour to the selected chart.
        /// </summary>
        void DropDownComboOfClick(object sender, SelectionChangedEventArgs e)
        {
            if (CBHalfDonutLV.SelectedIndex >= 0 && CBHalfDonutLV.SelectedItem != null)
                HalfDonuts[CBHalfDonutLV.SelectedIndex].SliceClick = (HalfDonut.SliceClickFunction)(sender as ComboBox).SelectedItem;
        }
        /// <summary>
        /// The typed index is passed to RemoveSlice as is, with no range check here.
        /// </summary>
        void RemoveSlice_Click(object sender, RoutedEventArgs e)
        {
            if (int.TryParse(RemoveIndex.Text, out int indexF) && CBHalfDonutLV.SelectedIndex >= 0)
            {

                HalfDonuts[CBHalfDonutLV.SelectedIndex].RemoveSlice(indexF);
            }
        }
        /// <summary>
        /// The radial offset must parse as an integer percentage before it is applied.
        /// </summary>
        void OffsetRadialChanged(object sender, TextChangedEventArgs e)
        {
            if (int.TryParse(OffsetRadial.Text, out int result) && CBHalfDonutLV.SelectedIndex >= 0)
            {

                HalfDonuts[CBHalfDonutLV.SelectedIndex].MarkerTextOffsetRadialPercentage = result;
            }
        }
        /// <summary>
        /// Applies the typed marker value once it parses as a double.
        /// </summary>
        void MarkerTargetChanged(object sender, TextChangedEventArgs e)
        {
            if (double.TryParse(MarkerTarget.Text, out double result))
            {

                HalfDonuts[CBHalfDonutLV.SelectedIndex].MarkerValue = result;
            }
        }
        /// <summary>
        /// Moves the selected chart's needle to the typed value once it parses.
        /// </summary>
        void NeedleTargetChanged(object sender, TextChangedEventArgs e)
        {
            if (double.TryParse(NeedleTarget.Text, out double result))
            {

                HalfDonuts[CBHalfDonutLV.SelectedIndex].SetNeedle(result, true);
            }
        }
        /// <summary>
        /// Both the angle box and the amplitude box call this handler. It writes only when both
        /// parse, so editing one box while the other is empty leaves the location unchanged.
        /// </summary>
        void MiddleTextAngleChanged(object sender, TextChangedEventArgs e)
        {
            if (double.TryParse(MiddleTextAngle.Text, out double angle) && double.TryParse(MiddletextAmplitude.Text, out double amplitude))
            {
                HalfDonuts[CBHalfDonutLV.SelectedIndex].MiddleTextLocation = new PointPolar(angle,amplitude, null);
            }
        }
        /// <summary>
        /// Copies the picked theme into the ThemeSelect dependency property.
        /// </summary>
        void ThemeSelect_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (sender != null)
                ThemeSelect = (Themes)(sender as ComboBox).SelectedItem;
        }
        /// <summary>
        /// Applies the colour step once the text parses as an integer.
        /// </summary>
        void ColorStepI_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (int.TryParse(ColorStepI.Text, out int result))
            {
                HalfDonuts[CBHalfDonutLV.SelectedIndex].ColorStep = result;
            }
        }
        void MiddleTextText_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (CBHalfDonutLV.SelectedIndex >= 0)
                HalfDonuts[CBHalfDonutLV.SelectedIndex].MiddleText = MiddleTextText.Text;
        }
        /// <summary>
        /// Handlers are detached first, so filling the editors does not echo each value back into
        /// the chart. Otherwise MiddleTextAngleChanged could pair a new angle with the previous
        /// chart's amplitude. When the selection is -1, for example after Load swaps ItemsSource,
        /// the indexing throws and the catch reattaches the handlers.
        /// </summary>
        void CBHalfDonutLV_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                enableEvents(false);
                ColorStepI.Text = HalfDonuts[CBHalfDonutLV.SelectedIndex].ColorStep.ToString();
                CBHalfDonutsColorScale.SelectedIndex = (int)HalfDonuts[CBHalfDonutLV.SelectedIndex].SelectedColorPalette;
                CBSliceClick.SelectedIndex = (int)HalfDonuts[CBHalfDonutLV.SelectedIndex].SliceClick;
                OffsetRadial.Text = HalfDonuts[CBHalfDonutLV.SelectedIndex].MarkerTextOffsetRadialPercentage.ToString();
                MarkerTarget.Text = HalfDonuts[CBHalfDonutLV.SelectedIndex].MarkerValue.ToString();
                NeedleTarget.Text = HalfDonuts[CBHalfDonutLV.SelectedIndex].NeedleValue.ToString();
                MiddleTextText.Text = HalfDonuts[CBHalfDonutLV.SelectedIndex].MiddleText;
                MiddletextAmplitude.Text = HalfDonuts[CBHalfDonutLV.SelectedIndex].MiddleTextLocation.Amplitude.ToString();
                MiddleTextAngle.Text = HalfDonuts[CBHalfDonutLV.SelectedIndex].MiddleTextLocation.Angle.ToString();
                MarkerText.Text = HalfDonuts[CBHalfDonutLV.SelectedIndex].CustomMarkerText;
                enableEvents(true);
            }
            catch(Exception)
            {
                enableEvents(true);
            }
        }
        /// <summary>
        /// Adds or removes the same ten subscriptions. A handler added twice would run twice, so
        /// every false call must be followed by exactly one true call.
        /// </summary>
        void enableEvents(bool state)
        {
            if (state)
            {
                ColorStepI.TextChanged += ColorStepI_TextChanged;
                CBHalfDonutsColorScale.SelectionChanged += cComboDataDonuts;
                CBSliceClick.SelectionChanged += DropDownComboOfClick;
                OffsetRadial.TextChanged += OffsetRadialChanged;
                MarkerTarget.TextChanged += MarkerTargetChanged;
                NeedleTarget.TextChanged += NeedleTargetChanged;
                MiddleTextText.TextChanged += MiddleTextText_TextChanged;
                MiddletextAmplitude.TextChanged += MiddleTextAngleChanged;
                MiddleTextAngle.TextChanged += MiddleTextAngleChanged;
                MarkerText.TextChanged += MarkerText_TextChanged;
            }
            else
            {
                ColorStepI.TextChanged -= ColorStepI_TextChanged;
                CBHalfDonutsColorScale.SelectionChanged -= cComboDataDonuts;
                CBSliceClick.SelectionChanged -= DropDownComboOfClick;
                OffsetRadial.TextChanged -= OffsetRadialChanged;
                MarkerTarget.TextChanged -= MarkerTargetChanged;
                NeedleTarget.TextChanged -= NeedleTargetChanged;
                MiddleTextText.TextChanged -= MiddleTextText_TextChanged;
                MiddletextAmplitude.TextChanged -= MiddleTextAngleChanged;
                MiddleTextAngle.TextChanged -= MiddleTextAngleChanged;
                MarkerText.TextChanged -= MarkerText_TextChanged;
            }
        }
        /// <summary>
        /// The public theme accessor. Setting it updates the property and moves the theme picker to
        /// the matching index, keeping the two consistent.
        /// </summary>
        public Themes SelectTheme
        {
            get
            {
                return ThemeSelect;
            }
            set
            {
                ThemeSelect = value;
                CBThemeSelect.SelectedIndex = (int)value;
            }
        }
        /// <summary>
        /// Stores the custom marker text on the selected chart whenever a chart is selected.
        /// </summary>
        void MarkerText_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (CBHalfDonutLV.SelectedIndex >= 0)
                HalfDonuts[CBHalfDonutLV.SelectedIndex].CustomMarkerText = MarkerText.Text;
        }
        /// <summary>
        /// Previews the slice colour as the user types. Text that does not convert yet throws, and
        /// the catch keeps the previous fill.
        /// </summary>
        void SliceColor_TextChanged(object sender, TextChangedEventArgs e)
        {
            Color col = Colors.White;
            try
            {
                col = (Color)ColorConverter.ConvertFromString(SliceColor.Text);
                SliceColorRect.Fill = new SolidColorBrush(col);
            }
            catch
            { }
        }
    }
}
