// Stand-in for dmslib.DB (outside DMS code, not in the repo): the DMS database, here PostgreSQL with
// the schema of dms-schema.sql. Jobs, units, well parameters and events live in fixed tables; each
// job and unit has a channel table (GetChannelTableName) and a data table (GetDataTableName) with
// id, datetime and one real column per channel, plus <channel>_1 for its modified value. Table and
// column names are quoted identifiers; every value goes in as a parameter.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows;
using dct;
using Npgsql;

namespace dmslib
{
  public class DB
  {
    public class DataPoint
    {
      public int recordId;
      public DateTime dateTime;
      public float value;
    }

    private readonly string connectionString;
    private readonly MainData mainData;

    public DB(string connectionString, MainData mainData)
    {
      this.mainData = mainData;
      NpgsqlConnectionStringBuilder csb = ToNpgsql(connectionString);
      if (!string.IsNullOrEmpty(mainData?.SQLDatabaseName)) csb.Database = mainData.SQLDatabaseName;
      this.connectionString = csb.ConnectionString;
    }

    /// <summary>
    /// Also takes the SQL Server form that the programs build themselves
    /// ("Server=host\\instance;User=...;Password=..."), whose instance slot holds the port here.
    /// </summary>
    private static NpgsqlConnectionStringBuilder ToNpgsql(string connectionString)
    {
      System.Data.Common.DbConnectionStringBuilder any = new System.Data.Common.DbConnectionStringBuilder { ConnectionString = connectionString };
      if (!any.ContainsKey("Server") || any.ContainsKey("Host")) return new NpgsqlConnectionStringBuilder(connectionString);
      string[] server = ((string)any["Server"]).Split('\\');
      NpgsqlConnectionStringBuilder csb = new NpgsqlConnectionStringBuilder { Host = server[0], Timeout = 5 };
      csb.Port = server.Length > 1 && int.TryParse(server[1], out int port) ? port : 5432;
      if (any.TryGetValue("User", out object user)) csb.Username = (string)user;
      if (any.TryGetValue("Password", out object password)) csb.Password = (string)password;
      return csb;
    }

    #region names and connection strings

    public static string CreateConnectionString(string ip, string port, string user, string password)
    {
      NpgsqlConnectionStringBuilder csb = new NpgsqlConnectionStringBuilder { Host = ip, Username = user, Password = password, Timeout = 5 };
      csb.Port = int.TryParse(port, out int p) ? p : 5432;
      return csb.ConnectionString;
    }

    public static string GetConnectionString(string ip, MainData mainData)
    {
      NpgsqlConnectionStringBuilder csb = new NpgsqlConnectionStringBuilder(
        CreateConnectionString(ip, mainData.SQLServerName, mainData.SQLAdminName, mainData.SQLAdminPassword)) { Database = mainData.SQLDatabaseName };
      return csb.ConnectionString;
    }

    /// <summary>The database on this computer (MainData.myIp).</summary>
    public static string GetConnectionString(MainData mainData)
    {
      return GetConnectionString(mainData.myIp, mainData);
    }

    public static string GetDataTableName(string identifier, string unitConnection)
    {
      return "dt_" + Clean(identifier) + "_" + Clean(unitConnection);
    }

    public static string GetChannelTableName(string identifier, string unitConnection)
    {
      return "ch_" + Clean(identifier) + "_" + Clean(unitConnection);
    }

    public static string Quote(string name)
    {
      return "\"" + name.Replace("\"", "\"\"") + "\"";
    }

    private static string Clean(string s)
    {
      return Regex.Replace((s ?? "").ToLowerInvariant(), "[^a-z0-9]", "_");
    }

    private static string ModifiedColumn(string channelName)
    {
      return channelName + "_1";
    }

    #endregion

    #region plumbing

    private NpgsqlConnection Open()
    {
      NpgsqlConnection conn = new NpgsqlConnection(connectionString);
      conn.Open();
      return conn;
    }

