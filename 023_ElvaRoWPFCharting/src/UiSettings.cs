/*
 * Keeps a list of listeners, each held through a WeakReference so that registration does not keep
 * a listener alive. rjqpc calls rjxjz on every listener still alive. Registration (rjxkd) and
 * removal (rjxkf) both lock the list; Dispose clears the list and then drops it.
 */
using System; using System.Collections.Generic; using System.Runtime.Serialization; using win = System.Windows;

namespace ElvaRo.WPF.Charting
{ [Serializable]
        public class UiSettings : win.Freezable, IUiSettings, IDisposable { [NonSerialized]
private List<WeakReference> m_listeners = new List<WeakReference>();
public UiSettings() { }
public void
Dispose() { GC.SuppressFinalize(this); Dispose(true); }
protected virtual void Dispose(bool
disposing) {
if (disposing) {
{ lock (m_listeners) { m_listeners.Clear(); } }
}
m_listeners = null;
}
[OnDeserialized]
private void OnDeserializedHandler(StreamingContext context) {
// The field is NonSerialized, so it arrives null and must be rebuilt before any listener
// registers.
if (m_listeners != null) { m_listeners.Clear(); }
m_listeners = new List<WeakReference>(); }
/// <summary>
/// No duplicate check is made, so a listener added twice needs two removals.
/// </summary>
void IUiSettings.rjxkd(xtpai listener) {
lock (m_listeners) { m_listeners.Add(new WeakReference(listener)); }
}
/// <summary>
/// Removes only the first entry whose target is the listener and returns true; returns false when
/// no entry matches.
/// </summary>
bool IUiSettings.rjxkf(xtpai listener) {
lock (m_listeners) {
WeakReference reference = null;
for (int i = 0;
i < m_listeners.Count;
i++) {
reference = m_listeners[i];
if (reference.Target == listener) {
m_listeners.RemoveAt(i);
reference.Target = null;
return
true;
}
reference = null;
}
}
return
false;
}
internal void rjqpc() {
// A copy taken under the lock is walked, so subscribing or unsubscribing during notification is safe.
WeakReference[] snapshot;
lock (m_listeners) { snapshot = m_listeners.ToArray(); }
foreach (WeakReference er in snapshot) {
// Target is read once, because it becomes null once the listener has been collected.
xtpai target = er.Target as xtpai;
if (target != null) { target.rjxjz(this);
}
}
}

        protected override win.Freezable CreateInstanceCore()
        {
            return null;
        }

        private bool IsRegistered(xtpai listener) {
foreach (var er in m_listeners) {
if (er.Target == listener) { return true; }
}
return
false;
}
}
}
