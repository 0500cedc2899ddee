/*
 * Shows a window that waits for several motors to finish transmitting and lets the user cancel or
 * close it. The constructor subscribes to each axis motor's PropertyChanged and records each
 * serial number in a pending list. Change handling removes a serial once its motor reports
 * TransmitPercent of 100. A one-second timer swaps Cancel for Close when the list is empty, and
 * Closed detaches every handler and stops the timer.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Threading;
using CoolMuscle.Communication;
using CyreNia.Model;
using GalaSoft.MvvmLight;

namespace CyreNia.View {
    /// <summary>
    /// Interaction logic for MotorLoadView.xaml
    /// </summary>
    public partial class MotorLoadView : Window {
        private List<Axis> axes;
        /// <summary>
        /// This list is static, so all instances share it, and each constructor clears it before
        /// adding its own serials.
        /// </summary>
        private static List<string> complete = new List<string>();
        private DispatcherTimer dt = new DispatcherTimer();
        public MotorLoadView(List<Axis> axes) {
            InitializeComponent();
            this.axes = axes;
            complete.Clear();
            foreach (var a in axes) {
                a.Motor.PropertyChanged += Motor_PropertyChanged;
                complete.Add(a.SerialNo);
            }
            Closed += MotorLoadView_Closed;
            dt.Tick += dt_Tick;
            dt.Interval = new TimeSpan(0, 0, 1);
            dt.Start();
        }

        /// <summary>
        /// The timer polls the list rather than reacting to each change. Nothing here hides Close
        /// again once it is shown.
        /// </summary>
        void dt_Tick(object sender, EventArgs e) {
            if (complete.Count == 0) {
                BtnClose.Visibility = Visibility.Visible;
                BtnCancel.Visibility = Visibility.Hidden;
            }
        }

        void MotorLoadView_Closed(object sender, EventArgs e) {
            foreach (var a in axes) {
                a.Motor.PropertyChanged -= Motor_PropertyChanged;
            }
            // Detaching the handlers here stops the motors' events from reaching this window after
            // it closes.
            dt.Stop();
            dt.Tick -= dt_Tick;
            Closed -= MotorLoadView_Closed;
        }
        void Motor_PropertyChanged(object sender, PropertyChangedEventArgs e) {
            var m = sender as MotorConnection;
            if (m == null) return;
            // Any property change triggers this check. Equals compares the boxed values, so it
            // holds only for an int value of 100. Removing a serial that is already gone does
            // nothing.
            if (Equals(m.TransmitPercent, 100)) {
                complete.Remove(m.MotorSerialNo);
            }
        }
        void Cancel_OnClick(object sender, RoutedEventArgs e) {
            foreach (var axis in axes) {
                // Cancel is sent to every axis, finished or not. Setting DialogResult then closes
                // a window opened with ShowDialog, which runs the Closed cleanup.
                axis.Motor.WriteCancel(string.Empty);
            }

            DialogResult = false;
        }

        void Close_OnClick(object sender, RoutedEventArgs e) {
            DialogResult = true;
        }
    }
}
