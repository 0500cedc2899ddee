// Stand-in for dmslib (outside DMS code, not in the repo): measure units and their conversion. Each unit
// of the unitconverter table stands for value * factor + offset in its base unit.
using System.Collections.Generic;
using Npgsql;

namespace dmslib
{
  public class UnitConverter
  {
    public class unitType
    {
      public string name = "";
      public string nameUser = "";
      public double factor = 1;
      public double offset = 0;
      /// <summary>What the unit measures, for instance "volume" or "text list".</summary>
      public string physicalSize = "";
    }

    private readonly Dictionary<string, unitType> units = new Dictionary<string, unitType>();

    public UnitConverter(string connectionString, string databaseName, string tableName)
    {
      NpgsqlConnectionStringBuilder csb = new NpgsqlConnectionStringBuilder(connectionString) { Database = databaseName };
      using (NpgsqlConnection conn = new NpgsqlConnection(csb.ConnectionString))
      {
        conn.Open();
        using (NpgsqlCommand cmd = new NpgsqlCommand("SELECT name, nameuser, factor, \"offset\", physicalsize FROM " + DB.Quote(tableName.ToLowerInvariant()), conn))
        using (NpgsqlDataReader r = cmd.ExecuteReader())
          while (r.Read())
            units[r.GetString(0)] = new unitType { name = r.GetString(0), nameUser = r.GetString(1), factor = r.GetDouble(2), offset = r.GetDouble(3), physicalSize = r.GetString(4) };
      }
    }

    public List<unitType> Units { get { return new List<unitType>(units.Values); } }

    /// <summary>The unit's conversion; an unknown unit converts as itself.</summary>
    public unitType GetUnitParameters(string unitName)
    {
      return units.TryGetValue(unitName ?? "", out unitType u) ? u : new unitType { name = unitName ?? "", nameUser = "" };
    }

    public bool TryGetUnitParameters(string unitName, out unitType parameters)
    {
      return units.TryGetValue(unitName ?? "", out parameters);
    }

    public static double CalculateValue(double value, double factorOrigin, double offsetOrigin, double factorTarget, double offsetTarget)
    {
      return (value * factorOrigin + offsetOrigin - offsetTarget) / factorTarget;
    }
  }
}
