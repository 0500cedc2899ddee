// Written from its callers: declared nowhere in any part; only what they use.
internal struct gtayn
{
    internal uint ietse;
}
