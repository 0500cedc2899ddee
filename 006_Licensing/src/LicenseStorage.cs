/// <summary>
/// The local store LicenseManager keeps its dates and deployment record in: one file a value,
/// under the user's local application data folder.
/// </summary>
internal static class LicenseStorage
{
    private static string GetPath(string folder, string key)
    {
        string root = System.IO.Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData), "ElvaRo", "Licensing");
        return System.IO.Path.Combine(System.IO.Path.Combine(root, folder ?? ""), key);
    }

    /// <summary>
    /// Returns the stored bytes, or null when nothing is stored under the key.
    /// </summary>
    internal static object ReadValue(string folder, string key)
    {
        string path = GetPath(folder, key);
        return System.IO.File.Exists(path) ? System.IO.File.ReadAllBytes(path) : null;
    }

    internal static bool WriteValue(string folder, string value, string key)
    {
        try
        {
            string path = GetPath(folder, key);
            System.IO.Directory.CreateDirectory(System.IO.Path.GetDirectoryName(path));
            System.IO.File.WriteAllText(path, value);
            return true;
        }
        catch (System.Exception)
        {
            return false;
        }
    }

    internal static bool ValueExists(string key)
    {
        return System.IO.File.Exists(GetPath("", key));
    }

    internal static string EncodeKey(string key)
    {
        return System.Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(key));
    }

    internal static string EncodeCurrentDate()
    {
        return ResultFactory.FormatDate(System.DateTime.Now);
    }

    /// <summary>
    /// Throws FormatException when the bytes hold no date in ResultFactory.FormatDate's form.
    /// </summary>
    internal static System.DateTime DecodeDate(byte[] data)
    {
        System.DateTime date = ResultFactory.ParseDate(System.Text.Encoding.UTF8.GetString(data));
        if (date == System.DateTime.MinValue)
        {
            throw new System.FormatException("No stored date.");
        }
        return date;
    }
}
