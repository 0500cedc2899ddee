using ElvaRo.RenderingDefinitions;
using System;
using System.Collections.Generic;
using System.Text;
namespace ElvaRo.WPF.ChartingMVVM
{
	/// <summary>
	/// default(EngineInitResult) has Success false, null lists and DateTime.MinValue, so code that
	/// reads the lists must check for null.
	/// </summary>
	public struct EngineInitResult
	{
		public readonly RendererDeviceType DeviceType;
		public readonly bool Success;
		public readonly List<Exception> Exceptions;
		public readonly List<EngineWarning> Warnings;
		public readonly DateTime DateTime;

		/// <summary>
		/// Records a failure with no details: Success is false and both lists are null.
		/// </summary>
		internal EngineInitResult( RendererDeviceType _deviceType )
		{
			// No exceptions, warnings are here and success -> not possible
			this.DeviceType = _deviceType;
			Success = false;
			this.Exceptions = null;
			this.Warnings = null;
			// Local time at construction, not at the start of initialization.
			this.DateTime = DateTime.Now;
		}

		/// <summary>
		/// The lists are stored by reference. readonly stops reassigning the fields but not adding
		/// to or removing from the lists.
		/// </summary>
		internal EngineInitResult( RendererDeviceType _deviceType, bool _result, List<Exception> _exceptions, List<EngineWarning> _warnings )
		{
			this.DeviceType = _deviceType;
			Success = _result;
			this.Exceptions = _exceptions;
			this.Warnings = _warnings;
			this.DateTime = DateTime.Now;
		}
		public override string ToString( )
		{
			StringBuilder sb = new StringBuilder( );

			sb.Append( "*** Engine Initialization Result *** \r\n" );
			// Formatted with the current culture, so the layout of the time varies by machine.
			sb.AppendFormat( "Time: {0}\r\n", this.DateTime.ToString( ) );
			sb.AppendFormat( "Device Type: {0}, ", this.DeviceType.ToString( ) );

			sb.AppendFormat( "Success : {0}\r\n\r\n", this.Success.ToString( ) );

			// A null list and an empty list both print "No warnings".
			if( Warnings != null && Warnings.Count > 0 )
			{
				foreach( var warning in Warnings )
					sb.AppendFormat( "Time {0} Warning {1}: Details: {2}, Description: {3}\r\n", warning.TimeStamp.ToString( ), warning.MessageType.ToString( ), warning.Details, warning.Description );

			}
			else
				sb.Append( "No warnings\r\n" );

			if( Exceptions != null && Exceptions.Count > 0 )
			{
				foreach( var exc in Exceptions )
					sb.AppendFormat( "Error location {0}, Description: {1}, Stack Trace: {2}\r\n", exc.Source, exc.Message.ToString( ), exc.StackTrace );

			}
			else
				sb.Append( "No Exceptions\r\n" );

			return sb.ToString( );
		}
	}
}
