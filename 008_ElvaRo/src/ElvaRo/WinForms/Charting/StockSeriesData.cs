using System.ComponentModel;
using System;

namespace ElvaRo.WinForms.Charting
{
    /// <summary>
    /// Stock series data for one day.
    /// </summary>
    /// 
    [Serializable]
    [Description("Stock series data for one day.")]
    public struct StockSeriesData
    {
        /// <summary>
        /// X value, date as seconds
        /// </summary>
        /// 
        [Description("X value, date as seconds")]
        public DateTime Date;
        /// <summary>
        /// Open.
        /// </summary>
        /// 
        [Description("Open.")]
        public double Open;
        /// <summary>
        /// Close.
        /// </summary>
        /// 
        [Description("Close.")]
        public double Close;
        /// <summary>
        /// High.
        /// </summary>
        /// 
        [Description("High.")]
        public double High;
        /// <summary>
        /// Low.
        /// </summary>
        /// 
        [Description("Low.")]
        public double Low;
        /// <summary>
        /// Transaction.
        /// </summary>
        /// 
        [Description("Transaction.")]
        public double Transaction;
        /// <summary>
        /// Volume.
        /// </summary>
        /// 
        [Description("Volume.")]
        public ulong Volume;
        /// <summary>
        /// Tag. Freely assignable object.
        /// </summary>
        /// 
        [Description("Tag. Freely assignable object.")]
        public object Tag;
        /// <summary>
        /// Constructor.
        /// </summary>
        ///
        /// <param name="date">
        /// X value, date as seconds
        /// </param>
        /// <param name="open">
        /// Open.
        /// </param>
        /// <param name="close">
        /// Close.
        /// </param>
        /// <param name="high">
        /// High.
        /// </param>
        /// <param name="low">
        /// Low.
        /// </param>
        /// <param name="volume">
        /// Volume.
        /// </param>
        /// <param name="transaction">
        /// Transaction
        /// </param>
        public StockSeriesData(DateTime date, double open, double close, double high, double low, ulong volume, double transaction) 
        { 
            // The value fields are assigned independently, so their order has no effect. Nothing
            // checks that Low <= Open, Close <= High, so inconsistent days are stored as given.
            this.Date = date;
            this.Open = open;
            this.Close = close;
            this.High = high;
            this.Low = low;
            this.Transaction = transaction;
            this.Volume = volume;
            // Tag starts as null. Equals then matches this record only against others whose Tag is
            // also null.
            this.Tag = null; 
        }
        /// <summary>
        /// Constructor with Tag parameter.
        /// </summary>
        ///
        /// <param name="date">
        /// X value, date as seconds
        /// </param>
        /// <param name="open">
        /// Open.
        /// </param>
        /// <param name="close">
        /// Close.
        /// </param>
        /// <param name="high">
        /// High.
        /// </param>
        /// <param name="low">
        /// Low.
        /// </param>
        /// <param name="volume">
        /// Volume.
        /// </param>
        /// <param name="transaction">
        /// Transaction.
        /// </param>
        /// <param name="tag">
        /// Tag. Freely assignable object.
        /// </param>
        public StockSeriesData(DateTime date, double open, double close, double high, double low, ulong volume, double transaction, object tag) 
        { 
            this.Date = date;
            this.Open = open;
            this.Close = close;
            this.High = high;
            this.Low = low;
            this.Transaction = transaction;
            this.Volume = volume;
            this.Tag = tag; 
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        ///
        /// <param name="dateYear">
        /// Date X value, year part
        /// </param>
        /// <param name="dateMonth">
        /// Date, month part
        /// </param>
        /// <param name="dateDay">
        /// Date, day part
        /// </param>
        /// <param name="open">
        /// Open.
        /// </param>
        /// <param name="close">
        /// Close
        /// </param>
        /// <param name="high">
        /// High.
        /// </param>
        /// <param name="low">
        /// Low.
        /// </param>
        /// <param name="volume">
        /// Volume.
        /// </param>
        /// <param name="transaction">
        /// transaction.
        /// </param>
        public StockSeriesData(int dateYear, int dateMonth, int dateDay, double open, double close, double high, double low, ulong volume, double transaction) 
        {
            // DateTime validates the parts and throws ArgumentOutOfRangeException for an
            // impossible date. For example, 2023, 2, 30 throws before any price field is set. The
            // time of day is always midnight.
            this.Date = new DateTime(dateYear, dateMonth, dateDay);
            this.Open = open;
            this.Close = close;
            this.High = high;
            this.Low = low;
            this.Transaction = transaction;
            this.Volume = volume;
            this.Tag = null;
        }
        /// <summary>
        /// Constructor with Tag parameter.
        /// </summary>
        ///
        /// <param name="dateYear">
        /// Date X value, year part
        /// </param>
        /// <param name="dateMonth">
        /// Date, month part
        /// </param>
        /// <param name="dateDay">
        /// Date, day part
        /// </param>
        /// <param name="open">
        /// Open.
        /// </param>
        /// <param name="close">
        /// Close
        /// </param>
        /// <param name="high">
        /// High.        
        /// </param>
        /// <param name="low">
        /// Low.
        /// </param>
        /// <param name="transaction">
        /// Transaction
        /// </param>
        /// <param name="volume">
        /// Volume.
        /// </param>
        /// <param name="tag">
        /// Tag. Freely assignable object.
        /// </param>
        public StockSeriesData(int dateYear, int dateMonth, int dateDay, double open, double close, double high, double low, ulong volume, double transaction, object tag) 
        { 
            // Same validation as the untagged overload. An invalid year, month or day throws
            // before Tag is stored.
            this.Date = new DateTime(dateYear, dateMonth, dateDay);
            this.Open = open;
            this.Close = close;
            this.High = high;
            this.Low = low;
            this.Transaction = transaction;
            this.Volume = volume;
            this.Tag = tag;
        }

        /// <summary>
        /// Two records are equal when their calendar day and every value field match. The time of
        /// day and DateTime.Kind of Date are ignored. So 10:00 and 15:30 on the same day compare
        /// equal if prices, volume and tag agree. Prices use exact double equality. A NaN in any
        /// price makes a record unequal even to a copy of itself, and 0.1+0.2 is not equal to 0.3.
        /// Any object that is not a boxed StockSeriesData, including null, returns false.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (!(obj is StockSeriesData))
                return false;
            StockSeriesData other = (StockSeriesData)obj;
            // Tag is compared with the object operator, which is reference equality. Two separate
            // but identical strings or boxed numbers count as different tags, while sharing one
            // instance counts as the same. Volume is compared as an unsigned integer, so it is
            // exact.
            return other.Close == this.Close &&
                other.Date.Day == this.Date.Day &&
                other.Date.Month == this.Date.Month &&
                other.Date.Year == this.Date.Year &&
                other.High == this.High &&
                other.Low == this.Low &&
                other.Open == this.Open &&
                other.Tag == this.Tag &&
                other.Transaction == this.Transaction &&
                other.Volume == this.Volume;

        }

        /// <summary>
        /// Hash based on the calendar day and volume, consistent with Equals.
        /// </summary>
        public override int GetHashCode()
        {
            return this.Date.Date.GetHashCode() ^ this.Volume.GetHashCode();
        }

        /// <summary>
        /// Every record yields the same empty text. None of the date, price or volume fields appear
        /// in the result.
        /// </summary>
        public override string ToString()
        {
            return "";
        }

    }
}
