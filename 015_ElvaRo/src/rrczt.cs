/// <summary>
/// rrcym node with four rrcyu values, an rrcza target, three strings and an rrcyq, all held in
/// kqwvh. Its two constructors differ only in whether kqubq and kqubr are given.
/// </summary>
class rrczt
  : rrcym
{
    public rrczt()
    { }
    /// <summary>
    /// Sets only kqvwz, kqvxa and kqxai; kqubq, kqubr and the strings stay unset until assigned.
    /// </summary>
    public rrczt(rrcyu first, rrcyu second, rrcza target)
    { kqvwz = first; kqvxa = second; kqxai = target; }
    /// <summary>
    /// The first pair goes to kqubq and kqubr and the second pair to kqvwz and kqvxa, matching the
    /// argument order of the same constructor in rrczz.
    /// </summary>
    public rrczt(rrcyu first, rrcyu second, rrcyu third, rrcyu fourth, rrcza target)
    { kqubq = first; kqubr = second; kqvwz = third; kqvxa = fourth; kqxai = target; }
    public override string kquvz { get { return rrdgx.krfxo(2797); } }
    public rrcyu kqvwz { get { return (rrcyu)kqwvh[(object)rrdgx.krfxo(2789)]; } set { kqwvh[(object)rrdgx.krfxo(2812)] = (object)value; } }
    public rrcyu kqvxa { get { return (rrcyu)kqwvh[(object)rrdgx.krfxo(28658)]; } set { kqwvh[(object)rrdgx.krfxo(28638)] = (object)value; } }
    public rrcyu kqubq { get { return (rrcyu)kqwvh[(object)rrdgx.krfxo(28586)]; } set { kqwvh[(object)rrdgx.krfxo(28584)] = (object)value; } }
    public rrcyu kqubr { get { return (rrcyu)kqwvh[(object)rrdgx.krfxo(28582)]; } set { kqwvh[(object)rrdgx.krfxo(28605)] = (object)value; } }
    public rrcza kqxai { get { return (rrcza)kqwvh[(object)rrdgx.krfxo(28603)]; } set { kqwvh[(object)rrdgx.krfxo(28595)] = (object)value; } }
    public string kqxaj { get { return (string)kqwvh[(object)rrdgx.krfxo(28555)]; } set { kqwvh[(object)rrdgx.krfxo(28567)] = (object)value; } }
    public string kqxak { get { return (string)kqwvh[(object)rrdgx.krfxo(28515)]; } set { kqwvh[(object)rrdgx.krfxo(28534)] = (object)value; } }
    public string kqxal { get { return (string)kqwvh[(object)rrdgx.krfxo(28508)]; } set { kqwvh[(object)rrdgx.krfxo(30136)] = (object)value; } }
    public rrcyq kqxam { get { return (rrcyq)kqwvh[(object)rrdgx.krfxo(30099)]; } set { kqwvh[(object)rrdgx.krfxo(29247)] = (object)value; } }
}
