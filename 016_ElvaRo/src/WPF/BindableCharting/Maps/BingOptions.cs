/*
 * Stores a license key for a tile layer's map service as a serializable chart node, and each time
 * the key is set it is written to the field and a change is reported through ChildPropertyChanged.
 */
namespace ElvaRo.WPF.BindableCharting.Maps
{
	using System;
	using System.ComponentModel;


	using ElvaRo.WPF.BindableCharting;
	using ElvaRo.WPF.BindableCharting.TypeConverters;

	/// <summary>
	/// Bing options.
	/// </summary>
	[TypeConverter(typeof(GeneralTypeConverter))]
	[Serializable]
	public class BingOptions : ChartNode
	{
		internal string m_strLicenseKey;

		#region construction
		public BingOptions()
			: base()
		{
		}

		public BingOptions(TileLayer owner)
			: base(owner)
		{
		}

		protected override void Dispose(bool disposing)
		{

			base.Dispose(disposing);
		}
		#endregion construction

		/// <summary>
		/// Map license key.
		/// </summary>
		[Description("Map license key.")]
		public string LicenseKey
		{
			get
			{
				return m_strLicenseKey;
			}
			set
			{
				m_strLicenseKey = value;
				// Raised on every set, even when the key is unchanged, with this node as both
				// sender and source, a zero code and an empty name.
				ChildPropertyChanged(this, this, 0, "");

			}
		}
	}
}
