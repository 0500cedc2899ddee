/// <summary>
/// Version fields numbered 1 to 5, from Major to Suffix; 0 is unnamed.
/// </summary>
internal enum VersionPart
{
    Major = 1,
    Minor = 2,
    Build = 3,
    Revision = 4,
    Suffix = 5,
}
