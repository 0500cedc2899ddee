/// <summary>
/// rrcym subtype that passes its label to the base constructor.
/// </summary>
class rrczk
  : rrcym
{
    public rrczk()
    { }

    public rrczk(string label)
      : base(label)
    { }

    public override string kquvz { get { return rrdgx.krfxo(74003); } }
}
