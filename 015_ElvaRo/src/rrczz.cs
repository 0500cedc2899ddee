/// <summary>
/// rrcyj node with four rrcyu values, an rrcza target and two strings held in kqwvh. Its three
/// constructors each set a larger subset of these values.
/// </summary>
class rrczz
  : rrcyj
{
    public rrczz()
    { }
    /// <summary>
    /// Sets only kqvwz and kqvxa; kqxai and the other values stay unset.
    /// </summary>
    public rrczz(rrcyu first, rrcyu second)
    { kqvwz = first; kqvxa = second; }
    /// <summary>
    /// Adds the target kqxai to the two values that the two-argument form sets.
    /// </summary>
    public rrczz(rrcyu first, rrcyu second, rrcza target)
    { kqvwz = first; kqvxa = second; kqxai = target; }
    /// <summary>
    /// The first pair goes to kqubq and kqubr and the second pair to kqvwz and kqvxa, as in rrczt
    /// and rrczy.
    /// </summary>
    public rrczz(rrcyu first, rrcyu second, rrcyu third, rrcyu fourth, rrcza target)
    { kqubq = first; kqubr = second; kqvwz = third; kqvxa = fourth; kqxai = target; }
    public override string kquvz { get { return rrdgx.krfxo(5372); } }
    public rrcyu kqvwz { get { return (rrcyu)kqwvh[(object)rrdgx.krfxo(5368)]; } set { kqwvh[(object)rrdgx.krfxo(5362)] = (object)value; } }
    public rrcyu kqvxa { get { return (rrcyu)kqwvh[(object)rrdgx.krfxo(5324)]; } set { kqwvh[(object)rrdgx.krfxo(5317)] = (object)value; } }
    public rrcyu kqubq { get { return (rrcyu)kqwvh[(object)rrdgx.krfxo(5342)]; } set { kqwvh[(object)rrdgx.krfxo(5340)] = (object)value; } }
    public rrcyu kqubr { get { return (rrcyu)kqwvh[(object)rrdgx.krfxo(5338)]; } set { kqwvh[(object)rrdgx.krfxo(5336)] = (object)value; } }
    public string kqwvd { get { return (string)kqwvh[(object)rrdgx.krfxo(5334)]; } set { kqwvh[(object)rrdgx.krfxo(5294)] = (object)value; } }
    public rrcza kqxai { get { return (rrcza)kqwvh[(object)rrdgx.krfxo(5286)]; } set { kqwvh[(object)rrdgx.krfxo(5310)] = (object)value; } }
    public string kqxaj { get { return (string)kqwvh[(object)rrdgx.krfxo(5302)]; } set { kqwvh[(object)rrdgx.krfxo(5250)] = (object)value; } }
}
