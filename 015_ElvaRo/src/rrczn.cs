/// <summary>
/// rrcym node implementing rrcyi, with two strings held in kqwvh.
/// </summary>
class rrczn
  : rrcym
  , rrcyi
{
    public rrczn()
    { }
    public rrczn(string label)
    { kqwxu = label; }

    public override string kquvz { get { return rrdgx.krfxo(1739); } }
    /// <summary>
    /// Each get wraps this in a new rrczc; set calls kqwya(this) on the given rrczc, so a null
    /// value throws.
    /// </summary>
    public rrczc kqxap { get { return new rrczc(this); } set { value.kqwya(this); } }
    public string kqwxu { get { return (string)kqwvh[(object)rrdgx.krfxo(1732)]; } set { kqwvh[(object)rrdgx.krfxo(1753)] = (object)value; } }
    public string kqwby { get { return (string)kqwvh[(object)rrdgx.krfxo(1712)]; } set { kqwvh[(object)rrdgx.krfxo(1951)] = (object)value; } }
}
