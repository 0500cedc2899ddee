/// <summary>
/// Uses the same four-value layout as rrczh but derives from rrcyj and adds three string values.
/// Every property casts whatever object kqwvh holds under its rrdgx.krfxo key.
/// </summary>
class rrczi
  : rrcyj
{
    public rrczi()
    { }
    /// <summary>
    /// Assigns through the setters, so first and second go to kqubq and kqubr, and third and fourth
    /// go to kqvwz and kqvxa.
    /// </summary>
    public rrczi(rrcyu first, rrcyu second, rrcyu third, rrcyu fourth)
    { kqubq = first; kqubr = second; kqvwz = third; kqvxa = fourth; }
    public override string kquvz { get { return rrdgx.krfxo(74167); } }
    public rrcyu kqvwz { get { return (rrcyu)kqwvh[(object)rrdgx.krfxo(74160)]; } set { kqwvh[(object)rrdgx.krfxo(74122)] = (object)value; } }
    public rrcyu kqvxa { get { return (rrcyu)kqwvh[(object)rrdgx.krfxo(74116)]; } set { kqwvh[(object)rrdgx.krfxo(74141)] = (object)value; } }
    public rrcyu kqubq { get { return (rrcyu)kqwvh[(object)rrdgx.krfxo(74134)]; } set { kqwvh[(object)rrdgx.krfxo(74129)] = (object)value; } }
    public rrcyu kqubr { get { return (rrcyu)kqwvh[(object)rrdgx.krfxo(74053)]; } set { kqwvh[(object)rrdgx.krfxo(74051)] = (object)value; } }
    /// <summary>
    /// Neither constructor sets the three strings; they are assigned only through their properties.
    /// </summary>
    public string kqwzu { get { return (string)kqwvh[(object)rrdgx.krfxo(74079)]; } set { kqwvh[(object)rrdgx.krfxo(74069)] = (object)value; } }
    public string kqwzv { get { return (string)kqwvh[(object)rrdgx.krfxo(74027)]; } set { kqwvh[(object)rrdgx.krfxo(74047)] = (object)value; } }
    public string kqwzw { get { return (string)kqwvh[(object)rrdgx.krfxo(74035)]; } set { kqwvh[(object)rrdgx.krfxo(73988)] = (object)value; } }
}
