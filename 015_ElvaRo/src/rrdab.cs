/// <summary>
/// rrcym node implementing rrcyi, with four rrcyu values and a label in kqwvh. Its constructors set
/// either a group or a label, optionally together with kqubq and kqubr.
/// </summary>
class rrdab
  : rrcym
  , rrcyi
{
    public rrdab()
    { }
    /// <summary>
    /// Setting kqxap calls group.kqwya(this), so the group acts on this node while it is being
    /// constructed; a null group throws.
    /// </summary>
    public rrdab(rrczc group)
    { kqxap = group; }
    public rrdab(string label)
    { kqwxu = label; }
    public rrdab(rrcyu first, rrcyu second, rrczc group)
    {
      kqxap = group;
      kqubq = first;
      kqubr = second;
    }
    public rrdab(rrcyu first, rrcyu second, string label)
    {
      kqwxu = label;
      kqubq = first;
      kqubr = second;
    }
    public override string kquvz { get { return rrdgx.krfxo(5167); } }
    public rrcyu kqvwz { get { return (rrcyu)kqwvh[(object)rrdgx.krfxo(5163)]; } set { kqwvh[(object)rrdgx.krfxo(5157)] = (object)value; } }
    public rrcyu kqvxa { get { return (rrcyu)kqwvh[(object)rrdgx.krfxo(5183)]; } set { kqwvh[(object)rrdgx.krfxo(5176)] = (object)value; } }
    public rrcyu kqubq { get { return (rrcyu)kqwvh[(object)rrdgx.krfxo(5169)]; } set { kqwvh[(object)rrdgx.krfxo(5135)] = (object)value; } }
    public rrcyu kqubr { get { return (rrcyu)kqwvh[(object)rrdgx.krfxo(5133)]; } set { kqwvh[(object)rrdgx.krfxo(5131)] = (object)value; } }
    /// <summary>
    /// Reading kqxap never returns a stored group; it builds a new rrczc around this on every call.
    /// </summary>
    public rrczc kqxap { get { return new rrczc(this); } set { value.kqwya(this); } }
    public string kqwxu { get { return (string)kqwvh[(object)rrdgx.krfxo(5129)]; } set { kqwvh[(object)rrdgx.krfxo(5150)] = (object)value; } }
}
