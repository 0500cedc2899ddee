/// <summary>
/// rrcym text node implementing rrcyh. The text lives in an rrcyn given to krbos, and kqwbr reads
/// and writes the rrcyn at kqwvg[0]. Five rrcyu values, an rrcza and a string are kept in kqwvh.
/// </summary>
class rrdag
  : rrcym
  , rrcyh
{
    /// <summary>
    /// Adds no rrcyn, so an rrcyn must be at kqwvg[0] before kqwbr is used.
    /// </summary>
    public rrdag()
    { }
    public rrdag(string text)
    { rrcyn node = new rrcyn(text); krbos(node); }
    /// <summary>
    /// The two floats are converted to rrcyu and stored as kqubq and kqubr after the text node is
    /// handed to krbos.
    /// </summary>
    public rrdag(string text, float first, float second)
    {
      rrcyn node = new rrcyn(text);
      krbos(node);
      kqubq = (rrcyu)first;
      kqubr = (rrcyu)second;
    }
    public override string kquvz { get { return rrdgx.krfxo(5438); } }
    public rrcyu kqxaq { get { return (rrcyu)kqwvh[(object)rrdgx.krfxo(5388)]; } set { kqwvh[(object)rrdgx.krfxo(5385)] = (object)value; } }
    public rrcyu kqxar { get { return (rrcyu)kqwvh[(object)rrdgx.krfxo(5382)]; } set { kqwvh[(object)rrdgx.krfxo(5379)] = (object)value; } }
    public rrcyu kqubq { get { return (rrcyu)kqwvh[(object)rrdgx.krfxo(5376)]; } set { kqwvh[(object)rrdgx.krfxo(5406)] = (object)value; } }
    public rrcyu kqubr { get { return (rrcyu)kqwvh[(object)rrdgx.krfxo(5404)]; } set { kqwvh[(object)rrdgx.krfxo(5402)] = (object)value; } }
    public rrcza kqwnx { get { return (rrcza)kqwvh[(object)rrdgx.krfxo(5400)]; } set { kqwvh[(object)rrdgx.krfxo(5393)] = (object)value; } }
    public rrcyu kqxas { get { return (rrcyu)kqwvh[(object)rrdgx.krfxo(5866)]; } set { kqwvh[(object)rrdgx.krfxo(5887)] = (object)value; } }
    public string kqxat { get { return (string)kqwvh[(object)rrdgx.krfxo(5876)]; } set { kqwvh[(object)rrdgx.krfxo(5831)] = (object)value; } }
    public string kqwbr { get { return ((rrcyn)kqwvg[0]).kqwbr; } set { ((rrcyn)kqwvg[0]).kqwbr = value; } }
}
