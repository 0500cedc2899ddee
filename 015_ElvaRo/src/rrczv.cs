/// <summary>
/// Command with one rrcyy value and one rrcyt value.
/// </summary>
class rrczv
  : rrcym
{
    public rrczv()
    { }
    public override string kquvz { get { return rrdgx.krfxo(2733); } }
    /// <summary>
    /// The setter stores the value itself. The getter casts whatever is
    /// stored back to rrcyy.
    /// </summary>
    public rrcyy kqxan { get { return (rrcyy)kqwvh[(object)rrdgx.krfxo(2740)]; } set { kqwvh[(object)rrdgx.krfxo(2738)] = (object)value; } }
    public rrcyt kqxao { get { return (rrcyt)kqwvh[(object)rrdgx.krfxo(2736)]; } set { kqwvh[(object)rrdgx.krfxo(2693)] = (object)value; } }
}