    private static NpgsqlCommand Command(NpgsqlConnection conn, string sql, params object[] values)
    {
      NpgsqlCommand cmd = new NpgsqlCommand(sql, conn);
      for (int i = 0; i < values.Length; i++) cmd.Parameters.AddWithValue("p" + i, values[i] ?? DBNull.Value);
      return cmd;
    }

    private int Execute(string sql, params object[] values)
    {
      using (NpgsqlConnection conn = Open())
      using (NpgsqlCommand cmd = Command(conn, sql, values))
        return cmd.ExecuteNonQuery();
    }

    private object Scalar(string sql, params object[] values)
    {
      using (NpgsqlConnection conn = Open())
      using (NpgsqlCommand cmd = Command(conn, sql, values))
      {
        object o = cmd.ExecuteScalar();
        return o == DBNull.Value ? null : o;
      }
    }

    private List<T> Rows<T>(string sql, Func<NpgsqlDataReader, T> read, params object[] values)
    {
      List<T> list = new List<T>();
      using (NpgsqlConnection conn = Open())
      using (NpgsqlCommand cmd = Command(conn, sql, values))
      using (NpgsqlDataReader r = cmd.ExecuteReader())
        while (r.Read()) list.Add(read(r));
      return list;
    }

    private bool Try(Action action, string what)
    {
      try
      {
        action();
        return true;
      }
      catch (Exception ex) when (ex is NpgsqlException || ex is InvalidOperationException || ex is TimeoutException)
      {
        if (mainData != null) MyLog.Write(mainData, "DB." + what + ": " + ex.Message);
        return false;
      }
    }

    #endregion

    #region jobs and units

    public List<JobType> ReadJobList()
    {
      List<JobType> jobs = new List<JobType>();
      Try(() => jobs = Rows("SELECT identifier, name, startjob, stopjob FROM joblist ORDER BY startjob", ReadJob), "ReadJobList");
      return jobs;
    }

    /// <summary>The job started last, or null when there is none.</summary>
    public JobType ReadLastJob()
    {
      JobType job = null;
      Try(() => job = Rows("SELECT identifier, name, startjob, stopjob FROM joblist ORDER BY startjob DESC LIMIT 1", ReadJob).FirstOrDefault(), "ReadLastJob");
      return job;
    }

    private static JobType ReadJob(NpgsqlDataReader r)
    {
      return new JobType
      {
        identifier = r.GetString(0),
        name = r.GetString(1),
        startJob = r.GetDateTime(2),
        stopJob = r.IsDBNull(3) ? DateTime.MinValue : r.GetDateTime(3)
      };
    }

    public List<UnitType> ReadUnitList(string identifier, LngDictionary dictionary)
    {
      List<UnitType> units = new List<UnitType>();
      Try(() => units = Rows("SELECT id, name, nameuser FROM unitlist WHERE identifier = @p0 ORDER BY id",
        r => new UnitType { connection = r.GetString(0), name = r.GetString(1), nameUser = dictionary != null ? dictionary.ExcludeTranslation(r.GetString(2), r.GetString(1)) : r.GetString(2) },
        identifier), "ReadUnitList");
      return units;
    }

    public bool InsertIntoUnitListTable(string identifier, UnitListType unit)
    {
      return Try(() => Execute("INSERT INTO unitlist (identifier, id, name, nameuser, channellistfilename, manufacturer) VALUES (@p0, @p1, @p2, @p3, @p4, @p5)",
        identifier, unit.id, unit.name, unit.nameUser, unit.channelListFilename, unit.manufacturer), "InsertIntoUnitListTable");
    }

    #endregion

    #region channel tables

