/*
 * Abstract chart node that registers itself with an IUiSettings source and keeps a needs-update
 * flag. Assigning a different source, or a call from that source through rjxjz, sets the flag and
 * calls rjxka. Subclasses clear the flag through rjqoy.
 */
using ElvaRo.WPF.Charting;
using ElvaRo.RenderingEngine;

internal abstract class xtpaj : ChartNode, xtpai, IDDContainer {
private IUiSettings m_uiSettings;
internal abstract void FreeDrawData();
internal xtpaj() : this(null, null) { }
private bool m_bNeedsUpdate = true;
internal xtpaj(IChartNode owner, IUiSettings uiSettings) : base(owner) {
rjnac = uiSettings;
}
protected override void Dispose(bool disposing) {
m_uiSettings = null;
base.Dispose(disposing);
}
internal IUiSettings rjnac {
get {
return m_uiSettings;
}
set {
// Re-assigning the same source is a no-op, so it is never registered twice through this setter.
if (m_uiSettings == value) return;
if (m_uiSettings != null) {
m_uiSettings.rjxkf(this);
}
m_uiSettings = value;
if (m_uiSettings != null) {
m_uiSettings.rjxkd(this);
}
m_bNeedsUpdate = true; rjxka();
}
}
internal bool rjqoz {
get {
return m_bNeedsUpdate;
}
}
/// <summary>
/// Returns early while an update is pending, so rjxka runs here only when the flag goes from false
/// to true.
/// </summary>
internal void rjqox() {
if (m_bNeedsUpdate) {
return;
}
m_bNeedsUpdate = true; rjxka();
}
protected void rjqoy() {
m_bNeedsUpdate = false;
}
void IDDContainer.FreeDrawData() {
FreeDrawData();
}
void xtpai.rjxjz(IUiSettings settings) { m_bNeedsUpdate = true; rjxka();}
protected virtual void rjxka() { rjxjx(this, this, 0, null);}
}
