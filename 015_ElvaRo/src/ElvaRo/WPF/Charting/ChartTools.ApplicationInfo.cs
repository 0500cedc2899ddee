using System;
using System.Reflection;

namespace ElvaRo.WPF.Charting
{
    public partial class ChartTools
    {
        /// <summary>
        /// When using Chart.GatherApplicationInformation, only selected application information will be gathered.
        /// </summary>
        [Flags]
        public enum GatherDataOptions
        {
            /// <summary>
            /// Gather no application data at all.
            /// </summary>
            None = 0,
            GetSystemInfo = 1,
            GetChartInfo = 2,
            GetProcessInfo = 4,
            GetDxDiagInfo = 8,
            GetHotfixInfo = 16,
            /// <summary>
            /// Gather all application data.
            /// </summary>
            All = 31
        }

        internal static ExceptionInfo GatherApplicationInformation(ExceptionInfo exceptionInfo,
            GatherDataOptions queryOptions, LightningChart chart = null)
        {
            try
            {
                if (queryOptions.HasFlag(GatherDataOptions.GetSystemInfo))
                {
                    exceptionInfo.SystemInfo = new SystemInfo();
                    exceptionInfo.SystemInfo.GatherSystemInfo(false);
                }

                if (queryOptions.HasFlag(GatherDataOptions.GetChartInfo) && chart is not null)
                {
                    exceptionInfo.ChartInfo = new ChartInfo();
                    exceptionInfo.ChartInfo.GatherChartInfo(chart);
                }

                exceptionInfo.DataGatheringSuccessful = true;
                return exceptionInfo;
            }
            catch
            {
                exceptionInfo.DataGatheringSuccessful = false;
                return exceptionInfo;
            }
        }

        /// <summary>
        /// Gathers various information about application and system into text.
        /// </summary>
        /// <param name="options"></param>
        /// <param name="chart"></param>
        /// <param name="path"></param>
        /// <param name="fileName"></param>
        /// <returns></returns>
#if !NETFRAMEWORK
        [System.Security.SecurityCritical]
#endif
        public static string GatherApplicationInformation(GatherDataOptions options, LightningChart chart = null, string path = null, string fileName = null)
        {
            string retValue = "";
            if (options.HasFlag(GatherDataOptions.GetSystemInfo))
            {
                try
                {
                    string info = nameof(SystemInfo);
                    retValue = info;
                    SystemInfo systemInfo = new SystemInfo();
                    systemInfo.GatherSystemInfo(true);
                    retValue = GetAllProperties(retValue, systemInfo);
                }
                catch (Exception ex)
                {
                    retValue = retValue + Environment.NewLine + Environment.NewLine + "Failed to get system info " + Environment.NewLine + ex;
                }
            }

            if (options.HasFlag(GatherDataOptions.GetChartInfo))
            {
                try
                {
                    retValue = retValue + Environment.NewLine + Environment.NewLine + nameof(ChartInfo);
                    ChartInfo chartInfo = new ChartInfo();
                    chartInfo.GatherChartInfo(chart);
                    retValue = GetAllProperties(retValue, chartInfo);
                }
                catch (Exception ex)
                {
                    retValue = retValue + Environment.NewLine + Environment.NewLine + "Failed to get chart info " + Environment.NewLine + ex;
                }
            }

            if (options.HasFlag(GatherDataOptions.GetProcessInfo))
            {
                try
                {
                    retValue = retValue + Environment.NewLine + Environment.NewLine + "Processes:";
                    foreach (var process in System.Diagnostics.Process.GetProcesses())
                    {
                        retValue = retValue + Environment.NewLine + "Process name: " + process.ProcessName;
#if NETFRAMEWORK
                        process.Close();
#else
                        process.Dispose();
#endif
                    }
                }
                catch (Exception ex)
                {
                    retValue = retValue + Environment.NewLine + Environment.NewLine + "Failed to get process info " + Environment.NewLine + ex;
                }
            }

            if (options.HasFlag(GatherDataOptions.GetDxDiagInfo))
            {
                try
                {
                    retValue = retValue + Environment.NewLine + Environment.NewLine + "DirectX Diagnostics " + Environment.NewLine;
                    retValue += GetDirectXDiagnosticsInfo();
                }
                catch (Exception ex)
                {
                    retValue = retValue + Environment.NewLine + Environment.NewLine + "Failed to get dxDiag info " + Environment.NewLine + ex;
                }
            }

            if (options.HasFlag(GatherDataOptions.GetHotfixInfo))
            {
                try
                {
                    retValue = retValue + Environment.NewLine + Environment.NewLine + "Windows System Hotfix Info " + Environment.NewLine;
                    retValue += GetWindowsSystemHotfixInfo();

                }
                catch (Exception ex)
                {
                    retValue = retValue + Environment.NewLine + Environment.NewLine + "Failed to get windows system hotifx info " + Environment.NewLine + ex;
                }
            }

            if (path is not null)
            {
                try
                {
                    DateTime dateTime = DateTime.Now;
                    if (fileName is not null)
                    {
                        if (!fileName.ToLowerInvariant().EndsWith(".txt"))
                            path = System.IO.Path.Combine(path, String.Format("{0}.txt", fileName));
                        else
                            path = System.IO.Path.Combine(path, fileName);
                    }
                    else
                        path = System.IO.Path.Combine(path, String.Format("chartDiagnostics({0}).txt", dateTime.ToString("yyyy-MM-dd HH-mm-ss", System.Globalization.CultureInfo.InvariantCulture)));

                    // Create a file to write to.
                    using (System.IO.StreamWriter sw = new System.IO.StreamWriter(System.IO.File.Create(path)))
                    {
                        sw.WriteLine(retValue);
                    }
                }
                catch (Exception ex)
                {
                    retValue = retValue + Environment.NewLine + Environment.NewLine + "Diagnostics file could not be created. " + Environment.NewLine + ex;
                }
            }
            return retValue;
        }