    /// <summary>The channels of a unit, or null when its channel table cannot be read.</summary>
    public List<ChannelType> ReadChannelList(string identifier, string unitConnection, LngDictionary dictionary)
    {
      List<ChannelType> channels = null;
      Try(() => channels = Rows("SELECT name, nameuser, unit FROM " + Quote(GetChannelTableName(identifier, unitConnection)) + " ORDER BY position",
        r => new ChannelType
        {
          name = r.GetString(0),
          channelTranslations = r.GetString(1),
          nameUser = dictionary != null ? dictionary.ExcludeTranslation(r.GetString(1), r.GetString(0)) : r.GetString(0),
          unitOrigin = r.GetString(2)
        }), "ReadChannelList");
      return channels;
    }

    /// <summary>False when the question cannot be asked; exists tells whether the table is there.</summary>
    public bool CheckIfTableExists(string tableName, out bool exists)
    {
      bool found = false;
      bool ok = Try(() => found = Scalar("SELECT 1 FROM information_schema.tables WHERE table_schema = current_schema() AND table_name = @p0", tableName) != null, "CheckIfTableExists");
      exists = found;
      return ok;
    }

    public bool CreateChannelTable(string identifier, string unitConnection)
    {
      return Try(() => Execute("CREATE TABLE IF NOT EXISTS " + Quote(GetChannelTableName(identifier, unitConnection))
        + " (position serial, name text PRIMARY KEY, nameuser text NOT NULL DEFAULT '', unit text NOT NULL DEFAULT '')"), "CreateChannelTable");
    }

    public bool InsertIntoChannelNamesTable(string identifier, string unitConnection, ChannelListType channel)
    {
      return Try(() => Execute("INSERT INTO " + Quote(GetChannelTableName(identifier, unitConnection)) + " (name, nameuser, unit) VALUES (@p0, @p1, @p2)",
        channel.name, channel.nameUser ?? "", channel.unit ?? ""), "InsertIntoChannelNamesTable");
    }

    public bool UpdateInChannelNamesTable(string identifier, string unitConnection, string name, ChannelListType channel)
    {
      return Try(() => Execute("UPDATE " + Quote(GetChannelTableName(identifier, unitConnection)) + " SET name = @p0, nameuser = @p1, unit = @p2 WHERE name = @p3",
        channel.name, channel.nameUser ?? "", channel.unit ?? "", name), "UpdateInChannelNamesTable");
    }

    #endregion

    #region data tables

    public bool CreateDataTable(string identifier, string unitConnection, List<ChannelListType> channels)
    {
      string columns = string.Concat(channels.Select(c => ", " + Quote(c.name) + " real, " + Quote(ModifiedColumn(c.name)) + " real"));
      return Try(() => Execute("CREATE TABLE IF NOT EXISTS " + Quote(GetDataTableName(identifier, unitConnection))
        + " (id serial PRIMARY KEY, datetime timestamp NOT NULL" + columns + ")"), "CreateDataTable");
    }

    public List<string> ReadColumnNames(string tableName)
    {
      List<string> names = new List<string>();
      Try(() => names = Rows("SELECT column_name FROM information_schema.columns WHERE table_schema = current_schema() AND table_name = @p0 ORDER BY ordinal_position",
        r => r.GetString(0), tableName), "ReadColumnNames");
      return names;
    }

    public bool AddColumnInTable(string tableName, string channelName)
    {
      return Try(() => Execute("ALTER TABLE " + Quote(tableName) + " ADD COLUMN IF NOT EXISTS " + Quote(channelName) + " real, ADD COLUMN IF NOT EXISTS "
        + Quote(ModifiedColumn(channelName)) + " real"), "AddColumnInTable");
    }

    /// <summary>The channel names as the column list of an INSERT, quoted and comma separated.</summary>
    public string PrepareChannelNamesString(List<string> channelNames, bool quoted)
    {
      return string.Join(", ", channelNames.Select(n => quoted ? Quote(n) : n));
    }

