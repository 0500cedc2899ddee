/*
 * Contract for central application state: the current mode and sub-modes, and the selected
 * project, axis, profile and show. It also covers loading, saving, importing and reordering these,
 * plus joystick selection. It extends INotifyPropertyChanged so view models can follow selection
 * and mode changes. Most load and save operations report success as a bool, while
 * ProjectSaveBackup returns a string.
 */
using System;
using CyreNia.Model;
using GalaSoft.MvvmLight;
using CyreNia.ViewModel;
using System.Collections.Generic;
using CoolMuscle.Joysticks;
using System.ComponentModel;

namespace CyreNia.Services
{
    public interface IDataService : INotifyPropertyChanged
    {
        Modes Mode { get; set; }

        CreateModes CreateMode { get; set; }

        TestModes TestMode { get; set; }

        Project SelectedProject { get; }

        Axis SelectedAxis { get; set; }

        Profile SelectedProfile { get; set; }
        Show SelectedShow { get; set; }
        RecordedSelectedObservableCollection RecordedPoints { get; set; }
        int StartTime { get; set; }
        bool InEdit { get; set; }

        bool ProjectLoad(string filename);
        bool ProjectSave(string filename);
        string ProjectSaveBackup(string filename);
        bool ProjectNew();
        void ShowNew();
        bool ShowImport(string filename);
        void AllShowsImport();
        void ShowDelete();
        /// <summary>
        /// The tree drag-and-drop behaviour calls this with the drop target's show as current and
        /// the dragged show as insert.
        /// </summary>
        void ShowMove(Show current, Show insert);
        int ShowIndex(Show show);
        void ProfileClear();
        void AddRecentProject(string filename);
        List<string> RecentProjects { get; }
        bool ProfileLoad(string filename);
        bool ProfileSave(string filename);
        bool ProfileFixedIntervalImport(string filename);
        void ProfileNext();
        void ProfilePrev();

        void AxisNew();
        void AxisDuplicate();
        void AxisDelete();
        void AxesReload();
        Axis GetAxis(Guid axisId);

        string JoystickName { get; }
        int HasProfiles();
        JoystickInformation JoystickInfo { get; set; }
        List<JoystickInformation> Joysticks { get; }
        JoystickController Joystick { get; }
        void RefreshControllers();
    }
}
