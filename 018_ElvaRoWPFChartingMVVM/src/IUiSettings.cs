using System.Windows;
namespace ElvaRo.WPF.ChartingMVVM
{
    internal interface IUiSettings
    {
        // anglg/angli: the listener register/unregister pair that UiSettings implements and UiSettingsDependentNode calls.
        void anglg(tasow listener);
        bool angli(tasow listener);
    }

 
}

/// <summary> A node that follows an IUiSettings object (UiSettingsDependentNode; UiSettings.NotifyListeners notifies it). </summary>
internal interface tasow
{
    void anglc(ElvaRo.WPF.ChartingMVVM.IUiSettings settings);
}
