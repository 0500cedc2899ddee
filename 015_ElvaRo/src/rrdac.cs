/// <summary>
/// rrcym node implementing rrcyi, like rrdab but with one more string, kqxaj. Its constructors set
/// a group or a label, optionally together with kqubq and kqubr.
/// </summary>
class rrdac
  : rrcym
  , rrcyi
{
    public rrdac()
    { }
    public rrdac(rrczc group)
    { kqxap = group; }
    /// <summary>
    /// The group is applied before kqubq and kqubr are assigned.
    /// </summary>
    public rrdac(rrcyu first, rrcyu second, rrczc group)
    {
      kqxap = group;
      kqubq = first;
      kqubr = second;
    }
    public rrdac(string label)
    { kqwxu = label; }
    public rrdac(rrcyu first, rrcyu second, string label)
    {
      kqwxu = label;
      kqubq = first;
      kqubr = second;
    }
    public override string kquvz { get { return rrdgx.krfxo(5139); } }
    public rrcyu kqvwz { get { return (rrcyu)kqwvh[(object)rrdgx.krfxo(5615)]; } set { kqwvh[(object)rrdgx.krfxo(5609)] = (object)value; } }
    public rrcyu kqvxa { get { return (rrcyu)kqwvh[(object)rrdgx.krfxo(5603)]; } set { kqwvh[(object)rrdgx.krfxo(5628)] = (object)value; } }
    public rrcyu kqubq { get { return (rrcyu)kqwvh[(object)rrdgx.krfxo(5621)]; } set { kqwvh[(object)rrdgx.krfxo(5619)] = (object)value; } }
    public rrcyu kqubr { get { return (rrcyu)kqwvh[(object)rrdgx.krfxo(5617)]; } set { kqwvh[(object)rrdgx.krfxo(5583)] = (object)value; } }
    /// <summary>
    /// No constructor sets kqxaj; it is assigned only through the property.
    /// </summary>
    public string kqxaj { get { return (string)kqwvh[(object)rrdgx.krfxo(5581)]; } set { kqwvh[(object)rrdgx.krfxo(5593)] = (object)value; } }
    /// <summary>
    /// Each read wraps this in a new rrczc; each write calls kqwya(this) on the given rrczc.
    /// </summary>
    public rrczc kqxap { get { return new rrczc(this); } set { value.kqwya(this); } }
    public string kqwxu { get { return (string)kqwvh[(object)rrdgx.krfxo(5541)]; } set { kqwvh[(object)rrdgx.krfxo(5562)] = (object)value; } }
}
