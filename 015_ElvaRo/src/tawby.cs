/*
 * One square size level: its edge length, texture handle (-1 when none), bitmap and drawing
 * surface.
 */
using System.Drawing;

internal class tawby
{
    internal int rbegt;

    internal int rbekd = -1;

    internal System.Drawing.Bitmap rbgte;

    internal System.Drawing.Graphics rbiib;
}
