/*
 * Helpers for the licensing code. They cover four jobs: joining a two-element StringBuilder array
 * into dash-grouped text, converting between bytes, spaced hex text and Base64 for a 16-byte
 * machine code, and writing and reading ten-character dates. They also turn two status enums into
 * a Results object carrying a packed error code, and split a FeatureId into a Feature and a
 * Platform. Every member except FormatGuidString and ReadLicenseFromFile is static and keeps no
 * state, so calls can come in any order.
 */
using System;
using System.IO;
using System.Text;
using ElvaRo.Licensing;

class ResultFactory {
    internal const string ProductKeyFormat = "X2085568-9GDD-5F";

    /// <summary>
    /// GetLicenseParts puts this at the start of its first builder, in front of LicenseKeys.fh.
    /// </summary>
    internal static readonly string ProductCodePrefix = "871C";

    /// <summary>
    /// Expects argobj to be a StringBuilder array with at least two elements and changes element 1
    /// in place. A different type casts to null and then throws at the first index. Element 0 is
    /// appended to element 1, and dashes go in at 8, 13 and 18. Each insert shifts later
    /// characters, so those positions already count the dashes placed before them. A 32-character
    /// result becomes groups of 8, 4, 4 and 16. The text needs at least 16 characters before the
    /// inserts, or Insert throws. The same array is returned.
    /// </summary>
    internal object FormatGuidString(object argobj) {
        StringBuilder[] data = argobj as StringBuilder[];
        data[1].Append(data[0].ToString());
        data[1].Insert(8, '-');
        data[1].Insert(13, '-');
        data[1].Insert(18, '-');

        return data;
    }

    /// <summary>
    /// Writes each byte as two uppercase hex digits, with a space after every second byte except
    /// the last. For example, bytes 0x01, 0xAB, 0x02 give "01AB 02". An empty array gives an empty
    /// string. ConvertMachineCodeToBase64 accepts this output, because it removes the spaces again.
    /// </summary>
    internal static string BytesToHexString(byte[] data) {
        StringBuilder temp = new StringBuilder();
        int count = data.Length;

        for (int x = 0; x < count; x++) {
            string hex = data[x].ToString("X2");

            temp.Append(hex);
            if (((x + 1) % 2 == 0) && x < count - 1) {
                temp.Append(' ');
            }
        }

        return temp.ToString();
    }

    /// <summary>
    /// Takes only '0'-'9' and uppercase 'A'-'F'. Lowercase letters return false here, so callers
    /// upper-case first. The checks are independent, and at most one can match. The value 255 is
    /// the sentinel that b keeps when nothing matches, and that sentinel decides the return value.
    /// </summary>
    internal static bool TryParseHexDigit(char hex, out byte b) {
        b = 255;

        if (hex == '0') {
            b = 0;
        }

        if (hex == '1') {
            b = 1;
        }

        if (hex == '2') {
            b = 2;
        }

        if (hex == '3') {
            b = 3;
        }

        if (hex == '4') {
            b = 4;
        }

        if (hex == '5') {
            b = 5;
        }

        if (hex == '6') {
            b = 6;
        }

        if (hex == '7') {
            b = 7;
        }

        if (hex == '8') {
            b = 8;
        }

        if (hex == '9') {
            b = 9;
        }

        if (hex == 'A') {
            b = 10;
        }

        if (hex == 'B') {
            b = 11;
        }

        if (hex == 'C') {
            b = 12;
        }

        if (hex == 'D') {
            b = 13;
        }

        if (hex == 'E') {
            b = 14;
        }

        if (hex == 'F') {
            b = 15;
        }

        if (b != 255) {
            return (true);
        }

        return (false);
    }

