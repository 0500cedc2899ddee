using System;

namespace UHPC_Plot.Filters
{
    /// <summary>
    /// One choice of an XYSelectionList: the enum member and the description shown for it.
    /// </summary>
    public class xyAxisListModel
    {
        public xyAxisListModel(Enum selectedEnum)
        {
            SelectedEnum = selectedEnum;
            SelectedValue = Enums.GetDescriptionFromEnumValue(selectedEnum);
        }

        public Enum SelectedEnum { get; }

        public string SelectedValue { get; }
    }
}
