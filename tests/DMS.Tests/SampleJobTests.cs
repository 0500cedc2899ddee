using System;
using System.Collections.Generic;
using System.Linq;
using dmslib;
using Xunit;

namespace DMS.Tests
{
    /// <summary>
    /// The sample job that stubs/dmslib/create-db.sh puts in the dmsdesktop database, read through
    /// dmslib's DB as the programs call it for -selectedjob=127.0.0.1;SAMPLE-1. Needs create-db.sh
    /// to have run.
    /// </summary>
    public class SampleJobTests
    {
        [Fact]
        public void SampleJobIsReadByJobListChannelListBottomHoleChartAndTableReaders()
        {
            MainData mainData = new MainData();
            // 005 and 009 at start: the job list of the server that -selectedjob names.
            DB db = new DB(DB.CreateConnectionString("127.0.0.1", mainData.SQLServerName, mainData.SQLAdminName, mainData.SQLAdminPassword), mainData);
            var job = db.ReadJobList().Single(j => j.identifier == "SAMPLE-1");
            Assert.Equal(new DateTime(2024, 5, 6, 9, 0, 0), job.stopJob);

            // The channel dialogs: the job's units (BottomHole may add its own) and their channels.
            var unit = db.ReadUnitList(job.identifier, null).Single(u => u.connection == "COM1");
            var names = db.ReadChannelList(job.identifier, unit.connection, null);
            Assert.Equal(new[] { "Volume m³", "Concentration kg/m³", "Pressure bar", "Temperature °C" }, names.Select(c => c.name + " " + c.unitOrigin));
            List<ChannelViewType> channels = names.Select(c => new ChannelViewType { serverIp = "127.0.0.1", identifier = job.identifier, unitConnection = unit.connection, channelName = c.name }).ToList();
            db = new DB(DB.GetConnectionString(channels[0].serverIp, mainData), mainData);

            // 005's BHCStart: pumped volume and concentration, record after record.
            List<ChannelViewType> visible = channels.Take(2).ToList();
            int lastId = -1, id = -1, highest = db.ReadTheHighestId(visible), read = 0;
            List<float> data = new List<float>();
            DateTime time = new DateTime();
            while (db.ReadDataLineAllChannels(lastId, visible, false, ref data, ref time, ref id, ref highest)) { lastId = id; read++; }
            Assert.Equal((60, 60), (highest, read));
            Assert.Equal(new[] { 29.5f, 120f }, data);

            // 009's chart and digital views: top ids, then every channel's points up to them.
            Assert.True(db.TryReadTopIdsAllChannels(channels, job.stopJob, out List<int> topIds));
            Assert.True(db.ReadDataAllChannelsIndependent(channels.Select(c => 0).ToList(), channels, false, topIds.Max(), out bool eoj, out var points));
            Assert.True(eoj);
            Assert.All(points, p => Assert.Equal(60, p.Count));
            Assert.Equal(new[] { 29.5f, 120f, 310f, 75f }, points.Select(p => p.Last().value));

            // 009's table view: the ids in the time range, each record's time and value.
            string table = DB.GetDataTableName(job.identifier, unit.connection);
            List<int> ids = db.ReadFilteredIds(table, job.startJob, job.stopJob);
            Assert.Equal(60, ids.Count);
            DateTime last = Constants.refDateTime.AddDays(db.CalcDaysFromReferential(ids.Last(), table));
            Assert.Equal(new DateTime(2024, 5, 6, 8, 59, 0), last);
            Assert.Equal(29.5f, db.GetValueOfChannel(ids.Last(), last, job.identifier, unit.connection));
        }
    }
}
