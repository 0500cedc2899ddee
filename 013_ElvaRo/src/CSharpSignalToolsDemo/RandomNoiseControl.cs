/*
 * Edits one RandomNoiseComponent through a row made of an enabled checkbox, an amplitude field, an
 * offset field and a delete button. Any user change copies all three values into m_component and
 * raises RandomNoiseChanged with that same object. Init works in the opposite direction: it pushes
 * m_component into the fields with inChangedEvent set, so the callbacks those assignments trigger
 * are ignored. The delete button only raises RandomNoiseDeleted, and removing the row is left to
 * the subscriber.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Windows.Forms;
using System.ComponentModel;

using ElvaRo.WinForms.SignalProcessing;

namespace CSharpSignalToolsDemo
{
    [ToolboxItem(false)]
    class RandomNoiseControl : UserControl
    {
        internal delegate void RandomNoiseChangedEventHandler(object sender, RandomNoiseComponent component);
        internal delegate void RandomNoiseDeletedEventHandler(object sender);

        /// <summary>
        /// The owner may replace this object, and Init must then be called for the fields to show
        /// it. Until the first edit or Init, its values come from its own constructor and may
        /// differ from what the fields display.
        /// </summary>
        internal RandomNoiseComponent m_component = new RandomNoiseComponent();

        /// <summary>
        /// True only during Init; it suppresses change reporting while the fields are set
        /// programmatically.
        /// </summary>
        bool inChangedEvent = false;

        RandomNoiseChangedEventHandler m_eventRandomNoiseChanged;
        RandomNoiseDeletedEventHandler m_eventRandomNoiseDeleted;

        // GUI
        private System.Windows.Forms.CheckBox m_checkBoxstatus;
        private System.Windows.Forms.NumericUpDown m_numericAmplitude;
        private System.Windows.Forms.NumericUpDown m_numericOffset;
        private System.Windows.Forms.Button m_buttonDelete;

        private System.ComponentModel.IContainer components;

        public RandomNoiseControl(){
            InitializeComponent();
        }

        /// <summary>
        /// Copies all three fields together, so an event from one field also overwrites the other
        /// two with the values on screen.
        /// </summary>
        private void GetChanges()
        {
            m_component.m_bEnabled = m_checkBoxstatus.Checked;
            m_component.m_dAmplitude = (double)m_numericAmplitude.Value;
            m_component.m_dOffset = (double)m_numericOffset.Value;
        }

        private void OnStatusCheckedChanged(object sender, EventArgs e)
        {
            if (!inChangedEvent)
            {
                GetChanges();
                if (m_eventRandomNoiseChanged != null)
                {
                    m_eventRandomNoiseChanged(this, m_component);
                }
            }
        }

        private void OnRandomNoiseValueChanged(object sender, EventArgs e)
        {
            if (!inChangedEvent)
            {
                GetChanges();
                if (m_eventRandomNoiseChanged != null)
                {
                    m_eventRandomNoiseChanged(this, m_component);
                }
            }
        }

        /// <summary>
        /// A concurrent add or remove that changes the field between the read and the exchange
        /// makes the loop retry with the newer delegate.
        /// </summary>
        internal event RandomNoiseChangedEventHandler RandomNoiseChanged
        {
            add
            {
                RandomNoiseChangedEventHandler current = m_eventRandomNoiseChanged;
                RandomNoiseChangedEventHandler expected;
                do
                {
                    expected = current;
                    RandomNoiseChangedEventHandler updated = (RandomNoiseChangedEventHandler)Delegate.Combine(expected, value);
                    current = Interlocked.CompareExchange(ref m_eventRandomNoiseChanged, updated, expected);
                } while (current != expected);
            }
            remove
            {
                RandomNoiseChangedEventHandler current = m_eventRandomNoiseChanged;
                RandomNoiseChangedEventHandler expected;
                do
                {
                    expected = current;
                    RandomNoiseChangedEventHandler updated = (RandomNoiseChangedEventHandler)Delegate.Remove(expected, value);
                    current = Interlocked.CompareExchange(ref m_eventRandomNoiseChanged, updated, expected);
                } while (current != expected);
            }
        }

        internal event RandomNoiseDeletedEventHandler RandomNoiseDeleted
        {
            add
            {
                RandomNoiseDeletedEventHandler current = m_eventRandomNoiseDeleted;
                RandomNoiseDeletedEventHandler expected;
                do
                {
                    expected = current;
                    RandomNoiseDeletedEventHandler updated = (RandomNoiseDeletedEventHandler)Delegate.Combine(expected, value);
                    current = Interlocked.CompareExchange(ref m_eventRandomNoiseDeleted, updated, expected);
                } while (current != expected);
            }
            remove
            {
                RandomNoiseDeletedEventHandler current = m_eventRandomNoiseDeleted;
                RandomNoiseDeletedEventHandler expected;
                do
                {
                    expected = current;
                    RandomNoiseDeletedEventHandler updated = (RandomNoiseDeletedEventHandler)Delegate.Remove(expected, value);
                    current = Interlocked.CompareExchange(ref m_eventRandomNoiseDeleted, updated, expected);
                } while (current != expected);
            }
        }

        /// <summary>
        /// Passes only this control; subscribers identify the row by sender.
        /// </summary>
        private void OnDeleteButtonClicked(object sender, EventArgs e)
        {
            if (m_eventRandomNoiseDeleted != null)
            {
                m_eventRandomNoiseDeleted(this);
            }
        }

        /// <summary>
        /// Amplitude must lie between 0 and 10,000,000 and offset between -10,000,000 and
        /// 10,000,000, or the NumericUpDown Value setter throws. NaN or infinity makes the decimal
        /// cast throw.
        /// </summary>
        internal void Init()
        {
            // refresh GUI
            inChangedEvent = true;
            {
                m_checkBoxstatus.Checked = m_component.m_bEnabled;

                m_numericAmplitude.Value = (decimal)m_component.m_dAmplitude;
                m_numericOffset.Value = (decimal)m_component.m_dOffset;
            }
            inChangedEvent = false;
        }
        protected override void Dispose( bool disposing )
        {
            if( disposing && components != null )
            {
                components.Dispose();
            }
            base.Dispose( disposing );
        }

        #region Component Designer generated code
        /// <summary>
        /// Designer defaults are: checkbox checked, amplitude 10 and offset 0, both with two
        /// decimal places. The sign flag in the offset Minimum's decimal constructor makes that
        /// minimum -10,000,000.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(RandomNoiseControl));
            this.m_checkBoxstatus = new System.Windows.Forms.CheckBox();
            this.m_numericAmplitude = new System.Windows.Forms.NumericUpDown();
            this.m_numericOffset = new System.Windows.Forms.NumericUpDown();
            this.m_buttonDelete = new System.Windows.Forms.Button();
            ((System.ComponentModel.ISupportInitialize)(this.m_numericAmplitude)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_numericOffset)).BeginInit();
            this.SuspendLayout();
            // m_checkBoxstatus
            this.m_checkBoxstatus.AutoSize = true;
            this.m_checkBoxstatus.Checked = true;
            this.m_checkBoxstatus.CheckState = System.Windows.Forms.CheckState.Checked;
            this.m_checkBoxstatus.Location = new System.Drawing.Point(23, 2);
            this.m_checkBoxstatus.Name = "m_checkBoxstatus";
            this.m_checkBoxstatus.Size = new System.Drawing.Size(15, 14);
            this.m_checkBoxstatus.TabIndex = 0;
            this.m_checkBoxstatus.UseVisualStyleBackColor = true;
            this.m_checkBoxstatus.CheckedChanged += new System.EventHandler(this.OnStatusCheckedChanged);
            // m_numericAmplitude
            this.m_numericAmplitude.DecimalPlaces = 2;
            this.m_numericAmplitude.Location = new System.Drawing.Point(64, 0);
            this.m_numericAmplitude.Maximum = new decimal(new int[] {
            10000000,
            0,
            0,
            0});
            this.m_numericAmplitude.Name = "m_numericAmplitude";
            this.m_numericAmplitude.Size = new System.Drawing.Size(104, 20);
            this.m_numericAmplitude.TabIndex = 1;
            this.m_numericAmplitude.Value = new decimal(new int[] {
            10,
            0,
            0,
            0});
            this.m_numericAmplitude.ValueChanged += new System.EventHandler(this.OnRandomNoiseValueChanged);
            // m_numericOffset
            this.m_numericOffset.DecimalPlaces = 2;
            this.m_numericOffset.Location = new System.Drawing.Point(174, 0);
            this.m_numericOffset.Maximum = new decimal(new int[] {
            10000000,
            0,
            0,
            0});
            this.m_numericOffset.Minimum = new decimal(new int[] {
            10000000,
            0,
            0,
            -2147483648});
            this.m_numericOffset.Name = "m_numericOffset";
            this.m_numericOffset.Size = new System.Drawing.Size(104, 20);
            this.m_numericOffset.TabIndex = 2;
            this.m_numericOffset.ValueChanged += new System.EventHandler(this.OnRandomNoiseValueChanged);
            // m_buttonDelete
            this.m_buttonDelete.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.m_buttonDelete.Image = ((System.Drawing.Image)(resources.GetObject("m_buttonDelete.Image")));
            this.m_buttonDelete.Location = new System.Drawing.Point(286, 0);
            this.m_buttonDelete.Name = "m_buttonDelete";
            this.m_buttonDelete.Size = new System.Drawing.Size(37, 20);
            this.m_buttonDelete.TabIndex = 5;
            this.m_buttonDelete.UseVisualStyleBackColor = true;
            this.m_buttonDelete.Click += new System.EventHandler(this.OnDeleteButtonClicked);
            // RandomNoiseControl
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.m_buttonDelete);
            this.Controls.Add(this.m_numericOffset);
            this.Controls.Add(this.m_numericAmplitude);
            this.Controls.Add(this.m_checkBoxstatus);
            this.Margin = new System.Windows.Forms.Padding(0);
            this.Name = "RandomNoiseControl";
            this.Size = new System.Drawing.Size(328, 20);
            ((System.ComponentModel.ISupportInitialize)(this.m_numericAmplitude)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_numericOffset)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion

    }
}
