// Out of the build: a first-commit interface of DirectX.cs (namespace ElvaRo.WPF.ChartingMVVM.DirectX), kept verbatim. Nothing
// implements or reads it and SettingCategory is declared in no part.
    internal interface ICategorizedItem {
        SettingCategory Category {
            get;
            set;
        }
        string Description {
            get;
            set;
        }
    }