    /// <summary>Writes the row with the given id, or replaces it when it is there.</summary>
    public bool AddOrUpdatePointInDatabase(int recordId, string channelString, DateTime dateTime, float[] data, string tableName)
    {
      List<string> columns = Regex.Matches(channelString, "\"(?:[^\"]|\"\")*\"").Cast<Match>().Select(m => m.Value).ToList();
      if (columns.Count != data.Length) return false;
      string values = string.Concat(Enumerable.Range(0, data.Length).Select(i => ", @p" + (i + 2)));
      string updates = string.Concat(columns.Select(c => ", " + c + " = EXCLUDED." + c));
      object[] parameters = new object[] { recordId, dateTime }.Concat(data.Cast<object>()).ToArray();
      return Try(() => Execute("INSERT INTO " + Quote(tableName) + " (id, datetime, " + string.Join(", ", columns) + ") VALUES (@p0, @p1" + values
        + ") ON CONFLICT (id) DO UPDATE SET datetime = EXCLUDED.datetime" + updates, parameters), "AddOrUpdatePointInDatabase");
    }

    /// <summary>The highest record id of the first channel's data table; 0 when it holds none.</summary>
    public int ReadTheHighestId(List<ChannelViewType> channels)
    {
      int id = 0;
      if (channels.Count == 0) return 0;
      Try(() => id = Convert.ToInt32(Scalar("SELECT COALESCE(MAX(id), 0) FROM " + Quote(GetDataTableName(channels[0].identifier, channels[0].unitConnection)))), "ReadTheHighestId");
      return id;
    }

    /// <summary>
    /// The record after lastId in the first channel's table, and for every channel its value at
    /// that time (its own table's latest row at or before it). Modified values are taken where set.
    /// </summary>
    public bool ReadDataLineAllChannels(int lastId, List<ChannelViewType> channels, bool useModifiedData, ref List<float> data, ref DateTime dateTime, ref int actualRecordId, ref int theHighestId)
    {
      if (channels.Count == 0) return false;
      string table = Quote(GetDataTableName(channels[0].identifier, channels[0].unitConnection));
      List<Tuple<int, DateTime>> next = null;
      if (!Try(() => next = Rows("SELECT id, datetime FROM " + table + " WHERE id > @p0 ORDER BY id LIMIT 1", r => Tuple.Create(r.GetInt32(0), r.GetDateTime(1)), lastId), "ReadDataLineAllChannels") || next.Count == 0)
        return false;
      List<float> values = ReadValuesAtTime(next[0].Item2, channels, useModifiedData);
      if (values == null) return false;
      data = values;
      actualRecordId = next[0].Item1;
      dateTime = next[0].Item2;
      if (actualRecordId > theHighestId) theHighestId = actualRecordId;
      return true;
    }

    public bool ReadDataLineAllChannelsAtTime(DateTime dateTime, List<ChannelViewType> channels, bool useModifiedData, ref List<float> values, ref int recordId)
    {
      if (channels.Count == 0) return false;
      string table = Quote(GetDataTableName(channels[0].identifier, channels[0].unitConnection));
      object id = null;
      if (!Try(() => id = Scalar("SELECT id FROM " + table + " WHERE datetime <= @p0 ORDER BY datetime DESC, id DESC LIMIT 1", dateTime), "ReadDataLineAllChannelsAtTime") || id == null)
        return false;
      List<float> read = ReadValuesAtTime(dateTime, channels, useModifiedData);
      if (read == null) return false;
      values = read;
      recordId = Convert.ToInt32(id);
      return true;
    }

    private List<float> ReadValuesAtTime(DateTime dateTime, List<ChannelViewType> channels, bool useModifiedData)
    {
      List<float> values = new List<float>();
      foreach (ChannelViewType ch in channels)
      {
        string column = useModifiedData ? "COALESCE(" + Quote(ModifiedColumn(ch.channelName)) + ", " + Quote(ch.channelName) + ")" : Quote(ch.channelName);
        object v = null;
        if (!Try(() => v = Scalar("SELECT " + column + " FROM " + Quote(GetDataTableName(ch.identifier, ch.unitConnection))
          + " WHERE datetime <= @p0 ORDER BY datetime DESC, id DESC LIMIT 1", dateTime), "ReadValuesAtTime")) return null;
        values.Add(v == null ? 0 : Convert.ToSingle(v));
      }
      return values;
    }

