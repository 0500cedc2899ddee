using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Runtime.Serialization;

namespace CyreNia.Model
{
    /// <summary>
    /// A project: its axes, its shows (one profile per axis in each) and the defaults for new axes
    /// and charts. The contract name and the field names are the stored format. After a load,
    /// Initialize must run before anything reads the shows, because it links them to this project.
    /// </summary>
    [DataContract(Name = "CyreNiaProjectV1", Namespace = "")]
    public class Project : ObservableObject, IModel, IDisposable
    {
        [DataMember(IsRequired = true)]
        private Guid id;

        [DataMember(IsRequired = true)]
        private string name;

        [DataMember(IsRequired = true)]
        private ObservableCollection<Axis> axes;

        [DataMember(IsRequired = true)]
        private ObservableCollection<Show> shows;

        [DataMember(Name = "ap")]
        private AxisProperties axisProperties;

        [DataMember(Name = "cp")]
        private ChartProperties chartProperties;

        public Project(string name = null)
        {
            id = Guid.NewGuid();
            this.name = string.IsNullOrWhiteSpace(name) ? string.Empty : name;
            axisProperties = new AxisProperties(null);
            chartProperties = new ChartProperties(null);
            axes = new ObservableCollection<Axis>();
            shows = new ObservableCollection<Show>();
        }

        [Browsable(false)]
        public Guid Id => id;

        public string Name
        {
            get { return name; }
            set { Set(ref name, value); }
        }

        [Browsable(false)]
        public ObservableCollection<Axis> Axes => axes;

        [Browsable(false)]
        public ObservableCollection<Show> Shows => shows;

        /// <summary>
        /// The properties a new axis starts with.
        /// </summary>
        public AxisProperties AxisProperties => axisProperties;

        /// <summary>
        /// The chart ranges a profile without data is drawn with.
        /// </summary>
        public ChartProperties ChartProperties => chartProperties;

        /// <summary>
        /// Fills what an older file may lack and links the loaded axes and shows to this project.
        /// </summary>
        public void Initialize()
        {
            if (axes == null) axes = new ObservableCollection<Axis>();
            if (shows == null) shows = new ObservableCollection<Show>();
            if (axisProperties == null) axisProperties = new AxisProperties(null);
            if (chartProperties == null) chartProperties = new ChartProperties(null);
            if (name == null) name = string.Empty;

            foreach (Axis axis in axes)
            {
                axis.Initialize();
            }
            foreach (Show show in shows)
            {
                show.Initialize(this);
            }
        }

        public ProjectMemento CreateMemento()
        {
            return new ProjectMemento(this);
        }

        /// <summary>
        /// Releases the shows and the axes' message registrations.
        /// </summary>
        public void Dispose()
        {
            foreach (Show show in shows.ToList())
            {
                show.Dispose();
            }
            foreach (Axis axis in axes)
            {
                axis.Unload();
            }
        }
    }
}
