/*
 * A mutable holder for a single integer status code.
 */
using ElvaRo.RenderingDefinitions;





namespace ElvaRo.RenderingDefinitions
{
	internal class StatusInfo
	{
		public int Status;
	}
}
