/*
 * Defines an exception that carries a caller-supplied detail string, which the Detail property
 * exposes read-only.
 */
using System;
using System.Drawing.Design;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Net.Mail;
using System.Runtime.CompilerServices;
using System.Runtime.Serialization.Formatters.Binary;
using System.Runtime.Versioning;
using System.Text.Json;
using System.Timers;
using System.Windows.Forms;
using System.Windows.Forms.VisualStyles;

internal class DetailException : Exception {
    string detail;
    /// <summary>
    /// The base Exception gets no message here, so the text can be read only through Detail and not
    /// through Message.
    /// </summary>
    public DetailException(string detailText) {
        detail = detailText;
    }
    public string Detail {
        get {
            return detail;
        }
    }
}
