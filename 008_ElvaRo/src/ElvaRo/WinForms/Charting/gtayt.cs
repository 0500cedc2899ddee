// gtayt: the mouse-button snapshot that the chart's pointer leave/enter handlers store and compare (LightningChart.cs Chart_MouseLeave/ResetAfterMouseLeave/Chart_MouseEnter:
// lmtiz = gtayt.hevmo(), lmtiz.hevmp(), lmtiz == mouseMode), as InteractiveDeviceButtonState: hevmo() = the buttons held now (read from
// Control.MouseButtons), hevmp() = IsAnyButtonDown, == / != compare every button.
internal struct gtayt
{
    private System.Windows.Forms.MouseButtons m_buttons;

    internal static gtayt hevmo()
    {
        return new gtayt() { m_buttons = System.Windows.Forms.Control.MouseButtons };
    }

    internal bool hevmp()
    {
        return m_buttons != System.Windows.Forms.MouseButtons.None;
    }

    public static bool operator ==(gtayt a, gtayt b)
    {
        return a.m_buttons == b.m_buttons;
    }

    public static bool operator !=(gtayt a, gtayt b)
    {
        return !(a == b);
    }

    public override bool Equals(object obj)
    {
        return obj is gtayt && this == (gtayt)obj;
    }

    public override int GetHashCode()
    {
        return (int)m_buttons;
    }
}
