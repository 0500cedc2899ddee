using System.Windows;
namespace ElvaRo.WPF.ChartingMVVM
{
    internal interface IUiSettings
    {
        // anglg/angli (declared nowhere): the listener register/unregister pair that UiSettings implements and
        // UiSettingsDependentNode calls (015 IUiSettings rjxkd/rjxkf); the first-commit members are in IUiSettings.Uncalled.cs.
        void anglg(tasow listener);
        bool angli(tasow listener);
    }

 
}

/// <summary> A node that follows an IUiSettings object (declared nowhere; written from UiSettingsDependentNode and UiSettings.NotifyListeners). </summary>
internal interface tasow
{
    void anglc(ElvaRo.WPF.ChartingMVVM.IUiSettings settings);
}
