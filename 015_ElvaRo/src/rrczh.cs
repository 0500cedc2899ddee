/// <summary>
/// Node type deriving from rrcym that keeps its four rrcyu values in the inherited kqwvh store
/// rather than in fields. The four-argument constructor assigns them through the property setters,
/// so both paths write to the same place. kquvz yields a fixed rrdgx.krfxo string.
/// </summary>
class rrczh
  : rrcym
{
    public rrczh()
    { }
    public rrczh(rrcyu first, rrcyu second, rrcyu third, rrcyu fourth)
    { kqwzq = first; kqwzr = second; kqwzs = third; kqwzt = fourth; }
    public override string kquvz { get { return rrdgx.krfxo(74183); } }
    public rrcyu kqwzq { get { return (rrcyu)kqwvh[(object)rrdgx.krfxo(74194)]; } set { kqwvh[(object)rrdgx.krfxo(74159)] = (object)value; } }
    public rrcyu kqwzr { get { return (rrcyu)kqwvh[(object)rrdgx.krfxo(74156)]; } set { kqwvh[(object)rrdgx.krfxo(74153)] = (object)value; } }
    public rrcyu kqwzs { get { return (rrcyu)kqwvh[(object)rrdgx.krfxo(74150)]; } set { kqwvh[(object)rrdgx.krfxo(74147)] = (object)value; } }
    public rrcyu kqwzt { get { return (rrcyu)kqwvh[(object)rrdgx.krfxo(74144)]; } set { kqwvh[(object)rrdgx.krfxo(74170)] = (object)value; } }
}
