// Written from its callers: declared nowhere in any part; only what they use.
internal enum MouseOverChange
{
    None,
    NowOver,
    OnHover,
    JustLeft
}
