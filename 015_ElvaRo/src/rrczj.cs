/// <summary>
/// rrcym subtype that passes its label to the base constructor.
/// </summary>
class rrczj
  : rrcym
{
    public rrczj()
    { }
    public rrczj(string label)
      : base(label)
    { }
    public override string kquvz { get { return rrdgx.krfxo(74005); } }
}
