using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using CyreNia.Model;
using CyreNia.Services;
using Xunit;

namespace CyreNia.Tests
{
    /// <summary>
    /// The project, show, profile and axis jobs of the data service, with real files.
    /// </summary>
    public class ProjectTests : IDisposable
    {
        private readonly TestServices services = new TestServices();

        public void Dispose() => services.Dispose();

        private IDataService Data => services.Data;

        [Fact]
        public void SavedProjectLoadsBackEqualAndUnchanged()
        {
            Project project = Data.SelectedProject;
            project.Axes[0].AxisProperties.MaxSpeed = 42;
            Profile profile = project.Shows[0].Profiles[0];
            profile.RecordedSample.Interval = 20;
            profile.RecordedSample.YValues = new[] { 1.0, 2.5, 4.0 }.ToList();
            profile.RecordedSample.SetSpeedFromPosition();
            string file = services.PathOf("show.cnp");

            Assert.True(Data.ProjectSave(file));
            ProjectMemento saved = project.CreateMemento();
            Data.ProjectNew();
            Assert.True(Data.ProjectLoad(file));

            Project loaded = Data.SelectedProject;
            Assert.Equal(saved, loaded.CreateMemento());
            Assert.Equal(Caretaker.Instance.GetMemento(loaded.Id), loaded.CreateMemento());
            Profile back = loaded.Shows[0].Profiles[0];
            Assert.Same(loaded.Axes[0], back.Axis);
            Assert.Same(back, Data.SelectedProfile);
            Assert.Equal(new[] { 0, 75.0, 75.0 }, back.RecordedSample.Speed.YValues);
            Assert.Equal(50, back.RecordedSample.Frequency);
        }

        [Fact]
        public void ChangesAfterSaveDifferFromTheSavedMemento()
        {
            string file = services.PathOf("show.cnp");
            Data.ProjectSave(file);
            Project project = Data.SelectedProject;
            var saved = Caretaker.Instance.GetMemento(project.Id);
            Assert.Equal(saved, project.CreateMemento());

            project.Shows[0].Profiles[0].RecordedSample.YValues = new[] { 1.0 }.ToList();
            Assert.NotEqual(saved, project.CreateMemento());
            project.Shows[0].Profiles[0].RecordedSample.Clear();
            project.Axes[0].Name = "Tilt";
            Assert.NotEqual(saved, project.CreateMemento());
        }

        [Fact]
        public void AShorterFixedIntervalCurveDiffersFromTheSavedMemento()
        {
            Project project = Data.SelectedProject;
            Profile profile = project.Shows[0].Profiles[0];
            profile.Fis.YValues = new List<double> { 1, 2, 3 };
            Data.ProjectSave(services.PathOf("show.cnp"));
            var saved = Caretaker.Instance.GetMemento(project.Id);

            profile.Fis.YValues = new List<double> { 1, 2 };

            Assert.NotEqual(saved, project.CreateMemento());
        }

        [Fact]
        public void UnreadableProjectKeepsTheOpenOne()
        {
            string file = services.PathOf("broken.cnp");
            File.WriteAllText(file, "<not a project/>");
            Project open = Data.SelectedProject;

            Assert.False(Data.ProjectLoad(file));
            Assert.Same(open, Data.SelectedProject);
            Assert.Single(services.Dialogs.Messages);
        }

        [Fact]
        public void NewProjectHasAnAxisWithAProfileInAShowAndNoMemento()
        {
            Data.ProjectSave(services.PathOf("old.cnp"));
            Assert.True(Data.ProjectNew());

            Project project = Data.SelectedProject;
            Assert.Single(project.Axes);
            Assert.Same(project.Axes[0], project.Shows.Single().Profiles.Single().Axis);
            Assert.Same(project.Shows[0], Data.SelectedShow);
            Assert.False(Caretaker.Instance.HasKey(project.Id));
        }

        [Fact]
        public void BackupIsACopyBesideTheProjectNamedByTime()
        {
            string file = services.PathOf("show.cnp");
            Data.ProjectSave(file);

            string first = Data.ProjectSaveBackup(file);
            string second = Data.ProjectSaveBackup(file);

            Assert.Equal(services.Folder, Path.GetDirectoryName(first));
            Assert.StartsWith("show-", Path.GetFileName(first));
            Assert.Equal(".cnp", Path.GetExtension(first));
            Assert.NotEqual(first, second);
            Guid id = Data.SelectedProject.Id;
            Assert.True(Data.ProjectLoad(second));
            Assert.Equal(id, Data.SelectedProject.Id);
        }

        [Fact]
        public void RecentProjectsPutTheLatestFirstOnceAndKeepTen()
        {
            for (int i = 0; i < 12; i++)
            {
                Data.AddRecentProject(services.PathOf(i + ".cnp"));
            }
            Data.AddRecentProject(services.PathOf("5.CNP"));

            Assert.Equal(10, Data.RecentProjects.Count);
            Assert.Equal(services.PathOf("5.CNP"), Data.RecentProjects[0]);
            Assert.Equal(services.PathOf("11.cnp"), Data.RecentProjects[1]);
            Assert.DoesNotContain(services.PathOf("5.cnp"), Data.RecentProjects);
        }