        internal static string GetAllProperties(string retVal, object s)
        {
            var properties = s.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance);
            foreach (var property in properties)
            {
                var val = property.GetValue(s, null);
                if (val is not null)
                    retVal = GetPropertyValue(retVal, property.Name, val);
                else
                {
                    retVal = retVal + Environment.NewLine + property.Name + "=> property is Null.";
                }
            }
            var fields = s.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance);
            foreach (var field in fields)
            {
                var val = field.GetValue(s);
                if (val is not null)
                    retVal = GetPropertyValue(retVal, field.Name, val);
                else
                {
                    retVal = retVal + Environment.NewLine + field.Name + "=> property is Null.";
                }
            }
            return retVal;
        }

        private static string GetPropertyValue(string retValue, string name, object val)
        {
            if (val is System.Collections.IList list)
            {
                retValue = retValue + Environment.NewLine + name.ToString();
                foreach (var val2 in list)
                {
                    retValue = retValue + Environment.NewLine + val2.ToString();
                    var properties2 = val2.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance);
                    foreach (var property2 in properties2)
                    {
                        var val3 = property2.GetValue(val2, null);
                        retValue = GetPropertyValue(retValue, property2.Name, val3);
                    }
                }
            }
            else
            {
                retValue = retValue + Environment.NewLine + name + " value: " + val.ToString();
            }
            return retValue;
        }

        private static string GetDirectXDiagnosticsInfo()
        {
            var startInfo = new System.Diagnostics.ProcessStartInfo
            {
                FileName = System.IO.Path.Combine(Environment.SystemDirectory, "dxdiag.exe")
            };
            var outputPath = System.IO.Path.GetTempFileName();
            try
            {
                startInfo.Arguments = @"/t " + outputPath;
                using (var dxDiagProcess = System.Diagnostics.Process.Start(startInfo))
                {
                    dxDiagProcess.WaitForExit();
                    if (dxDiagProcess.ExitCode != 0)
                        throw new Exception("DirectX diagnosic tool could not complete. Error code: " + dxDiagProcess.ExitCode);
                }
                return System.IO.File.ReadAllText(outputPath);
            }
            finally
            {
                try { TryDelete(outputPath); } catch { }
            }
        }

        private static string GetWindowsSystemHotfixInfo()
        {
            var startInfo = new System.Diagnostics.ProcessStartInfo
            {
                WindowStyle = System.Diagnostics.ProcessWindowStyle.Hidden,
                FileName = "systeminfo.exe",
                Arguments = @"/fo LIST",
                UseShellExecute = false,
                RedirectStandardOutput = true,
                CreateNoWindow = true
            };
            using (var dxDiagProcess = System.Diagnostics.Process.Start(startInfo))
            {
                string output = dxDiagProcess.StandardOutput.ReadToEnd();
                dxDiagProcess.WaitForExit();
                if (dxDiagProcess.ExitCode != 0)
                    throw new Exception("Windows System Hotfix info tool could not complete. Error code: " + dxDiagProcess.ExitCode);
                return output;
            }
        }
    }
}
