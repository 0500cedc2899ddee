using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using dmsCloudService.Common.Enums;
using dmsCloudService.DbLayer.Entities;
using dmsCloudService.Services.Responses;
using Npgsql;

namespace dmsCloudService.DbLayer
{
	/// <summary>
	/// The dms database (PostgreSQL, tables in db/schema.sql). Every value goes in as a parameter;
	/// times are UTC.
	/// </summary>
	public class DmsDatabase
	{
		private const string ChannelSelect =
			@"SELECT c.id, j.identifier, c.unit_connection, c.name, c.measure_unit, c.exported_until,
				(SELECT min(v.time) FROM channel_values v WHERE v.channel_id = c.id),
				(SELECT max(v.time) FROM channel_values v WHERE v.channel_id = c.id)
			FROM channels c JOIN jobs j ON j.id = c.job_id";

		private readonly string connectionString;

		public DmsDatabase(string connectionString)
		{
			this.connectionString = connectionString;
		}

		public async Task<List<Job>> GetJobs(IEnumerable<string> identifiers = null)
		{
			var sql = "SELECT id, identifier, standard_identifier, name, job_type, start_date_time, stop_date_time, is_live FROM jobs"
			          + (identifiers == null ? "" : " WHERE identifier = ANY(@identifiers)")
			          + " ORDER BY start_date_time DESC, id";
			return await Query(sql, r => new Job
			{
				Id = r.GetInt32(0),
				Identifier = r.GetString(1),
				StandardIdentifier = r.GetString(2),
				Name = r.GetString(3),
				JobType = (JobType)r.GetInt32(4),
				StartDateTime = Utc(r.GetDateTime(5)),
				StopDateTime = r.IsDBNull(6) ? null : Utc(r.GetDateTime(6)),
				IsLive = r.GetBoolean(7)
			}, ("identifiers", identifiers?.ToArray()));
		}

		public async Task<List<Unit>> GetUnits()
		{
			return await Query("SELECT id, name, connection, is_base FROM units ORDER BY id", r => new Unit
			{
				Id = r.GetInt32(0),
				Name = r.GetString(1),
				Connection = r.GetString(2),
				IsBase = r.GetBoolean(3)
			});
		}

		public async Task<List<Channel>> GetChannels(IEnumerable<string> jobIdentifiers = null)
		{
			var sql = ChannelSelect + (jobIdentifiers == null ? "" : " WHERE j.identifier = ANY(@identifiers)") + " ORDER BY c.id";
			return await Query(sql, r => new Channel
			{
				Id = r.GetInt32(0),
				JobIdentifier = r.GetString(1),
				UnitConnection = r.GetString(2),
				Name = r.GetString(3),
				MeasureUnit = r.GetString(4),
				ExportedUntil = r.IsDBNull(5) ? null : Utc(r.GetDateTime(5)),
				FirstValueTime = r.IsDBNull(6) ? null : Utc(r.GetDateTime(6)),
				LastValueTime = r.IsDBNull(7) ? null : Utc(r.GetDateTime(7))
			}, ("identifiers", jobIdentifiers?.ToArray()));
		}

		/// <summary>
		/// Up to take values of a channel, in time order, after the given time (all when null).
		/// </summary>
		public async Task<List<ChannelValue>> GetChannelValues(int channelId, DateTime? after, int take)
		{
			var sql = "SELECT time, value FROM channel_values WHERE channel_id = @id" + (after.HasValue ? " AND time > @after" : "") + " ORDER BY time LIMIT @take";
			return await Query(sql, r => new ChannelValue { Time = Utc(r.GetDateTime(0)), Value = r.GetDouble(1) },
				("id", channelId), ("after", after.HasValue ? Db(after.Value) : null), ("take", take));
		}

		public async Task SetChannelExportedUntil(int channelId, DateTime exportedUntil)
		{
			await Execute("UPDATE channels SET exported_until = @time WHERE id = @id", ("time", Db(exportedUntil)), ("id", channelId));
		}

