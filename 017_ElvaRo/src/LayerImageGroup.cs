/*
 * Pairs a double value with a list of LayerImageData. The constructor preallocates the list with
 * the given capacity (default 10), and ReverseImages reverses the list in place.
 */
using ElvaRo.WPF.ChartingMVVM;
using System.Collections.Generic;

internal class LayerImageGroup
{
	private double m_value;

	private List<LayerImageData> m_images;

	public double Value
	{
		get
		{
			return m_value;
		}
		set
		{
			m_value = value;
		}
	}

	public List<LayerImageData> Images
	{
		get
		{
			return m_images;
		}
		set
		{
			m_images = value;
		}
	}

	public LayerImageGroup(int capacity = 10)
	{
		Images = new List<LayerImageData>(capacity);
	}

	internal void ReverseImages()
	{
		Images.Reverse();
	}
}
