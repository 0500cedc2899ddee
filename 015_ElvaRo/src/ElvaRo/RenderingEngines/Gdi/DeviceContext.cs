/*
 * Holds the target of a GDI drawing pass: the owning chart, the destination kind and, through the
 * second constructor, a file name; nothing here validates them.
 */
namespace ElvaRo.RenderingEngines.Gdi {
	internal class DeviceContext {
		internal Common.InternalEnums.Destination m_destination;
		internal WPF.Charting.LightningChart m_chart;
		internal string m_filename;

		public DeviceContext(WPF.Charting.LightningChart parent, Common.InternalEnums.Destination destination) {
			m_destination = destination;
			m_chart = parent;
		}

		public DeviceContext(WPF.Charting.LightningChart parent, Common.InternalEnums.Destination destination, string fileName) {
			m_destination = destination;
			m_chart = parent;
			m_filename = fileName;
		}
	}
}
