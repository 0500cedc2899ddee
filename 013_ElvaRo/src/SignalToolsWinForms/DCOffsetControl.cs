/*
 * Keeps one FrequencySineSweepComponent in step with a row of editors for enabled state,
 * amplitude, offset, start and end frequency, and duration. Any user edit copies every editor
 * value into the component and raises OnComponentParametersChanged with it. The remove button only
 * raises OnComponentRemove. UpdateFromComponentProperties works the other way, loading the
 * component into the editors while mbSilent mutes the change handlers, so a load is not reported
 * as a user edit.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;

using ElvaRo.WinForms.SignalProcessing;

namespace SignalToolsWinForms
{
    /// <summary>
    /// Defines control used to edit parameters of the DC offset component of the Sine Sweep magnitude vector.
    /// </summary>
    [ToolboxItem(false)]
    internal partial class DCOffsetControl : UserControl
    {
        public DCOffsetControl()
        {
            InitializeComponent();
        }


        /// <summary>
        /// Edits are written into this same object, so any holder of this reference sees them
        /// without a new instance being made.
        /// </summary>
        internal FrequencySineSweepComponent FrequencySineSweepsOffsetComponent = new FrequencySineSweepComponent();
        /// <summary>
        /// True only while UpdateFromComponentProperties runs, where it makes both change handlers
        /// skip their work.
        /// </summary>
        bool mbSilent = false;

        /// <summary>
        /// Overwrites all six fields, not just the edited one, converting each decimal editor value
        /// to double.
        /// </summary>
        private void UpdateSineSweepComponent()
        {
            this.FrequencySineSweepsOffsetComponent.m_bEnabled = scControlEnabled.Checked;
            this.FrequencySineSweepsOffsetComponent.m_dAmplitude = (double)this.scAmplitude.Value;
            this.FrequencySineSweepsOffsetComponent.m_dOffset = (double)this.scOffset.Value;
            this.FrequencySineSweepsOffsetComponent.m_dFrequencyFrom = (double)this.scFrequencyFrom.Value;
            this.FrequencySineSweepsOffsetComponent.m_dFrequencyTo = (double)this.scFrequencyTo.Value;
            this.FrequencySineSweepsOffsetComponent.m_dDurationMs = (double)this.scDuration.Value;
        }


        private void OnValueChanged(object sender, EventArgs e)
        {
            if (mbSilent == false)
            {
                UpdateSineSweepComponent();

                if (this.OnComponentParametersChanged != null)
                    this.OnComponentParametersChanged(this, this.FrequencySineSweepsOffsetComponent);
            }
        }


        private void OnEnabledCheckedChanged(object sender, EventArgs e)
        {
            if (mbSilent == false)
            {
                UpdateSineSweepComponent();

                if (this.OnComponentParametersChanged != null)
                    this.OnComponentParametersChanged(this, this.FrequencySineSweepsOffsetComponent);
            }
        }


        internal delegate void OnComponentParametersChangedHandler(object sender, FrequencySineSweepComponent component);
        internal event OnComponentParametersChangedHandler OnComponentParametersChanged;

        /// <summary>
        /// Passes this control as the sender so the host can tell which row to drop; the control
        /// does not remove itself.
        /// </summary>
        private void OnButtonRemove(object sender, EventArgs e)
        {
            if (this.OnComponentRemove != null)
                this.OnComponentRemove(this);
        }

        internal delegate void OnComponentRemoveHandler(object sender);
        internal event OnComponentRemoveHandler OnComponentRemove;



        internal void UpdateFromComponentProperties()
        {
            // Each setter below would otherwise fire ValueChanged or CheckedChanged and report a
            // half-loaded component.
            mbSilent = true;

            this.scControlEnabled.Checked = this.FrequencySineSweepsOffsetComponent.m_bEnabled;
            // The component values must lie within the editor ranges set in the designer, since a
            // NumericUpDown throws when given a value outside its Minimum and Maximum.
            this.scAmplitude.Value = (decimal)this.FrequencySineSweepsOffsetComponent.m_dAmplitude;
            this.scOffset.Value = (decimal)this.FrequencySineSweepsOffsetComponent.m_dOffset;
            this.scFrequencyFrom.Value = (decimal)this.FrequencySineSweepsOffsetComponent.m_dFrequencyFrom;
            this.scFrequencyTo.Value = (decimal)this.FrequencySineSweepsOffsetComponent.m_dFrequencyTo;
            this.scDuration.Value = (decimal)this.FrequencySineSweepsOffsetComponent.m_dDurationMs;

            mbSilent = false;
        }
    }
}