    #endregion

    #region well parameters

    public bool ReadWellParameters(string identifier, ref WellParameters.OldWellParameters wellParameters)
    {
      List<WellParameters.OldWellParameters> found = null;
      if (!Try(() => found = Rows("SELECT surfacevolume, surfacevolumeunit, wellborevolume, wellborevolumeunit FROM wellparameters WHERE identifier = @p0",
        r => new WellParameters.OldWellParameters { SurfaceVolume = r.GetDouble(0), SurfaceVolumeUnit = r.GetString(1), WellboreVolume = r.GetDouble(2), WellboreVolumeUnit = r.GetString(3) },
        identifier), "ReadWellParameters") || found.Count == 0)
        return false;
      wellParameters = found[0];
      return true;
    }

    public bool WriteWellParameters(string identifier, WellParameters.OldWellParameters wp)
    {
      if (wp == null) return false;
      return Try(() => Execute("INSERT INTO wellparameters (identifier, surfacevolume, surfacevolumeunit, wellborevolume, wellborevolumeunit) VALUES (@p0, @p1, @p2, @p3, @p4) "
        + "ON CONFLICT (identifier) DO UPDATE SET surfacevolume = EXCLUDED.surfacevolume, surfacevolumeunit = EXCLUDED.surfacevolumeunit, "
        + "wellborevolume = EXCLUDED.wellborevolume, wellborevolumeunit = EXCLUDED.wellborevolumeunit",
        identifier, wp.SurfaceVolume, wp.SurfaceVolumeUnit ?? "", wp.WellboreVolume, wp.WellboreVolumeUnit ?? ""), "WriteWellParameters");
    }

    #endregion

    #region saved channel lists

    /// <summary>
    /// Checks a saved channel list against the job that selectedJob ("server;identifier") names,
    /// or else the channels' own job. It fills dbList with that server, its jobs and the job's
    /// units, and marks the channels that are found. When some are missing, askUser puts the
    /// question whether to go on without them (they are then dropped); otherwise it fails.
    /// </summary>
    public bool CheckAndModifyChannelList(Window owner, List<ChannelViewType> channelList, string selectedJob, MainData mainData, LngDictionary dictionary, bool askUser,
      ref List<DatabaseType> dbList, ref int selectedDbIndex, ref int selectedJobIndex)
    {
      if (channelList == null || channelList.Count == 0) return false;
      string[] parts = (selectedJob ?? "").Split(';');
      string ip = parts.Length == 2 && parts[0].Length > 0 ? parts[0] : channelList[0].serverIp;
      string identifier = parts.Length == 2 && parts[1].Length > 0 ? parts[1] : channelList[0].identifier;

      DatabaseType database = new DatabaseType { ip = ip, port = mainData.SQLServerName, jobList = ReadJobList() };
      int jobIndex = database.jobList.FindIndex(j => j.identifier == identifier);
      if (jobIndex == -1) return false;
      JobType job = database.jobList[jobIndex];
      job.unitList = ReadUnitList(identifier, dictionary);
      foreach (UnitType unit in job.unitList) unit.channelList = ReadChannelList(identifier, unit.connection, dictionary) ?? new List<ChannelType>();

      List<ChannelViewType> missing = new List<ChannelViewType>();
      foreach (ChannelViewType ch in channelList)
      {
        ChannelType found = job.unitList.Where(u => u.connection == ch.unitConnection).SelectMany(u => u.channelList).FirstOrDefault(c => c.name == ch.channelName);
        if (found == null) { missing.Add(ch); continue; }
        found.isSelected = true;
        ch.serverIp = ip;
        ch.identifier = identifier;
        ch.jobName = job.name;
      }
      if (missing.Count > 0)
      {
        if (!askUser || !MyMessageBox.ShowWindow(owner, dictionary.Translate("CannotFindSomeLoadedChannelsInChosenJob"), dictionary.Translate("Warning"))) return false;
        channelList.RemoveAll(missing.Contains);
        if (channelList.Count == 0) return false;
      }

      dbList = new List<DatabaseType> { database };
      selectedDbIndex = 0;
      selectedJobIndex = jobIndex;
      return true;
    }

