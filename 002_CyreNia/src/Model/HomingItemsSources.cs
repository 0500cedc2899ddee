using Xceed.Wpf.Toolkit.PropertyGrid.Attributes;

namespace CyreNia.Model
{
    /// <summary>
    /// The homing directions a motor takes in K45.
    /// </summary>
    public class K45HomingDirections : IItemsSource
    {
        public ItemCollection GetValues()
        {
            return new ItemCollection { { 0, "CW" }, { 1, "CCW" } };
        }
    }

    /// <summary>
    /// The homing methods a motor takes in K46: bit 1 chooses the sensor over the hard stop, bit 0
    /// homes on power-up.
    /// </summary>
    public class K46HomingMethods : IItemsSource
    {
        public ItemCollection GetValues()
        {
            return new ItemCollection
            {
                { 0, "Hard stop" },
                { 1, "Hard stop on power-up" },
                { 2, "Sensor" },
                { 3, "Sensor on power-up" }
            };
        }
    }

    /// <summary>
    /// The inputs a home sensor may be wired to, for K27.
    /// </summary>
    public class K27HomingInputs : IItemsSource
    {
        public ItemCollection GetValues()
        {
            return new ItemCollection { { 0, "Input 1" }, { 1, "Input 2" }, { 2, "Input 3" }, { 3, "Input 4" } };
        }
    }
}
