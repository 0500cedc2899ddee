/*
 * Process-wide, lazily created store of IMemento objects keyed by their Id. Storing a memento with
 * an existing Id replaces the earlier one, and looking up an absent key returns null rather than
 * throwing.
 */
using System;
using System.Collections.Generic;

namespace CyreNia.Model {
    public class Caretaker {
        private static readonly log4net.ILog Log = log4net.LogManager.GetLogger(typeof(Caretaker));
        private Caretaker() { }
        private static Caretaker _instance = null;
        private Dictionary<Guid, IMemento> mementos = new Dictionary<Guid, IMemento>();

        public static Caretaker Instance => _instance ?? (_instance = new Caretaker());
        public IMemento GetMemento(Guid key) => mementos.ContainsKey(key) ? mementos[key] : null;
        public void SetMemento(IMemento memento) => mementos[memento.Id] = memento;
        public void Clear() => mementos.Clear();
        public bool HasKey(Guid key) => mementos.ContainsKey(key);
    }
}