    #endregion

    #region servers, saved channels and readers of the chart, digital and table views

    /// <summary>This computer first, then the primary and secondary servers and the other known servers, each once.</summary>
    public static List<ServerIpAndPortType> GetServerList(string machineName, string primaryServer, string secondaryServer, List<string> serverIpList, string port)
    {
      return new[] { machineName, primaryServer, secondaryServer }.Concat(serverIpList ?? new List<string>())
        .Where(s => !string.IsNullOrEmpty(s)).Distinct(StringComparer.OrdinalIgnoreCase)
        .Select(s => new ServerIpAndPortType { ip = s, port = port }).ToList();
    }

    public static void RenameServerAndJobIdInChannelList(List<ChannelViewType> channels, string server, string port, string identifier)
    {
      foreach (ChannelViewType ch in channels)
      {
        if (!string.IsNullOrEmpty(server)) { ch.serverIp = server; ch.serverPort = port; }
        if (!string.IsNullOrEmpty(identifier)) ch.identifier = identifier;
      }
    }

    /// <summary>Whether the channel's job has the channel in its unit's data table.</summary>
    public static bool CheckIfChannelExists(ChannelViewType channel, MainData mainData)
    {
      DB db = new DB(GetConnectionString(channel.serverIp, mainData), mainData);
      return db.ReadColumnNames(GetDataTableName(channel.identifier, channel.unitConnection)).Contains(channel.channelName);
    }

    /// <summary>
    /// The servers of the channels with their jobs, units and channels; dbIndex and jobIndex point
    /// at the first channel's job. Channels whose column is missing are dropped from the list.
    /// </summary>
    public static List<DatabaseType> ReadDatabases(List<ChannelViewType> channels, MainData mainData, MyLog myLog, LngDictionary dictionary, ref int dbIndex, ref int jobIndex)
    {
      List<DatabaseType> databases = new List<DatabaseType>();
      dbIndex = -1;
      jobIndex = -1;
      channels.RemoveAll(ch => !CheckIfChannelExists(ch, mainData));
      foreach (string ip in channels.Select(c => c.serverIp).Distinct())
      {
        DB db = new DB(GetConnectionString(ip, mainData), mainData);
        DatabaseType database = new DatabaseType { ip = ip, port = mainData.SQLServerName, jobList = db.ReadJobList() };
        foreach (JobType job in database.jobList.Where(j => channels.Any(c => c.serverIp == ip && c.identifier == j.identifier)))
        {
          job.unitList = db.ReadUnitList(job.identifier, dictionary);
          foreach (UnitType unit in job.unitList) unit.channelList = db.ReadChannelList(job.identifier, unit.connection, dictionary) ?? new List<ChannelType>();
        }
        databases.Add(database);
      }
      if (channels.Count > 0)
      {
        dbIndex = databases.FindIndex(d => d.ip == channels[0].serverIp);
        jobIndex = dbIndex == -1 ? -1 : databases[dbIndex].jobList.FindIndex(j => j.identifier == channels[0].identifier);
      }
      myLog?.Save("ReadDatabases: " + databases.Count + " server(s), " + channels.Count + " channel(s)");
      return databases;
    }

