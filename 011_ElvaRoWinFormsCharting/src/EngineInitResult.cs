/*
 * Records the outcome of initializing one rendering device: the device type, a success flag, any
 * exceptions and warnings, and the local time the value was built. The short internal constructor
 * leaves Success false and both lists null. The long one stores whatever the caller supplies.
 * ToString renders the record as newline-separated text and treats a null list and an empty list
 * alike.
 */
using ElvaRo.WinForms.Charting.Axes;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Text;
using System.Diagnostics;
using ElvaRo.WinForms.Charting.Database;

namespace ElvaRo.WinForms.Charting
{
  public struct EngineInitResult
  {
    /// <summary>
    /// Rendering device type in question.
    /// </summary>
    public readonly RendererDeviceType DeviceType;

    /// <summary>
    /// True if initialization was succesful.
    /// </summary>
    public readonly bool Success;

    /// <summary>
    /// If initialization fails, all exceptions raised are stored here.
    /// </summary>
    public readonly List<Exception> Exceptions;

    /// <summary>
    /// Warning messages raised during the engine initialization.
    /// </summary>
    public readonly List<EngineWarning> Warnings;

    /// <summary>
    /// Date and time when the test was performed.
    /// </summary>
    public readonly DateTime DateTime;

    /// <summary>
    /// Used when only the device type is known; a result built this way reports failure and carries
    /// no details.
    /// </summary>
    internal EngineInitResult(RendererDeviceType deviceType)
    {
      this.DeviceType = deviceType;
      this.Success    = false;
      this.Exceptions = null;
      this.Warnings   = null;
      // DateTime.Now gives local time and is captured at construction, so ToString reports when
      // the struct was built, not when it is printed.
      this.DateTime   = DateTime.Now;
    }

    /// <summary>
    /// The two lists are stored by reference, so later changes the caller makes to them show up in
    /// ToString.
    /// </summary>
    internal EngineInitResult(RendererDeviceType deviceType, bool success, List<Exception> exceptions, List<EngineWarning> warnings)
    {
      this.DeviceType = deviceType;
      this.Success = success;
      this.Exceptions = exceptions;
      this.Warnings = warnings;
      this.DateTime = DateTime.Now;
    }

    public override string ToString()
    {
      var txt = new StringBuilder();

      txt.Append("EngineInitResult\n");
      txt.AppendFormat("Date/Time: {0}\n", DateTime.ToString());
      txt.AppendFormat("DeviceType: {0}\n", DeviceType.ToString());
      txt.AppendFormat("Success: {0}\n", Success.ToString());

      // Null and empty lists both produce one placeholder line. For example, a result from the
      // short constructor ends with "Success: False", then "No warning messages." and "No error
      // messages.".
      if (Warnings != null && Warnings.Count > 0)
      {
        foreach (EngineWarning warning in Warnings)
        {
          txt.AppendFormat("Warning. Time: {0}, Message type: {1}, Details: {2}, Description: {3}\n", warning.TimeStamp.ToString(), warning.MessageType.ToString(), warning.Details, warning.Description);
        }
      }
      else
      {
        txt.Append("No warning messages.\n");
      }

      if (Exceptions != null && Exceptions.Count > 0)
      {
        foreach (Exception ex in Exceptions)
        {
          txt.AppendFormat("Error. Source: {0}, Message: {1}, StackTrace: {2}\n", ex.Source, ex.Message.ToString(), ex.StackTrace);
        }
      }
      else
      {
        txt.Append("No error messages.\n");
      }

      return txt.ToString();
    }
  }
}
