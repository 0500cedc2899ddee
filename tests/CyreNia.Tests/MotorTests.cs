using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using CoolMuscle.Communication;
using CyreNia.Model;
using CyreNia.Services;
using CyreNia.ViewModel;
using Xunit;

namespace CyreNia.Tests
{
    /// <summary>
    /// Loading profiles into motors, homing and running a show, on connected stand-in motors.
    /// </summary>
    public class MotorTests : IDisposable
    {
        private readonly TestServices services = new TestServices();
        private readonly Project project;
        private readonly Axis pan;
        private readonly Axis tilt;

        public MotorTests()
        {
            services.Data.AxisNew();
            project = services.Data.SelectedProject;
            pan = project.Axes[0];
            tilt = project.Axes[1];
            pan.Motor = new MotorConnection(new ConnectionInformation { MotorSerialNo = "S1" });
            pan.Motor.Connect("S1");
        }

        public void Dispose() => services.Dispose();

        private Profile PanProfile(Show show) => show.Profiles.First(p => p.Axis == pan);

        [Fact]
        public void LoadAllWritesTheConnectedAxesThatHaveCurves()
        {
            PanProfile(project.Shows[0]).RecordedSample.YValues = new List<double> { 1, 2 };
            services.Data.ShowNew();
            var axes = new AxesViewModel(services.Data, services.Dialogs, new NoConnections());

            Assert.True(axes.LoadMotorAllCommand.CanExecute(null));
            axes.LoadMotorAllCommand.Execute(null);

            Assert.Equal(new[] { pan }, services.Dialogs.MotorLoads.Single());
            Assert.Equal(100, pan.Motor.TransmitPercent);
        }

        [Fact]
        public void HomingOutsideItsRangeCannotRunAndGoodValuesAreWritten()
        {
            var axes = new AxesViewModel(services.Data, services.Dialogs, new NoConnections());
            axes.SelectedItem = pan;

            pan.AxisHomingParameters.K47HomingTorque = 5;
            Assert.False(axes.HomeAxisCommand.CanExecute(null));

            pan.AxisHomingParameters.K47HomingTorque = 30;
            pan.AxisHomingParameters.K27HomingInput = 2;
            Assert.True(axes.WriteHomeParametersCommand.CanExecute(null));
            axes.WriteHomeParametersCommand.Execute(null);

            Assert.Equal(30, pan.Motor.K[47]);
            Assert.Equal(2, pan.Motor.K[27]);
            Assert.Empty(services.Dialogs.Messages);
        }

        [Fact]
        public void ShowStreamsItsConnectedProfilesFromTheStartTime()
        {
            Show show = project.Shows[0];
            Profile profile = PanProfile(show);
            profile.RecordedSample.Interval = 50;
            profile.RecordedSample.YValues = new List<double> { 0, 1, 2, 3 };

            show.StartShow(1000);
            Assert.False(pan.Motor.SplineStreaming);

            show.StartShow(100);
            Assert.True(pan.Motor.SplineStreaming);
            Assert.True(pan.Motor.IsEnabled);
            Assert.Equal(50, pan.Motor.CML.DataStreamingPeriod);
            Assert.False(tilt.IsConnected);

            show.StopShow();
            Assert.False(pan.Motor.SplineStreaming);
        }

        private class NoConnections : IConnectionService
        {
            public ObservableCollection<Connection> Connections { get; set; } = new ObservableCollection<Connection>();
            public string SearchStatus => string.Empty;
            public bool IsSearching => false;
            public void GetConnections() { }
            public void AddConnectionInfo(Axis axis, string serialNo) { }
            public void RemoveConnectionInfo(Axis axis) { }
            public void RemoveConnectionInfo(Connection connection) { }
            public Task ConnectAsync(Axis axis, bool broadcast = true) => Task.CompletedTask;
            public Task ConnectWithProgressAsync(Axis axis) => Task.CompletedTask;
            public Task ConnectAllWithProgressAsync() => Task.CompletedTask;
            public void Disconnect(Axis axis, bool broadcast = true) { }
            public void DisconnectAll() { }
            public void Refresh() { }
            public void ResetAll(List<Axis> axes) { }
        }
    }
}
