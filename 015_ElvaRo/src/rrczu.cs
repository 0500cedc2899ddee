/// <summary>
/// rrcym node whose four rrcyu values are kept in kqwvh under rrdgx.krfxo keys, whether they are
/// set through the constructor or through the properties.
/// </summary>
class rrczu
  : rrcym
{
    public rrczu()
    { }
    /// <summary>
    /// Arguments map in order to kqwzy, kqwzz, kqxaa and kqxab.
    /// </summary>
    public rrczu(rrcyu first, rrcyu second, rrcyu third, rrcyu fourth)
    { kqwzy = first; kqwzz = second; kqxaa = third; kqxab = fourth; }
    public override string kquvz { get { return rrdgx.krfxo(2764); } }
    public rrcyu kqwzy { get { return (rrcyu)kqwvh[(object)rrdgx.krfxo(2757)]; } set { kqwvh[(object)rrdgx.krfxo(2754)] = (object)value; } }
    public rrcyu kqwzz { get { return (rrcyu)kqwvh[(object)rrdgx.krfxo(2783)]; } set { kqwvh[(object)rrdgx.krfxo(2780)] = (object)value; } }
    public rrcyu kqxaa { get { return (rrcyu)kqwvh[(object)rrdgx.krfxo(2777)]; } set { kqwvh[(object)rrdgx.krfxo(2774)] = (object)value; } }
    public rrcyu kqxab { get { return (rrcyu)kqwvh[(object)rrdgx.krfxo(2771)]; } set { kqwvh[(object)rrdgx.krfxo(2768)] = (object)value; } }
}
