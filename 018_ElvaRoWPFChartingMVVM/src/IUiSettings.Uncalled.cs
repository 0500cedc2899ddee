// Out of the build: first-commit members of IUiSettings.cs, kept verbatim. Nothing calls or implements them and
// UiSettingsData is declared in no part; UiSettings implements the listener pair (anglg/angli) instead.
        /// <summary>
        /// global:: resolves UiSettingsData from the global namespace, not this one.
        /// </summary>
        void ApplyUiSettings(global::UiSettingsData settings);
        bool IsUiSettingsChanged(global::UiSettingsData settings);