    /// <summary>
    /// Upper-cases the text, joins the pieces between spaces and then needs exactly 32 hex digits,
    /// which is 16 bytes. Failures come back as plain message strings, not exceptions, so a caller
    /// has to tell them apart from real output. Valid output is always 24 Base64 characters. Null
    /// input throws at ToUpper.
    /// </summary>
    internal static string ConvertMachineCodeToBase64(string ascii) {
        ascii = ascii.ToUpper();
        string[] list = ascii.Split(new char[] { ' ' });
        int count = list.Length;
        StringBuilder hex = new StringBuilder();

        for (int x = 0; x < count; x++) {
            hex.Append(list[x]);
        }

        string hexed = hex.ToString();
        int length = hexed.Length;

        // The length check runs after the spaces are removed, so "01AB 02..." style grouping does
        // not count toward the 32.
        if (length != 32) {
            return ("Machine code length mismatch");
        }

        byte[] raw = new byte[length / 2];
        bool err = false;

        for (int y = 0; y < length; y += 2) {
            byte part1 = 0;
            byte part2 = 0;

            // The loop stops at the first bad digit. The flag then chooses the error message, so a
            // partly filled raw array is never encoded.
            if (ResultFactory.TryParseHexDigit(hexed[y], out part1) == false) {
                err = true;
                break;
            }
            if (ResultFactory.TryParseHexDigit(hexed[y + 1], out part2) == false) {
                err = true;
                break;
            }
            // The first digit is the high nibble. For example, 'A' (10) and 'B' (11) give (10 <<
            // 4) | 11 = 0xAB, which is 171.
            byte finale = (byte)((part1 << 4) | (part2));

            raw[y / 2] = finale;
        }

        if (err) {
            return ("Invalid characters in machine code");
        }

        return (System.Convert.ToBase64String(raw));
    }

    /// <summary>
    /// Produces exactly ten characters: a four-digit year, a two-digit month and a two-digit day,
    /// joined by dashes. This is the fixed layout ParseDate reads back.
    /// </summary>
    internal static string FormatDate(DateTime date) {
        string simple_date = string.Format("{0:d4}-{1:d2}-{2:d2}",
                                            date.Year,
                                            date.Month,
                                            date.Day);

        return (simple_date);
    }
    /// <summary>
    /// Reads fixed positions 0-3, 5-6 and 8-9 and does not check the separator characters. Several
    /// inputs return DateTime.MinValue: null, empty, a length other than 10, non-numeric fields,
    /// and an impossible date such as month 13. Callers have to treat MinValue as "no date".
    /// </summary>
    internal static DateTime ParseDate(string simple_date) {
        if (string.IsNullOrEmpty(simple_date) == false && simple_date.Length == 10) {
            try {
                int year = Int32.Parse(simple_date.Substring(0, 4));
                int month = Int32.Parse(simple_date.Substring(5, 2));
                int day = Int32.Parse(simple_date.Substring(8, 2));

                return (new DateTime(year, month, day));
            } catch {
                //  Fall through.
            }
        }

        return (DateTime.MinValue);
    }

