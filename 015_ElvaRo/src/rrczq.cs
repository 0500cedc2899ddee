/// <summary>
/// rrcym node with four rrcyu values, two strings and an rrcyq, all kept in the inherited kqwvh
/// store under rrdgx.krfxo keys. The constructor fills only the four rrcyu values; the strings and
/// the rrcyq must be set through their properties.
/// </summary>
class rrczq
  : rrcym
{
    public rrczq()
    { }
    /// <summary>
    /// Assigns through the setters in argument order, so the values reach kqwvh exactly as if
    /// kqwzy, kqwzz, kqxaa and kqxab were set one by one.
    /// </summary>
    public rrczq(rrcyu first, rrcyu second, rrcyu third, rrcyu fourth)
    { kqwzy = first; kqwzz = second; kqxaa = third; kqxab = fourth; }
    public override string kquvz { get { return rrdgx.krfxo(8); } }
    public rrcyu kqwzy { get { return (rrcyu)kqwvh[(object)rrdgx.krfxo(25)]; } set { kqwvh[(object)rrdgx.krfxo(22)] = (object)value; } }
    public rrcyu kqwzz { get { return (rrcyu)kqwvh[(object)rrdgx.krfxo(19)]; } set { kqwvh[(object)rrdgx.krfxo(16)] = (object)value; } }
    public rrcyu kqxaa { get { return (rrcyu)kqwvh[(object)rrdgx.krfxo(493)]; } set { kqwvh[(object)rrdgx.krfxo(490)] = (object)value; } }
    public rrcyu kqxab { get { return (rrcyu)kqwvh[(object)rrdgx.krfxo(487)]; } set { kqwvh[(object)rrdgx.krfxo(484)] = (object)value; } }
    public string kqxac { get { return (string)kqwvh[(object)rrdgx.krfxo(481)]; } set { kqwvh[(object)rrdgx.krfxo(499)] = (object)value; } }
    public rrcyq kqxad { get { return (rrcyq)kqwvh[(object)rrdgx.krfxo(453)]; } set { kqwvh[(object)rrdgx.krfxo(467)] = (object)value; } }
    public string kqxae { get { return (string)kqwvh[(object)rrdgx.krfxo(417)]; } set { kqwvh[(object)rrdgx.krfxo(436)] = (object)value; } }
}
