/// <summary>
/// rrcym node with the same members as rrdac but without the rrcyi interface and with only a
/// parameterless constructor. Every value, the label and the group must be set through their
/// properties.
/// </summary>
class rrdad
  : rrcym
{
    public rrdad()
    { }

    public override string kquvz { get { return rrdgx.krfxo(5519); } }
    public rrcyu kqvwz { get { return (rrcyu)kqwvh[(object)rrdgx.krfxo(5513)]; } set { kqwvh[(object)rrdgx.krfxo(5507)] = (object)value; } }
    public rrcyu kqvxa { get { return (rrcyu)kqwvh[(object)rrdgx.krfxo(5533)]; } set { kqwvh[(object)rrdgx.krfxo(5526)] = (object)value; } }
    public rrcyu kqubq { get { return (rrcyu)kqwvh[(object)rrdgx.krfxo(5487)]; } set { kqwvh[(object)rrdgx.krfxo(5485)] = (object)value; } }
    public rrcyu kqubr { get { return (rrcyu)kqwvh[(object)rrdgx.krfxo(5483)]; } set { kqwvh[(object)rrdgx.krfxo(5481)] = (object)value; } }
    public string kqxaj { get { return (string)kqwvh[(object)rrdgx.krfxo(5479)]; } set { kqwvh[(object)rrdgx.krfxo(5491)] = (object)value; } }
    /// <summary>
    /// Assigning a group runs group.kqwya(this) at once, while reading returns a new rrczc wrapping
    /// this rather than the assigned object.
    /// </summary>
    public rrczc kqxap { get { return new rrczc(this); } set { value.kqwya(this); } }
    public string kqwxu { get { return (string)kqwvh[(object)rrdgx.krfxo(5471)]; } set { kqwvh[(object)rrdgx.krfxo(5460)] = (object)value; } }
}
