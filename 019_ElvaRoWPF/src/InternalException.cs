/*
 * Defines an internal exception type whose Message property always returns one fixed string
 * constant.
 */
using System;
using ElvaRo.WPF.SignalProcessing;
using System.Windows;
using System.Windows.Threading;

internal class InternalException : System.Exception
{
  public InternalException()
  {
  }

  public override string Message
  {
    get
    {
      return "7a0f1e90-2ccf-4e2e-9c24-4e6e8512b6c2";
    }
  }
}
