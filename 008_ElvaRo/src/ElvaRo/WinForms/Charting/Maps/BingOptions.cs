using ElvaRo.RenderingDefinitions;
using ElvaRo.WPF;
using ElvaRo.WinForms.Charting;
using ElvaRo;
using System.ComponentModel;
using System.IO;
using System.Runtime.InteropServices;
using System.Runtime.Serialization;
using System.Windows.Media;
using System.Windows;
using System;

namespace ElvaRo.WinForms.Charting.Maps
{
	[TypeConverter( typeof( TypeConverters.GeneralTypeConverter ) )]
	[Serializable]
	public class BingOptions : ChartNode
	{

		internal string m_strLicenseKey = null;

		public BingOptions()
			: base()
		{
		}

		public BingOptions( TileLayer owner )
			: base( owner )
		{
		}


		protected override void Dispose( bool disposing )
		{
			base.Dispose( disposing );
		}

		/// <summary>
		/// Map license key.
		/// </summary>
		[Description( "Map license key." )]
		public string LicenseKey
		{
			get { return m_strLicenseKey; }
			// Every assignment raises a change notification, even when the value is unchanged.
			set
			{
				m_strLicenseKey = value;
				ExecPropertyChanged(this, this, 0, "");
			}
		}
	}
}