        [Fact]
        public void AxesAddDuplicateAndDeleteKeepOneProfilePerAxisInEveryShow()
        {
            Data.ShowNew();
            Data.AxisNew();
            Axis added = Data.SelectedAxis;
            added.AxisProperties.MaxTorque = 7;
            Data.AxisDuplicate();
            Axis copy = Data.SelectedAxis;
            Project project = Data.SelectedProject;

            Assert.Equal(new[] { "Axis 1", "Axis 2", "Axis 2 Copy" }, project.Axes.Select(a => a.Name));
            Assert.Equal(7, copy.AxisProperties.MaxTorque);
            Assert.NotSame(added.AxisProperties, copy.AxisProperties);
            foreach (Show show in project.Shows)
            {
                Assert.Equal(project.Axes.Select(a => a.Id), show.Profiles.Select(p => p.AxisId));
            }

            Data.SelectedAxis = added;
            Data.AxisDelete();
            Assert.DoesNotContain(added, project.Axes);
            Assert.All(project.Shows, s => Assert.DoesNotContain(s.Profiles, p => p.AxisId == added.Id));
        }

        [Fact]
        public void ShowsAreAddedDeletedAndMoved()
        {
            Data.ShowNew();
            Data.ShowNew();
            Project project = Data.SelectedProject;
            Assert.Equal(new[] { "Show 1", "Show 2", "Show 3" }, project.Shows.Select(s => s.Name));

            var actions = new List<NotifyCollectionChangedAction>();
            project.Shows.CollectionChanged += (s, e) => actions.Add(e.Action);
            Data.ShowMove(project.Shows[0], project.Shows[2]);
            Assert.Equal(new[] { "Show 3", "Show 1", "Show 2" }, project.Shows.Select(s => s.Name));
            // The shows tree follows removes and adds only.
            Assert.Equal(new List<NotifyCollectionChangedAction> { NotifyCollectionChangedAction.Remove, NotifyCollectionChangedAction.Add }, actions);

            Data.SelectedShow = project.Shows[1];
            Data.ShowDelete();
            Assert.Equal(new[] { "Show 3", "Show 2" }, project.Shows.Select(s => s.Name));
            Assert.Same(project.Shows[0], Data.SelectedShow);
            Assert.Same(project.Shows[0].Profiles[0], Data.SelectedProfile);
        }

        [Fact]
        public void CsvShowImportGivesEachNamedAxisItsColumnAtTheTimeRate()
        {
            Data.AxisNew();
            string file = services.PathOf("moves.csv");
            File.WriteAllLines(file, new[] { "time;Axis 2;Axis 1", "0;1;10", "0.02;2;20", "0.04;3;30" });

            Assert.True(Data.ShowImport(file));

            Show show = Data.SelectedShow;
            Assert.Equal("moves", show.Name);
            Assert.Equal(new[] { 10.0, 20, 30 }, show.Profiles[0].Fis.YValues);
            Assert.Equal(new[] { 1.0, 2, 3 }, show.Profiles[1].Fis.YValues);
            Assert.Equal(50, show.Profiles[0].Fis.Frequency, 6);
            Assert.Equal(SplineGenerationSource.FixedInterval, show.Profiles[0].SplineSource);
        }

        [Fact]
        public void CsvProfileImportFillsTheSelectedProfileAndBadFilesAreRefused()
        {
            string good = services.PathOf("good.csv");
            File.WriteAllLines(good, new[] { "0,5", "0.1,6", "0.2,7" });
            string bad = services.PathOf("bad.csv");
            File.WriteAllLines(bad, new[] { "0,5", "0.1,x" });

            Assert.True(Data.ProfileFixedIntervalImport(good));
            Assert.False(Data.ProfileFixedIntervalImport(bad));

            Assert.Equal(new[] { 5.0, 6, 7 }, Data.SelectedProfile.Fis.YValues);
            Assert.Equal(10, Data.SelectedProfile.Fis.Frequency, 6);
            Assert.Single(services.Dialogs.Messages);
        }

        [Fact]
        public void ShowsOfAnotherProjectAreImportedByAxisName()
        {
            Data.SelectedProject.Axes[0].Name = "Pan";
            Data.SelectedProject.Shows[0].Profiles[0].RecordedSample.YValues = new[] { 3.0, 4.0 }.ToList();
            string other = services.PathOf("other.cnp");
            Data.ProjectSave(other);
            Data.ProjectNew();
            Data.SelectedProject.Axes[0].Name = "Pan";
            Data.AxisNew();

            services.Dialogs.Files.Enqueue(other);
            Data.AllShowsImport();

            Show imported = Data.SelectedProject.Shows.Last();
            Assert.Equal(2, Data.SelectedProject.Shows.Count);
            Assert.Equal(new[] { 3.0, 4.0 }, imported.Profiles[0].RecordedSample.YValues);
            Assert.Empty(imported.Profiles[1].RecordedSample.YValues);
        }

        [Fact]
        public void SavedProfileLoadsIntoTheSelectedProfile()
        {
            Profile profile = Data.SelectedProfile;
            profile.RecordedSample.YValues = new[] { 1.0, 2.0 }.ToList();
            profile.Fis.YValues = new[] { 9.0 }.ToList();
            string file = services.PathOf("pan.cnf");
            Assert.True(Data.ProfileSave(file));

            Data.ShowNew();
            Profile target = Data.SelectedProfile;
            Assert.NotSame(profile, target);
            Assert.True(Data.ProfileLoad(file));

            Assert.Equal(new[] { 1.0, 2.0 }, target.RecordedSample.YValues);
            Assert.Equal(new[] { 9.0 }, target.Fis.YValues);
            Assert.Same(target, Data.SelectedShow.Profiles[0]);
        }
    }
}