    /// <summary>
    /// Two switches turn the server response and the activation error into messages. Only
    /// ServerResponse.Ok sets good, and only ActivationError.Success sets success. The error code
    /// and the choice of Results both depend on those two flags.
    /// </summary>
    internal static Results BuildInstallResult(ActivationError result, ServerResponse lc_result, string moreinfo = "") {
        bool good = false;
        bool success = false;

        string lc_result_str = "";
        string result_str = "";

        switch (lc_result) {
            case ServerResponse.Ok:
                lc_result_str = "";
                good = true;
                break;

            case ServerResponse.UpdateNotAvailable:
                lc_result_str = "Only floating licenses can be installed when the license service is not administered by Arction.";
                break;

            case ServerResponse.LicenseDeactivated:
                lc_result_str = "This license has been deactivated and can no longer be installed on this machine.";
                break;

            case ServerResponse.DevLicenseRequired:
                lc_result_str = "This license is a deployment license and cannot be installed. Only development licenses can be installed.";
                break;

            case ServerResponse.GeneralError:
                lc_result_str = "General error.";
                break;

            case ServerResponse.FileExecutableError:
                lc_result_str = "File execution failed.";
                break;

            case ServerResponse.FileError:
                lc_result_str = "File operation failed.";
                break;

            case ServerResponse.InvalidArgs:
                lc_result_str = "Invalid exe arguments.";
                break;

            case ServerResponse.CouldNotReadLicense:
                lc_result_str = "Unable to read license information.";
                break;

            case ServerResponse.WrongMachine:
                lc_result_str = "This license is not for this machine.";
                break;

            case ServerResponse.FailReg:
                lc_result_str = "Failed to remove the license.";
                break;

            case ServerResponse.FailUnreg:
                lc_result_str = "Failed to install the license.";
                break;

            case ServerResponse.InvalidLicense:
                lc_result_str = "This is not a valid license.";
                break;

            default:
                // Any ServerResponse value not listed falls here. good stays false, so the result
                // is a failure.
                lc_result_str = "Unknown error. If this error persists, contact Arction support.";
                break;
        }

        success = false;
        switch (result) {
            case ActivationError.Fail:
                result_str = "Activation failed.";
                break;

            case ActivationError.NoNetwork:
            case ActivationError.NetworkAuthFailed:
                result_str = "Could not reach the license service. Please check your Internet connection and try the operation again.";
                break;

            case ActivationError.NoServerConnection:
                result_str = "Could not reach the license service. Please check your Internet connection and try the operation again. If this error persists, contact Arction support.";
                break;

            case ActivationError.DeactivatedByRemote:
                result_str = "This license has been deactivated and can no longer be activated to this machine.";
                break;

            case ActivationError.DisabledByCreator:
                result_str = "This license has been disabled. Contact Arction support.";
                break;

            case ActivationError.NoResponse:
                result_str = "Invalid server connection status. Contact Arction support.";
                break;

            case ActivationError.AlreadyActivatedOnThisMachine:
                result_str = "This license has already been activated to this machine.";
                break;

            case ActivationError.CouldNotReadLicense:
                result_str = "Unable to read license information.";
                break;

            case ActivationError.ReadWrongMachineCode:
                result_str = "This license is not for this machine.";
                break;

            case ActivationError.ActivationLimitReached:
                result_str = "Activation limit has been reached for this license.";
                break;

            case ActivationError.Success:
                result_str = "";
                success = true;
                break;

            default:
                result_str = "Unknown error. If this error persists, contact Arction support.";
                break;
        }

        // Puts the activation error in the upper 16 bits and the server response in the lower 16.
        // Shift binds tighter than &, so the shift happens first. unchecked is needed because the
        // mask 0xffff0000 does not fit in int. For example, result 2 and lc_result 5 give
        // 0x00020005.
        int err = (int)result << 16 & unchecked((int)0xffff0000);
        err |= (int)lc_result & 0xffff;

        Results results;

        // If both sides failed, the title is "General error" and the text joins both messages. If
        // only one side failed, its message is used as both title and text. A full success gets
        // code 0 instead of the packed value, which would be nonzero unless both enums are 0.
        if (good == false && success == false) {
            results = Results.MakeFailure("General error", lc_result_str + result_str, err);
        } else if (good == false) {
            results = Results.MakeFailure(lc_result_str, lc_result_str, err);
        } else if (success == false) {
            results = Results.MakeFailure(result_str, result_str, err);
        } else {
            results = Results.MakeSuccess("Success.", "", 0);
        }

        // moreinfo goes to fg only when it is non-empty, which makes the default "" a no-op.
        if (string.IsNullOrEmpty(moreinfo) == false) {
            results.fg(moreinfo);
        }

        return (results);
    }
    /// <summary>
    /// Reads the whole file at arg. Any exception while opening or reading, for example a missing
    /// file or denied access, becomes a failure that carries the exception. An empty file becomes a
    /// failure with a null exception. Otherwise the text is only checked for being non-empty, and
    /// the success result carries an empty string.
    /// </summary>
    private LicenseResult ReadLicenseFromFile(string arg) {
        string filecontentsraw = "";
        try {
            using (StreamReader sr = new StreamReader(arg)) {
                filecontentsraw = sr.ReadToEnd();
            }
        } catch (Exception exc) {
            return (LicenseResult.Failure("Reading license from file failed.", exc));
        }

        if (filecontentsraw.Length <= 0) {
            return (LicenseResult.Failure("No key identified in the indicated file.", null));
        }

        return (LicenseResult.Success(""));
    }

