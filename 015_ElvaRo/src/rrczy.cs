/// <summary>
/// rrcym node holding four rrcyu values in kqwvh, with the same layout and constructor order as
/// rrczi but without its strings.
/// </summary>
class rrczy
  : rrcym
{
    public rrczy()
    { }
    /// <summary>
    /// first and second go to kqubq and kqubr; third and fourth go to kqvwz and kqvxa.
    /// </summary>
    public rrczy(rrcyu first, rrcyu second, rrcyu third, rrcyu fourth)
    { kqubq = first; kqubr = second; kqvwz = third; kqvxa = fourth; }
    public override string kquvz { get { return rrdgx.krfxo(2637); } }
    public rrcyu kqvwz { get { return (rrcyu)kqwvh[(object)rrdgx.krfxo(2632)]; } set { kqwvh[(object)rrdgx.krfxo(2826)] = (object)value; } }
    public rrcyu kqvxa { get { return (rrcyu)kqwvh[(object)rrdgx.krfxo(2820)]; } set { kqwvh[(object)rrdgx.krfxo(5355)] = (object)value; } }
    public rrcyu kqubq { get { return (rrcyu)kqwvh[(object)rrdgx.krfxo(5348)]; } set { kqwvh[(object)rrdgx.krfxo(5346)] = (object)value; } }
    public rrcyu kqubr { get { return (rrcyu)kqwvh[(object)rrdgx.krfxo(5344)]; } set { kqwvh[(object)rrdgx.krfxo(5374)] = (object)value; } }
}
