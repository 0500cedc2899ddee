/*
 * Declares the menu and context-menu commands as shared static RoutedUICommand instances, each
 * built from display text, a command name and PlotCommands as owner type. A RoutedUICommand holds
 * no logic of its own: when invoked it routes through the element tree until a CommandBinding for
 * that same instance runs its Executed and CanExecute handlers. Bindings match by object
 * reference, so the XAML and code must refer to these exact fields, and replacing one at run time
 * would detach it from bindings already made.
 */
using System.Windows.Input;

namespace UHPC_Plot.Commands
{
    class PlotCommands
    {
        /// <summary>
        /// The first argument is the text shown by a MenuItem whose Command is set and whose Header
        /// is left empty, and the second is the command's Name. None of these commands is created
        /// with input gestures, so any keyboard shortcut has to be supplied by a KeyBinding or by
        /// adding to its InputGestures collection.
        /// </summary>
        public static RoutedUICommand Exit = new RoutedUICommand("Exit", "Exit", typeof(PlotCommands));

        public static RoutedUICommand ContactUs = new RoutedUICommand("Contact Us", "ContactUs", typeof(PlotCommands));

        public static RoutedUICommand CheckForUpdate = new RoutedUICommand("Check For Update", "CheckForUpdate", typeof(PlotCommands));

        public static RoutedUICommand ReleaseNotes = new RoutedUICommand("Release Notes", "ReleaseNotes", typeof(PlotCommands));

        public static RoutedUICommand ChartSettings = new RoutedUICommand("Chart Settings", "ChartSettings", typeof(PlotCommands));

        public static RoutedUICommand SoftwareManual = new RoutedUICommand("Software Manual", "SoftwareManual", typeof(PlotCommands));

        public static RoutedUICommand NotificationSettings = new RoutedUICommand("Notification Settings", "NotificationSettings", typeof(PlotCommands));

        /// <summary>
        /// Here the displayed text and the Name differ, so a menu shows the longer text while
        /// anything that looks the command up by Name must use MemorySettings.
        /// </summary>
        public static RoutedUICommand MemorySettings = new RoutedUICommand("System Memory Optimization", "MemorySettings", typeof(PlotCommands));

        public static RoutedUICommand About = new RoutedUICommand("About", "About", typeof(PlotCommands));

        public static RoutedUICommand Open = new RoutedUICommand("Open", "Open", typeof(PlotCommands));

        /// <summary>
        /// Its text is just the name, and no Escape gesture is attached to it here, so the key must
        /// be bound to it separately.
        /// </summary>
        public static RoutedUICommand EscapeKey = new RoutedUICommand("EscapeKey", "EscapeKey", typeof(PlotCommands));

        public static RoutedUICommand SortAscending = new RoutedUICommand("Sort: Ascending Order", "SortAscending", typeof(PlotCommands));

        public static RoutedUICommand SortDescending = new RoutedUICommand("Sort: Descending Order", "SortDescending", typeof(PlotCommands));

        /// <summary>
        /// For this command and several below, the Name repeats the spaced display text instead of
        /// a compact identifier; bindings are unaffected because they compare instances, not names.
        /// </summary>
        public static RoutedUICommand BatchColour = new RoutedUICommand("Change Colour Selected Graphs", "Change Colour Selected Graphs", typeof(PlotCommands));

        public static RoutedUICommand CopyFilesToNewLocation = new RoutedUICommand("Copy File(s) to New Location", "Copy File(s) to New Location", typeof(PlotCommands));

        public static RoutedUICommand ResetZoom = new RoutedUICommand("Reset Zoom", "ResetZoom", typeof(PlotCommands));
        public static RoutedUICommand CopyToClipBoard = new RoutedUICommand("Copy To Clipboard", "CopyToClipboard", typeof(PlotCommands));

        public static RoutedUICommand RemoveFromList = new RoutedUICommand("Remove From List", "RemoveFromList", typeof(PlotCommands));

        public static RoutedUICommand ShowCycles = new RoutedUICommand("Show Cycles for Selected File(s)", "ShowCycles", typeof(PlotCommands));

        public static RoutedUICommand DisplayOrHideSelected = new RoutedUICommand("Display/Hide", "DisplayOrHide", typeof(PlotCommands));
        public static RoutedUICommand ExportProcessedDataPage = new RoutedUICommand("Export Processed Data Page", "Export Processed Data Page", typeof(PlotCommands));

        public static RoutedUICommand SavePageAsDefault = new RoutedUICommand("Save page as default values", "SavePageAsDefault", typeof(PlotCommands));

        public static RoutedUICommand ReloadData = new RoutedUICommand("Reload data file(s)", "ReloadData", typeof(PlotCommands));

        public static RoutedUICommand Merge = new RoutedUICommand("Merge", "Merge", typeof(PlotCommands));
        public static RoutedUICommand SelectAll = new RoutedUICommand("SelectAll", "SelectAll", typeof(PlotCommands));

        public static RoutedUICommand DeSelectAll = new RoutedUICommand("DeSelectAll", "DeSelectAll", typeof(PlotCommands));
        /// <summary>
        /// ChangeColor and BatchColour are separate instances, so a binding for one never handles
        /// the other.
        /// </summary>
        public static RoutedUICommand ChangeColor = new RoutedUICommand("ChangeColor", "ChangeColor", typeof(PlotCommands));

        public static RoutedUICommand ShowInFolder = new RoutedUICommand("Show in folder(s)", "ShowInFolder", typeof(PlotCommands));
        public static RoutedUICommand RenameFile = new RoutedUICommand("Change Filename Label", "RenameFile", typeof(PlotCommands));

        public static RoutedUICommand MultiPanel = new RoutedUICommand("MultiPanel", "MultiPanel", typeof(PlotCommands));
        public static RoutedUICommand SaveFileList = new RoutedUICommand("Save file list and graph preset", "Save file list and graph preset", typeof(PlotCommands));
        public static RoutedUICommand LoadFileList = new RoutedUICommand("Load file list and graph preset", "Load file list and graph preset", typeof(PlotCommands));

        // Links to other softwares.
        public static RoutedUICommand UHPCControl = new RoutedUICommand("UHPC Control", "UHPC Control", typeof(PlotCommands));
        public static RoutedUICommand UHPCProtocol = new RoutedUICommand("UHPC Protocol Designer", "UHPC Protocol Designer", typeof(PlotCommands));

        public static RoutedUICommand ViewCustomerKnowledgeBase = new RoutedUICommand("View Customer Knowledge Base", "ViewCustomerKnowledgeBase", typeof(PlotCommands));
    }

}
