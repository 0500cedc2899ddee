/// <summary>
/// rrcym node carrying one rrcyz value, kqwmj, which is stored in kqwvh and can be set by the
/// constructor.
/// </summary>
class rrczw
  : rrcym
{
    public rrczw()
    { }
    public rrczw(rrcyz options)
    { kqwmj = options; }
    public override string kquvz { get { return rrdgx.krfxo(2714); } }
    public rrcyz kqwmj { get { return (rrcyz)kqwvh[(object)rrdgx.krfxo(2706)]; } set { kqwvh[(object)rrdgx.krfxo(2667)] = (object)value; } }
}