    /// <summary>
    /// TrialRegular is handled before the switches and maps to VolumeRendering with Platform.None.
    /// For every other code, the first switch picks the platform from its family and the second
    /// picks the feature whatever the platform. Any unlisted code throws NotImplementedException,
    /// so every path that returns has set both out parameters.
    /// </summary>
    internal static void MapProductCode(FeatureId code, out Feature lc_feature, out Platform lc_platform) {
        if (code == FeatureId.TrialRegular) {
            lc_feature = Feature.VolumeRendering;
            lc_platform = Platform.None;

            return;
        }

        switch (code) {
            case FeatureId.WPFViewXY:
            case FeatureId.WPFViewMaps:
            case FeatureId.WPFView3D:
            case FeatureId.WPFViewPie3D:
            case FeatureId.WPFViewSmith:
            case FeatureId.WPFViewPolar:
            case FeatureId.WPFSignalTools:
            case FeatureId.WPFVolumeRendering:
                lc_platform = Platform.WPF;
                break;
            case FeatureId.WinFViewXY:
            case FeatureId.WinFViewMaps:
            case FeatureId.WinFView3D:
            case FeatureId.WinFViewPie3D:
            case FeatureId.WinFViewSmith:
            case FeatureId.WinFViewPolar:
            case FeatureId.WinFSignalTools:
            case FeatureId.WinFVolumeRendering:
                lc_platform = Platform.Winforms;
                break;
            // The trader and stock-series codes exist only in the WinF family, yet they map to
            // Platform.Special, not Platform.Winforms.
            case FeatureId.WinFTraderBasic:
            case FeatureId.WinFTraderPro:
            case FeatureId.WinFStockSeries:
                lc_platform = Platform.Special;
                break;
            case FeatureId.UWPViewXY:
            case FeatureId.UWPViewMaps:
            case FeatureId.UWPView3D:
            case FeatureId.UWPViewPie3D:
            case FeatureId.UWPViewSmith:
            case FeatureId.UWPViewPolar:
            case FeatureId.UWPSignalTools:
            case FeatureId.UWPVolumeRendering:
                lc_platform = Platform.UWP;
                break;

            default:
                throw new NotImplementedException("Given value has no definition");
        }

        // The three families share one feature each here. For example, WinFViewXY, WPFViewXY and
        // UWPViewXY all give Feature.ViewXY. Only the platform from the first switch tells them
        // apart.
        switch (code) {
            case FeatureId.WinFViewXY:
            case FeatureId.WPFViewXY:
            case FeatureId.UWPViewXY:
                lc_feature = Feature.ViewXY;
                break;

            case FeatureId.WinFViewMaps:
            case FeatureId.WPFViewMaps:
            case FeatureId.UWPViewMaps:
                lc_feature = Feature.Maps;
                break;

            case FeatureId.WinFView3D:
            case FeatureId.WPFView3D:
            case FeatureId.UWPView3D:
                lc_feature = Feature.View3D;
                break;

            case FeatureId.WinFViewPie3D:
            case FeatureId.WPFViewPie3D:
            case FeatureId.UWPViewPie3D:
                lc_feature = Feature.ViewPie3D;
                break;

            case FeatureId.WinFViewSmith:
            case FeatureId.WPFViewSmith:
            case FeatureId.UWPViewSmith:
                lc_feature = Feature.ViewSmith;
                break;

            case FeatureId.WinFViewPolar:
            case FeatureId.WPFViewPolar:
            case FeatureId.UWPViewPolar:
                lc_feature = Feature.ViewPolar;
                break;

            case FeatureId.WinFVolumeRendering:
            case FeatureId.WPFVolumeRendering:
            case FeatureId.UWPVolumeRendering:
                lc_feature = Feature.VolumeRendering;
                break;

            case FeatureId.WinFSignalTools:
            case FeatureId.WPFSignalTools:
            case FeatureId.UWPSignalTools:
                lc_feature = Feature.SignalTools;
                break;

            case FeatureId.WinFTraderBasic:
                lc_feature = Feature.TraderBasic;
                break;

            case FeatureId.WinFTraderPro:
                lc_feature = Feature.TraderPro;
                break;

            case FeatureId.WinFStockSeries:
                lc_feature = Feature.StockSeries;
                break;

            default:
                throw new NotImplementedException("Given value has no definition");
        }
    }
}
