/// <summary>
/// rrcyj text node whose constructors pass one rrcyn holding the text to krbos. kqwbr reads and
/// writes the text of the rrcyn at kqwvg[0].
/// </summary>
class rrdae
  : rrcyj
  , rrcyh
{
    public rrdae()
    { rrcyn node = new rrcyn(""); krbos(node); }
    public rrdae(string text)
    { rrcyn node = new rrcyn(text); krbos(node); }
    public override string kquvz { get { return rrdgx.krfxo(5417); } }
    public string kqwbr { get { return ((rrcyn)kqwvg[0]).kqwbr; } set { ((rrcyn)kqwvg[0]).kqwbr = value; } }
}
