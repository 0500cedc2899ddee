using System.Collections.Generic;
using System.IO;
using System.Text;

namespace ElvaRo.WPF.ChartingMVVM.Tests
{
    // Writes the small shape file pairs the map tests read: a polygon .shp (one ring a square,
    // per the published ESRI layout) and its .dbf (dBase III: one character field a column).
    internal static class MapFiles
    {
        internal static string WritePolygons(string dir, double[][] squares, string[] fields, string[][] records, bool[] deleted)
        {
            string shp = Path.Combine(dir, "areas.shp");
            var body = new MemoryStream();
            var w = new BinaryWriter(body);
            for (int i = 0; i < squares.Length; i++)
            {
                if (squares[i] == null) { BigEndian(w, i + 1); BigEndian(w, 2); w.Write(0); continue; }
                double x0 = squares[i][0], y0 = squares[i][1], x1 = squares[i][2], y1 = squares[i][3];
                BigEndian(w, i + 1); BigEndian(w, (44 + 4 + 16 * 5) / 2);
                w.Write(5); w.Write(x0); w.Write(y0); w.Write(x1); w.Write(y1);
                w.Write(1); w.Write(5); w.Write(0);
                foreach (var p in new[] { x0, y0, x0, y1, x1, y1, x1, y0, x0, y0 }) w.Write(p);
            }
            using (var f = new BinaryWriter(File.Create(shp)))
            {
                BigEndian(f, 9994); for (int i = 0; i < 5; i++) BigEndian(f, 0);
                BigEndian(f, (int)(100 + body.Length) / 2); f.Write(1000); f.Write(5);
                for (int i = 0; i < 8; i++) f.Write(0.0);
                f.Write(body.ToArray());
            }
            using (var d = new BinaryWriter(File.Create(Path.ChangeExtension(shp, "dbf"))))
            {
                d.Write(new byte[] { 3, 126, 1, 1 }); d.Write(records.Length);
                d.Write((short)(33 + 32 * fields.Length)); d.Write((short)(1 + 10 * fields.Length)); d.Write(new byte[20]);
                foreach (string name in fields)
                {
                    var desc = new byte[32];
                    Encoding.ASCII.GetBytes(name).CopyTo(desc, 0);
                    desc[11] = (byte)'C'; desc[16] = 10;
                    d.Write(desc);
                }
                d.Write((byte)13);
                for (int r = 0; r < records.Length; r++)
                {
                    d.Write((byte)(deleted[r] ? '*' : ' '));
                    foreach (string value in records[r]) d.Write(Encoding.UTF8.GetBytes(value.PadRight(10)));
                }
            }
            return shp;
        }

        static void BigEndian(BinaryWriter w, int v)
        {
            w.Write((byte)(v >> 24)); w.Write((byte)(v >> 16)); w.Write((byte)(v >> 8)); w.Write((byte)v);
        }
    }
}
