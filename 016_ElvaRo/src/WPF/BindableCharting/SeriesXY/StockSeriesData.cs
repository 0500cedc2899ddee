using System;
using System.Windows;
 

 
namespace ElvaRo.WPF.BindableCharting.SeriesXY
{
    /// <summary>
    /// Defines stock (also known as Hi-Lo-Open-Close) point of stock series.
    /// </summary>
    public class StockSeriesData : Freezable 
  {
 
 
 
    /// <summary>
    /// Date defaults to DateTime.MinValue, so a point built with the parameterless constructor sits
    /// at the earliest representable date until a date is assigned.
    /// </summary>
    public static readonly DependencyProperty DateProperty = DependencyProperty.Register("Date",
      typeof(DateTime), typeof(StockSeriesData), new PropertyMetadata(DateTime.MinValue));

    public static readonly DependencyProperty OpenProperty = DependencyProperty.Register("Open",
      typeof(double), typeof(StockSeriesData), new PropertyMetadata(0.0));

    public static readonly DependencyProperty CloseProperty = DependencyProperty.Register("Close",
      typeof(double), typeof(StockSeriesData), new PropertyMetadata(0.0));

    public static readonly DependencyProperty HighProperty = DependencyProperty.Register("High",
      typeof(double), typeof(StockSeriesData), new PropertyMetadata(0.0));

    public static readonly DependencyProperty LowProperty = DependencyProperty.Register("Low",
      typeof(double), typeof(StockSeriesData), new PropertyMetadata(0.0));

    public static readonly DependencyProperty TransactionProperty = DependencyProperty.Register("Transaction",
      typeof(double), typeof(StockSeriesData), new PropertyMetadata(0.0));

    /// <summary>
    /// Volume is unsigned, so a negative volume cannot be stored; the default is boxed as ulong
    /// because a boxed int would not match the registered property type.
    /// </summary>
    public static readonly DependencyProperty VolumeProperty = DependencyProperty.Register("Volume",
      typeof(ulong), typeof(StockSeriesData), new PropertyMetadata(((ulong)0)));

    /// <summary>
    /// Tag has no metadata, so its default is null.
    /// </summary>
    public static readonly DependencyProperty TagProperty = DependencyProperty.Register("Tag",
      typeof(object), typeof(StockSeriesData));



   
 
    /// <summary>
    /// Required by CreateInstanceCore, which clones and freezes through this constructor; every
    /// property keeps its registered default.
    /// </summary>
    public StockSeriesData()
    {
 
      
    }

 
 
    /// <summary>
    /// Values are stored as given; nothing checks that Low is at most High or that Open and Close
    /// lie between them.
    /// </summary>
    public StockSeriesData(DateTime date, double open, double close, double high, double low,
      ulong volume, double transaction)
    {
      Date= date;
      Open = open;
      Close = close;
      High = high;
      Low = low;
      Transaction = transaction;
      Volume = volume;
    }



    public StockSeriesData(DateTime date, double open, double close, double high, double low,
      ulong volume, double transaction, object tag)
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
    /// The DateTime constructor throws ArgumentOutOfRangeException for an invalid year, month or
    /// day, before any other property is set here except Close.
    /// </summary>
    public StockSeriesData(int dateYear, int dateMonth, int dateDay, double open, double close,
      double high, double low, ulong volume, double transaction)
    {
      Close = close;
      Date = new DateTime( dateYear, dateMonth, dateDay);
      High = high;
      Low = low;
      Open = open;
      Transaction = transaction;
      Volume = volume;
    }



    /// <summary>
    /// Same as the date-parts constructor above, plus a tag; an invalid date leaves only Close
    /// assigned when the exception is thrown.
    /// </summary>
    public StockSeriesData(int dateYear, int dateMonth, int dateDay, double open, double close,
      double high, double low, ulong volume, double transaction, object tag)
    {
      Close = close;
      Date = new DateTime(dateYear, dateMonth, dateDay); 
      High = high;
      Low = low;
      Open = open;
      Tag = tag;
      Transaction = transaction;
      Volume = volume;
    }



