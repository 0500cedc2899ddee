/// <summary>
/// Backed by uint because 2147942414 is above int.MaxValue and would not fit an int.
/// </summary>
internal enum HResult : uint
{
    OutOfMemory = 2147942414u,
}