		public async Task<int> InsertJob(Job job)
		{
			await using var connection = await Open();
			await using var command = Command(connection,
				@"INSERT INTO jobs (identifier, standard_identifier, name, job_type, start_date_time, stop_date_time, is_live)
				VALUES (@identifier, @standard, @name, @type, @start, @stop, @live) RETURNING id",
				("identifier", job.Identifier), ("standard", job.StandardIdentifier), ("name", job.Name), ("type", (int)job.JobType),
				("start", Db(job.StartDateTime)), ("stop", job.StopDateTime.HasValue ? Db(job.StopDateTime.Value) : DBNull.Value), ("live", job.IsLive));
			return (int)await command.ExecuteScalarAsync();
		}

		/// <summary>
		/// Adds a channel to a job, and its unit when the connection is new.
		/// </summary>
		public async Task<int> InsertChannel(int jobId, Channel channel)
		{
			await using var connection = await Open();
			await using (var unit = Command(connection, "INSERT INTO units (name, connection) VALUES (@connection, @connection) ON CONFLICT (connection) DO NOTHING",
				             ("connection", channel.UnitConnection)))
			{
				await unit.ExecuteNonQueryAsync();
			}
			await using var command = Command(connection,
				"INSERT INTO channels (job_id, unit_connection, name, measure_unit) VALUES (@job, @connection, @name, @unit) RETURNING id",
				("job", jobId), ("connection", channel.UnitConnection), ("name", channel.Name), ("unit", channel.MeasureUnit ?? ""));
			return (int)await command.ExecuteScalarAsync();
		}

		public async Task InsertChannelValues(int channelId, IEnumerable<ChannelValue> values)
		{
			var list = values.ToList();
			await Execute("INSERT INTO channel_values (channel_id, time, value) SELECT @id, t, v FROM unnest(@times, @values) AS x(t, v) ON CONFLICT DO NOTHING",
				("id", channelId), ("times", list.Select(y => Db(y.Time)).ToArray()), ("values", list.Select(y => y.Value).ToArray()));
		}

		public async Task DeleteJob(string identifier)
		{
			await Execute("DELETE FROM jobs WHERE identifier = @identifier", ("identifier", identifier));
		}

		public async Task<DatabaseInfoResponse> GetDatabaseInfo()
		{
			var rows = await Query(
				@"SELECT current_database(), current_setting('server_version'), pg_database_size(current_database()),
					(SELECT count(*) FROM jobs), (SELECT count(*) FROM channels), (SELECT count(*) FROM channel_values)",
				r => new DatabaseInfoResponse
				{
					DatabaseName = r.GetString(0),
					ServerVersion = r.GetString(1),
					SizeInBytes = r.GetInt64(2),
					JobsCount = r.GetInt64(3),
					ChannelsCount = r.GetInt64(4),
					ValuesCount = r.GetInt64(5)
				});
			return rows.FirstOrDefault();
		}

		private async Task<NpgsqlConnection> Open()
		{
			var connection = new NpgsqlConnection(connectionString);
			await connection.OpenAsync();
			return connection;
		}

		private static NpgsqlCommand Command(NpgsqlConnection connection, string sql, params (string Name, object Value)[] parameters)
		{
			var command = new NpgsqlCommand(sql, connection);
			// A null value stands for a parameter that the query leaves out.
			foreach (var (name, value) in parameters.Where(y => y.Value != null))
			{
				command.Parameters.AddWithValue(name, value);
			}
			return command;
		}

		private async Task<List<T>> Query<T>(string sql, Func<NpgsqlDataReader, T> read, params (string Name, object Value)[] parameters)
		{
			await using var connection = await Open();
			await using var command = Command(connection, sql, parameters);
			await using var reader = await command.ExecuteReaderAsync();
			var result = new List<T>();
			while (await reader.ReadAsync())
			{
				result.Add(read(reader));
			}
			return result;
		}

		private async Task Execute(string sql, params (string Name, object Value)[] parameters)
		{
			await using var connection = await Open();
			await using var command = Command(connection, sql, parameters);
			await command.ExecuteNonQueryAsync();
		}

		private static DateTime Db(DateTime time) =>
			DateTime.SpecifyKind(time.Kind == DateTimeKind.Local ? time.ToUniversalTime() : time, DateTimeKind.Unspecified);

		private static DateTime Utc(DateTime time) => DateTime.SpecifyKind(time, DateTimeKind.Utc);
	}
}
