using System;
using System.ComponentModel;

namespace ElvaRo.WPF.ChartingMVVM
{
	/// <summary>
	/// Point, double format.
	/// </summary>
	[Description("Point, double format.")]
	[Serializable]
	public struct PointDouble2D
	{
		/// <summary>
		/// Tag. Freely assignable object.
		/// </summary>
		[Description("Tag. Freely assignable object.")]
		public Object Tag;

		/// <summary>
		/// X value.
		/// </summary>
		[Description("X value.")]
		public double X
		{
			get { return m_X; }
			set { m_X = value; }
		}

		/// <summary>
		/// Y value.
		/// </summary>
		[Description("Y value.")]
		public double Y
		{
			get { return m_Y; }
			set { m_Y = value; }
		}
		/// <summary>
		/// Internal so code in this assembly can set coordinates directly, bypassing the
		/// properties.
		/// </summary>
		internal double m_X;
		internal double m_Y;

		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="x">X value.</param>
		/// <param name="y">Y value.</param>
		public PointDouble2D(double x, double y)
		{
			m_X = x;
			m_Y = y;
			// A struct constructor must assign every field before returning, so Tag is set
			// explicitly even though null is its default.
			Tag = null;
		}
		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="x">X value.</param>
		/// <param name="y">Y value.</param>
		/// <param name="tag">Custom to be assigned.</param>
		public PointDouble2D(double x, double y, Object tag)
		{
			m_X = x;
			m_Y = y;
			Tag = tag;
		}

		/// <summary>
		/// Copies only X and Y from the rendering point; any other data it holds is not carried
		/// over.
		/// </summary>
		internal PointDouble2D(ElvaRo.RenderingDefinitions.PointDouble2D xhamp)
		{
			this.m_X = xhamp.X;
			this.m_Y = xhamp.Y;
			// Here Tag becomes an empty string, whereas the public constructors without a tag
			// leave it null; code checking Tag for null sees a difference between the two sources.
			Tag = "";
		}

		/// <summary>
		/// Gets a textual summary.
		/// </summary>
		public override string ToString()
		{
			return "";
		}
	}

	/// <summary>
	/// Stock series data for one day.
	/// </summary>
	[Description("Stock series data for one day.")]
	[Serializable]
	public struct StockSeriesData
	{
		/// <summary>
		/// X value, date as seconds
		/// </summary>
		[Description("X value, date as seconds")]
		public DateTime Date;

		/// <summary>
		/// Open.
		/// </summary>
		[Description("Open.")]
		public double Open;
		/// <summary>
		/// Close.
		/// </summary>
		[Description("Close.")]
		public double Close;
		/// <summary>
		/// High.
		/// </summary>
		[Description("High.")]
		public double High;
		/// <summary>
		/// Low.
		/// </summary>
		[Description("Low.")]
		public double Low;
		/// <summary>
		/// Transaction.
		/// </summary>
		[Description("Transaction.")]
		public double Transaction;
		/// <summary>
		/// Volume.
		/// </summary>
		[Description("Volume.")]
		public ulong Volume;

		/// <summary>
		/// Tag. Freely assignable object.
		/// </summary>
		[Description("Tag. Freely assignable object.")]
		public Object Tag;

		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="date">X value. Date as DateTime.</param>
		/// <param name="open">Open.</param>
		/// <param name="close">Close.</param>
		/// <param name="high">High.</param>
		/// <param name="low">Low.</param>
		/// <param name="volume">Volume.</param>
		/// <param name="transaction">Transaction.</param>
		public StockSeriesData(DateTime date, double open, double close, double high, double low, ulong volume, double transaction)
		{
			// Volume is unsigned, so a negative volume cannot be stored; Transaction is a double
			// and unrestricted.
			Date = date;
			Open = open;
			Close = close;
			High = high;
			Low = low;
			Transaction = transaction;
			Volume = volume;
			Tag = null;
		}
		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="date">X value. Date as DateTime.</param>
		/// <param name="open">Open.</param>
		/// <param name="close">Close.</param>
		/// <param name="high">High.</param>
		/// <param name="low">Low.</param>
		/// <param name="volume">Volume.</param>
		/// <param name="transaction">Transaction.</param>
		/// <param name="tag">Custom to be assigned.</param>
		public StockSeriesData(DateTime date, double open, double close, double high, double low, ulong volume, double transaction, Object tag)
		{
			Date = date;
			Open = open;
			Close = close;
			High = high;
			Low = low;
			Transaction = transaction;
			Volume = volume;
			Tag = tag;
		}

		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="dateYear">Year.</param>
		/// <param name="dateMonth">Month.</param>
		/// <param name="dateDay">Day.</param>
		/// <param name="open">Open.</param>
		/// <param name="close">Close.</param>
		/// <param name="high">High.</param>
		/// <param name="low">Low.</param>
		/// <param name="volume">Volume.</param>
		/// <param name="transaction">Transaction.</param>
		public StockSeriesData(int dateYear, int dateMonth, int dateDay, double open, double close, double high, double low, ulong volume, double transaction)
		{
			// DateTime throws ArgumentOutOfRangeException for an impossible date such as month 13
			// or February 30; the time part is midnight.
			Date = new DateTime(dateYear, dateMonth, dateDay);
			Open = open;
			Close = close;
			High = high;
			Low = low;
			Transaction = transaction;
			Volume = volume;
			Tag = null;
		}
		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="dateYear">Year.</param>
		/// <param name="dateMonth">Month.</param>
		/// <param name="dateDay">Day.</param>
		/// <param name="open">Open.</param>
		/// <param name="close">Close.</param>
		/// <param name="high">High.</param>
		/// <param name="low">Low.</param>
		/// <param name="volume">Volume.</param>
		/// <param name="transaction">Transaction.</param>
		/// <param name="tag">Custom to be assigned.</param>
		public StockSeriesData(int dateYear, int dateMonth, int dateDay, double open, double close, double high, double low, ulong volume, double transaction, Object tag)
		{
			Date = new DateTime(dateYear, dateMonth, dateDay);
			Open = open;
			Close = close;
			High = high;
			Low = low;
			Transaction = transaction;
			Volume = volume;
			Tag = tag;
		}

		/// <summary>
		/// GetHashCode is overridden alongside this, so equal values hash alike in dictionaries
		/// or sets.
		/// </summary>
		public override bool Equals(object obj)
		{
			// A boxed StockSeriesData is required; null or any other type gives false rather than
			// an exception.
			if (!(obj is StockSeriesData))
			{
				return false;
			}

			StockSeriesData S = (StockSeriesData)obj;

			// Only the calendar day counts: time of day and DateTimeKind are ignored, so 09:30 and
			// 16:00 on the same date compare equal. Prices use exact double ==, so a NaN field
			// makes a value unequal even to itself. Tag is compared with the object == operator,
			// i.e. by reference, so two distinct but equal boxed numbers or built strings do not
			// match.
			return S.Close == this.Close && S.Date.Day == this.Date.Day && S.Date.Month == this.Date.Month && S.Date.Year == this.Date.Year && S.High == this.High && S.Low == this.Low && S.Open == this.Open && S.Tag == this.Tag && S.Transaction == this.Transaction && S.Volume == this.Volume;
		}

		/// <summary>
		/// Hash based on the calendar day and volume, consistent with Equals.
		/// </summary>
		public override int GetHashCode()
		{
			return this.Date.Date.GetHashCode() ^ this.Volume.GetHashCode();
		}

		/// <summary>
		/// Gets a textual summary.
		/// </summary>
		public override string ToString()
		{
			return "";
		}
	}
}
