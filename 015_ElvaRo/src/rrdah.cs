/// <summary>
/// rrcym text node implementing rrcyh, with the same shape as rrdag. Its text sits in an rrcyn
/// passed to krbos and is reached by kqwbr through kqwvg[0]. The remaining values, including an
/// rrcza and a string, live in kqwvh.
/// </summary>
class rrdah
  : rrcym
  , rrcyh
{
    /// <summary>
    /// No rrcyn is added here, so kqwbr needs one placed at kqwvg[0] before it is read or written.
    /// </summary>
    public rrdah()
    { }
    public rrdah(string text)
    { rrcyn node = new rrcyn(text); krbos(node); }
    /// <summary>
    /// Converts both floats to rrcyu and stores them as kqubq and kqubr once the text node has been
    /// given to krbos.
    /// </summary>
    public rrdah(string text, float first, float second)
    {
      rrcyn node = new rrcyn(text);
      krbos(node);
      kqubq = (rrcyu)first;
      kqubr = (rrcyu)second;
    }
    public override string kquvz { get { return rrdgx.krfxo(5847); } }
    public rrcyu kqxaq { get { return (rrcyu)kqwvh[(object)rrdgx.krfxo(6127)]; } set { kqwvh[(object)rrdgx.krfxo(6124)] = (object)value; } }
    public rrcyu kqxar { get { return (rrcyu)kqwvh[(object)rrdgx.krfxo(6112)]; } set { kqwvh[(object)rrdgx.krfxo(6090)] = (object)value; } }
    public rrcyu kqubq { get { return (rrcyu)kqwvh[(object)rrdgx.krfxo(6087)]; } set { kqwvh[(object)rrdgx.krfxo(6085)] = (object)value; } }
    public rrcyu kqubr { get { return (rrcyu)kqwvh[(object)rrdgx.krfxo(6083)]; } set { kqwvh[(object)rrdgx.krfxo(6081)] = (object)value; } }
    public rrcza kqwnx { get { return (rrcza)kqwvh[(object)rrdgx.krfxo(6111)]; } set { kqwvh[(object)rrdgx.krfxo(6104)] = (object)value; } }
    public rrcyu kqxas { get { return (rrcyu)kqwvh[(object)rrdgx.krfxo(6097)]; } set { kqwvh[(object)rrdgx.krfxo(6054)] = (object)value; } }
    public string kqxat { get { return (string)kqwvh[(object)rrdgx.krfxo(6075)]; } set { kqwvh[(object)rrdgx.krfxo(6030)] = (object)value; } }
    public string kqwbr { get { return ((rrcyn)kqwvg[0]).kqwbr; } set { ((rrcyn)kqwvg[0]).kqwbr = value; } }
}
