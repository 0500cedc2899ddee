/// <summary>
/// rrcyj text node that gives krbos an rrcyn holding the text, or "" when no text is given. kqwbr
/// works on the rrcyn at kqwvg[0].
/// </summary>
class rrdaf
  : rrcyj
  , rrcyh
{
    public rrdaf()
    { rrcyn node = new rrcyn(""); krbos(node); }
    public rrdaf(string text)
    { rrcyn node = new rrcyn(text); krbos(node); }
    public override string kquvz { get { return rrdgx.krfxo(5411); } }
    public string kqwbr { get { return ((rrcyn)kqwvg[0]).kqwbr; } set { ((rrcyn)kqwvg[0]).kqwbr = value; } }
}