    /// <summary>
    /// Copy constructor.
    /// </summary>
    /// <param name="source">Source stock point.</param>
    public StockSeriesData(StockSeriesData source)
    {
      // A null source throws NullReferenceException here. Tag is copied by reference, so both
      // points share the same tag object.
      Close = source.Close;
      Date = source.Date;
      High = source.High;
      Low = source.Low;
      Open = source.Open;
      Tag = source.Tag;
      Transaction = source.Transaction;
      Volume = source.Volume;
    }



    /// <summary>
    /// Freezable needs a new instance of the concrete type for cloning; returning a base type here
    /// would make clones lose this type.
    /// </summary>
    protected override Freezable CreateInstanceCore()
    {
      return new StockSeriesData();
    }



    /// <summary>
    /// Gets or sets date (x coordinate of stock point) of point.
    /// </summary>
    /// <remarks>
    /// Although date is given to stock series points as DateTime, it's definition
    /// actually implies a whole time period. Time period can be for example one day, one minute
    /// or one hour; thus the 'DateTime' here actually describes the range of dates for which
    /// the particular stock date describes.
    /// </remarks>
    public DateTime Date
    {
      get { return (DateTime)GetValue(DateProperty); }
      set { SetValue(DateProperty, value); }
    }




    /// <summary>
    /// Gets or sets opening value for stock series point.
    /// </summary>
    /// <remarks>
    /// Opening value defines the height of opening stick which is show in the left side of
    /// stock body. Not all stock series types will show this stick.
    /// </remarks>
    public double Open
    {
      get { return (double)GetValue(OpenProperty); }
      set { SetValue(OpenProperty, value); }
    }



    /// <summary>
    /// Gets or sets closing value for stock series point.
    /// </summary>
    /// <remarks>
    /// Closing value defines the height of closing stick which is show in the right side of
    /// stock body. Not all stock series types will show this stick.
    /// </remarks>
    public double Close
    {
      get { return (double)GetValue(CloseProperty); }
      set { SetValue(CloseProperty, value); }
    }



    /// <summary>
    /// Gets or sets highest value for stock series point.
    /// </summary>
    /// <remarks>
    /// Highest value defines the height of one side of the stock series stick whereas the
    /// <see cref="Low"/> property defines the height of the other side of the stick.
    /// </remarks>
    public double High
    {
      get { return (double)GetValue(HighProperty); }
      set { SetValue(HighProperty, value); }
    }



    /// <summary>
    /// Gets or sets lowest value for stock series point.
    /// </summary>
    /// <remarks>
    /// Lowest value defines the height of one side of the stock series stick whereas the
    /// <see cref="High"/> property defines the height of the other side of the stick.
    /// </remarks>
    public double Low
    {
      get { return (double)GetValue(LowProperty); }
      set { SetValue(LowProperty, value); }
    }


 


    /// <summary>
    /// Gets or sets transaction value of the point.
    /// </summary>
    /// <include file='ManualDoc.xml' path='/Documentation/Members/StockSeriesData/__AllPropertiesRemarksBase' />
    public double Transaction
    {
      get { return (double)GetValue(TransactionProperty); }
      set { SetValue(TransactionProperty, value); }
    }



    /// <summary>
    /// Gets or sets volume value of the point.
    /// </summary>
    /// <include file='ManualDoc.xml' path='/Documentation/Members/StockSeriesData/__AllPropertiesRemarksBase' />
    public ulong Volume
    {
      get { return (ulong)GetValue(VolumeProperty); }
      set { SetValue(VolumeProperty, value); }
    }

 

    /// <summary>
    /// Gets or sets tag object for stock series point.
    /// </summary>
    /// <include file='ManualDoc.xml' path='/Documentation/Members/StockSeriesData/__AllPropertiesRemarksBase' />
    public object Tag
    {
      get { return GetValue(TagProperty); }
      set { SetValue(TagProperty, value); }
    }



  }
}