    /// <summary>Puts the names of the channels and their units in the current language.</summary>
    public static void RenameChannelAcordingLanguage(List<ChannelViewType> channels, List<DatabaseType> databases, MainData mainData, LngDictionary dictionary)
    {
      foreach (ChannelViewType ch in channels)
      {
        UnitType unit = databases.Where(d => d.ip == ch.serverIp).SelectMany(d => d.jobList).Where(j => j.identifier == ch.identifier)
          .SelectMany(j => j.unitList).FirstOrDefault(u => u.connection == ch.unitConnection);
        ChannelType channel = unit?.channelList.FirstOrDefault(c => c.name == ch.channelName);
        if (unit != null) ch.unitNameUser = unit.nameUser;
        if (channel != null) ch.channelNameUser = dictionary.ExcludeTranslation(channel.channelTranslations, channel.name);
      }
    }

    /// <summary>The ids of the records between start and stop.</summary>
    public List<int> ReadFilteredIds(string tableName, DateTime start, DateTime stop)
    {
      return Ids("SELECT id FROM " + Quote(tableName) + " WHERE datetime >= @p0 AND datetime <= @p1 ORDER BY id", start, stop);
    }

    /// <summary>The first record of each period of the given length between start and stop.</summary>
    public List<int> ReadFilteredIds(string tableName, DateTime start, DateTime stop, int hours, int minutes, int seconds)
    {
      double period = Math.Max(1, hours * 3600 + minutes * 60 + seconds);
      return Ids("SELECT MIN(id) FROM " + Quote(tableName) + " WHERE datetime >= @p0 AND datetime <= @p1 "
        + "GROUP BY floor(extract(epoch FROM datetime - @p0) / @p2) ORDER BY 1", start, stop, period);
    }

    /// <summary>At most count records between start and stop, evenly spread.</summary>
    public List<int> ReadFilteredIds(string tableName, DateTime start, DateTime stop, int count)
    {
      List<int> all = ReadFilteredIds(tableName, start, stop);
      if (count <= 0 || all.Count <= count) return all;
      return Enumerable.Range(0, count).Select(i => all[(int)((long)i * all.Count / count)]).ToList();
    }

    private List<int> Ids(string sql, params object[] values)
    {
      List<int> ids = new List<int>();
      Try(() => ids = Rows(sql, r => r.GetInt32(0), values), "ReadFilteredIds");
      return ids;
    }

    /// <summary>The record's time as days since Constants.refDateTime.</summary>
    public double CalcDaysFromReferential(int id, string tableName)
    {
      object dt = null;
      Try(() => dt = Scalar("SELECT datetime FROM " + Quote(tableName) + " WHERE id = @p0", id), "CalcDaysFromReferential");
      return dt == null ? 0 : ((DateTime)dt - Constants.refDateTime).TotalDays;
    }

    /// <summary>
    /// The recorded value of the record id (or, when it is missing, the latest one at or before
    /// dateTime) in the unit's table. The callers name no channel, so this is the table's first
    /// channel column.
    /// </summary>
    public float GetValueOfChannel(int id, DateTime dateTime, string identifier, string unitConnection)
    {
      string table = GetDataTableName(identifier, unitConnection);
      string column = ReadColumnNames(table).Skip(2).FirstOrDefault();
      if (column == null) return 0;
      object v = null;
      Try(() => v = Scalar("SELECT " + Quote(column) + " FROM " + Quote(table) + " WHERE id = @p0 OR datetime <= @p1 ORDER BY (id = @p0) DESC, datetime DESC LIMIT 1", id, dateTime), "GetValueOfChannel");
      return v == null ? 0 : Convert.ToSingle(v);
    }

