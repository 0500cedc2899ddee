/*
 * Snapshots a project's Id, name, axis and chart properties, and one memento per axis and per show
 * keyed by Id. It also defines value equality over that snapshot.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace CyreNia.Model {

  public class ProjectMemento : IMemento, IEquatable<ProjectMemento> {
    #region Constructors
    public ProjectMemento(Project project) {
      Id = project.Id;
      Name = project.Name;

      Ap = new AxisProperties(project.AxisProperties);
      Cp = new ChartProperties(project.ChartProperties);

      Axes = new Dictionary<Guid, AxisMemento>();
      // Dictionary.Add throws ArgumentException when two axes share an Id; shows are added the
      // same way.
      project.Axes.ToList().ForEach(a => Axes.Add(a.Id, new AxisMemento(a)));

      Shows = new Dictionary<Guid, ShowMemento>();
      project.Shows.ToList().ForEach(s => Shows.Add(s.Id, new ShowMemento(s)));
    }
    #endregion

    #region Properties
    public Guid Id { get; private set; }
    public string Name { get; private set; }

    public AxisProperties Ap { get; private set; }
    public ChartProperties Cp { get; private set; }
    public Dictionary<Guid, AxisMemento> Axes { get; private set; }
    public Dictionary<Guid, ShowMemento> Shows { get; private set; }
    #endregion

    #region Methods
    /// <summary>
    /// Counts are checked first, so with unique keys an empty one-way Except over the key and
    /// memento pairs means both dictionaries hold the same pairs.
    /// </summary>
    public bool Equals(ProjectMemento m) => !(m == null || !Equals(Id, m.Id) || !string.Equals(Name, m.Name) || Axes.Count != m.Axes.Count || Shows.Count != m.Shows.Count ||
                                        !Ap.Equals(m.Ap) || !Cp.Equals(m.Cp) || Axes.Except(m.Axes).Any() || Shows.Except(m.Shows).Any());

    public override bool Equals(object o) {
      if (o == null) { return false; }
      if (ReferenceEquals(this, o)) { return true; }
      // The exact type check keeps a memento from comparing equal to an instance of a derived
      // type.
      return GetType() == o.GetType() && Equals(o as ProjectMemento);
    }

    /// <summary>
    /// Hashing Id alone stays consistent with Equals, because equal mementos must have equal Ids.
    /// </summary>
    public override int GetHashCode() => Id.GetHashCode();
    #endregion
  }
}
