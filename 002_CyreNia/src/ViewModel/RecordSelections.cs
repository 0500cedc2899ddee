using System;
using System.Collections.Generic;

namespace CyreNia.ViewModel
{
    /// <summary>
    /// The user's record-tab selections for the current show, remembered while the app is
    /// running so the page restores exactly as it was left after the page rebuilds. The
    /// control type lives here rather than on the view model because the rebuilt page reads
    /// this initial state when it is constructed.
    /// </summary>
    public class RecordSelections
    {
        /// <summary>The current option value, or null before the user has chosen one.</summary>
        public string ControlType { get; set; }

        /// <summary>The record interval in milliseconds, or zero before the user has set one.</summary>
        public double Interval { get; set; }

        /// <summary>
        /// Axes are remembered by profile id, so a rebuilt page's new profile view models can look
        /// up the same selections; each id is held at most once.
        /// </summary>
        private readonly HashSet<Guid> selectedProfiles = new HashSet<Guid>();

        public bool IsProfileSelected(Guid profileId)
        {
            return selectedProfiles.Contains(profileId);
        }

        /// <summary>
        /// Deselecting an id that was never selected does nothing, and selecting one twice keeps a
        /// single entry.
        /// </summary>
        public void SetProfileSelected(Guid profileId, bool isSelected)
        {
            if (isSelected)
            {
                selectedProfiles.Add(profileId);
            }
            else
            {
                selectedProfiles.Remove(profileId);
            }
        }

        /// <summary>Forgets every remembered selection for the current show.</summary>
        public void Clear()
        {
            // These are the values the view model treats as "nothing chosen": a null control type
            // falls back to the default option and a zero interval to the default setting.
            ControlType = null;
            Interval = 0;
            selectedProfiles.Clear();
        }
    }
}