    /// <summary>The modified value of the record (the recorded one where none is set), first channel column as above.</summary>
    public T ReadModifiedData<T>(string identifier, string unitConnection, int id)
    {
      string table = GetDataTableName(identifier, unitConnection);
      string column = ReadColumnNames(table).Skip(2).FirstOrDefault();
      if (column == null) return default(T);
      object v = null;
      Try(() => v = Scalar("SELECT COALESCE(" + Quote(ModifiedColumn(column)) + ", " + Quote(column) + ") FROM " + Quote(table) + " WHERE id = @p0", id), "ReadModifiedData");
      return v == null ? default(T) : (T)Convert.ChangeType(v, typeof(T));
    }

    /// <summary>Sets column to value for the records from id from to id to.</summary>
    public static bool UpdateInTable(string connectionString, string databaseName, string tableName, string column, string value, int from, int to)
    {
      if (!double.TryParse(value, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out double number)) return false;
      DB db = new DB(connectionString, new MainData { SQLDatabaseName = databaseName });
      return db.Try(() => db.Execute("UPDATE " + Quote(tableName) + " SET " + Quote(column) + " = @p0 WHERE id >= @p1 AND id <= @p2", (float)number, from, to), "UpdateInTable");
    }

    /// <summary>The highest record id of each channel's table.</summary>
    public bool TryReadTopIdsAllChannels(List<ChannelViewType> channels, out List<int> topIds)
    {
      return TopIds(channels, null, out topIds);
    }

    /// <summary>The highest record id at or before the job's end of each channel's table.</summary>
    public bool TryReadTopIdsAllChannels(List<ChannelViewType> channels, DateTime jobEnd, out List<int> topIds)
    {
      return TopIds(channels, jobEnd, out topIds);
    }

    private bool TopIds(List<ChannelViewType> channels, DateTime? jobEnd, out List<int> topIds)
    {
      List<int> ids = new List<int>();
      bool ok = Try(() =>
      {
        foreach (ChannelViewType ch in channels)
          ids.Add(Convert.ToInt32(Scalar("SELECT COALESCE(MAX(id), 0) FROM " + Quote(GetDataTableName(ch.identifier, ch.unitConnection))
            + (jobEnd.HasValue ? " WHERE datetime <= @p0" : ""), jobEnd.HasValue ? new object[] { jobEnd.Value } : new object[0])));
      }, "TryReadTopIdsAllChannels");
      topIds = ids;
      return ok;
    }

    /// <summary>
    /// For each channel the records after startIds[i] up to id limitId, from its own table;
    /// startIds moves on to the last id read. EOJ tells that the read went through for all
    /// channels, so the points can be drawn.
    /// </summary>
    public bool ReadDataAllChannelsIndependent(List<int> startIds, List<ChannelViewType> channels, bool showModifiedData, int limitId, out bool EOJ, out List<List<DataPoint>> data)
    {
      List<List<DataPoint>> read = new List<List<DataPoint>>();
      bool ok = Try(() =>
      {
        for (int i = 0; i < channels.Count; i++)
        {
          ChannelViewType ch = channels[i];
          string column = showModifiedData ? "COALESCE(" + Quote(ModifiedColumn(ch.channelName)) + ", " + Quote(ch.channelName) + ")" : Quote(ch.channelName);
          int start = i < startIds.Count ? startIds[i] : 0;
          List<DataPoint> points = Rows("SELECT id, datetime, " + column + " FROM " + Quote(GetDataTableName(ch.identifier, ch.unitConnection))
            + " WHERE id > @p0 AND id <= @p1 ORDER BY id", r => new DataPoint { recordId = r.GetInt32(0), dateTime = r.GetDateTime(1), value = r.IsDBNull(2) ? 0 : Convert.ToSingle(r.GetValue(2)) },
            start, limitId);
          read.Add(points);
          if (points.Count > 0)
          {
            if (i < startIds.Count) startIds[i] = points.Last().recordId;
            else startIds.Add(points.Last().recordId);
          }
        }
      }, "ReadDataAllChannelsIndependent");
      EOJ = ok;
      data = ok ? read : null;
      return ok;
    }

    #endregion
  }
}
