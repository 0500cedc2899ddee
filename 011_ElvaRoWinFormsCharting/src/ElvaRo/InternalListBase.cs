// Written from its callers (InternalList.cs): declared nowhere in any part; only what they use.
namespace ElvaRo
{
    internal class InternalListBase
    {
    }
}
