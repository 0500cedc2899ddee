/*
 * Represents one motion axis as a serializable, observable model object. It holds configuration
 * such as name, properties, homing parameters and run-to speed and acceleration, plus runtime
 * state from an attached MotorConnection. Construction and Initialize subscribe the instance to
 * connection-change messages, and Unload removes that subscription, so each created axis should be
 * unloaded when discarded. Status bit flags are turned into a display color and text.
 * AxisRunToPosition scales the target values by the axis position multiple into integer motor
 * units and writes them to the motor as a command string.
 */
using CoolMuscle.Communication;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Messaging;
using CyreNia.Localization;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Runtime.Serialization;
using System.Windows;
using System.Windows.Media;
using Xceed.Wpf.Toolkit.PropertyGrid.Attributes;

namespace CyreNia.Model
{
  /// <summary>
  /// The contract name and the short member names below are what saved data is matched against, so
  /// renaming them would stop existing files from loading.
  /// </summary>
  [DataContract(Name = "CyreNiaAxisV1", Namespace = "")]
  [LocalizedCategoryOrder("CategoryProperties", 10)]
  [LocalizedCategoryOrder("CategoryConnection", 20)]
  public class Axis : ObservableObject, IModel, IEquatable<Axis>
  {
    #region constants
    private const double DefaultTargetAcceleration = 1.0d;
    private const double DefaultTargetSpeed = 1.0d;
    private const int DefaultPositionDecimalPoints = 4;
    /// <summary>
    /// Status is a bit mask: several of these flags can be set at once, and StatusColorFor and
    /// StatusTextFor test each of them independently.
    /// </summary>
    private const int StatusPositionError = 0x1;
    private const int StatusOverspeed = 0x2;
    private const int StatusOverload = 0x4;
    private const int StatusInPosition = 0x8;
    private const int StatusDisabled = 0x10;
    #endregion

    [DataMember(Name = "ap", IsRequired = true)]
    private AxisProperties axisProperties = null;

    [DataMember(Name = "ahp", IsRequired = false)]
    private AxisHomingParameters axisHomingParameters = null;

    [DataMember(IsRequired = true)]
    private Guid id;
    /// <summary>
    /// Fields without DataMember (motor, status, position) are runtime-only and are not written to
    /// saved data.
    /// </summary>
    private MotorConnection motor;
    [DataMember(IsRequired = true)]
    private string name;
    [DataMember(IsRequired = true)]
    private int number;
    [DataMember]
    private string serialNo;

    /// <summary>
    /// A status of -1 means no status is known; the Status getter also reports -1 whenever the
    /// motor is not connected.
    /// </summary>
    private int status = -1;
    private double position;
    [DataMember]
    private double targetacceleration = DefaultTargetAcceleration;
    [DataMember]
    private double targetspeed = DefaultTargetSpeed;
    [DataMember]
    private System.Windows.Media.Color color = System.Windows.Media.Color.FromRgb(128, 128, 128);
    [DataMember]
    private int positionDecimalPoints = DefaultPositionDecimalPoints;

    /// <summary>
    /// The copy gets a new Id, number 1 and a derived name, so it compares unequal to its source; a
    /// null source yields a fresh axis with a unique generated name.
    /// </summary>
    public Axis (Axis source)
      : this (CopyName (source), 1, (source == null ? null : source.AxisProperties))
    {
      if (source == null)
      {
        return;
      }

      // The homing parameters are rebuilt from the source's and then pointed at this axis's own
      // AxisProperties instead of the source's.
      this.AxisHomingParameters = new AxisHomingParameters (source.AxisHomingParameters, null);
      this.AxisHomingParameters.AxisProperties = this.AxisProperties;
      this.TargetSpeed = source.TargetSpeed;
      this.TargetAcceleration = source.TargetAcceleration;
      this.PositionDecimalPoints = source.PositionDecimalPoints;
    }

    private static string CopyName (Axis source)
    {
      return (source != null ? Utilities.GetCopyAxisName (source.Name) : Utilities.GetUniqueAxisName ());
    }

    /// <summary>
    /// Returns true as soon as any setting differs from its default. That includes a serial number,
    /// properties unlike ones built from projectDefaults, homing unlike defaults built from the
    /// current properties, or run-to or decimal values that differ. Speed and acceleration are
    /// compared approximately through Utilities.AboutEqual because they are doubles.
    /// </summary>
    public bool IsConfigured (AxisProperties projectDefaults)
    {
      if (!String.IsNullOrWhiteSpace (this.SerialNo)) { return true; }
      if (!this.AxisProperties.Equals (new AxisProperties (projectDefaults))) { return true; }
      if (!this.AxisHomingParameters.Equals (new AxisHomingParameters (null, this.AxisProperties))) { return true; }
      if (!Utilities.AboutEqual (this.TargetSpeed, Axis.DefaultTargetSpeed)) { return true; }
      if (!Utilities.AboutEqual (this.TargetAcceleration, Axis.DefaultTargetAcceleration)) { return true; }
      if (this.PositionDecimalPoints != Axis.DefaultPositionDecimalPoints) { return true; }
      return false;
    }

    /// <summary>
    /// Constructor with axisProperties set - Name defaults to null and number will be set to the default
    /// </summary>
    /// <param name="axisProperties"></param>
    public Axis (AxisProperties axisProperties) : this (null, 1, axisProperties)
    {
    }

    public Axis (string name, AxisProperties axisProperties) : this (name, 1, axisProperties)
    {
    }

    /// <summary>
    /// A blank or whitespace name is stored as String.Empty rather than null. Initialize is called
    /// here, so every constructed axis registers with the messenger.
    /// </summary>
    public Axis (string name = null, int number = 1, AxisProperties axisProperties = null)
    {
      this.id = Guid.NewGuid ();
      this.name = (!String.IsNullOrWhiteSpace (name) ? name : String.Empty);
      this.number = number;
      this.axisProperties = new AxisProperties (axisProperties);
      this.axisHomingParameters = new AxisHomingParameters (null, this.AxisProperties);
      this.Initialize ();
      this.serialNo = null;
      this.motor = null;
      this.position = 0.0d;
      this.status = -1;

      // Random bytes are drawn until the channel sum exceeds 256, which rejects very dark colors.
      // For example, (100, 100, 56) sums to 256 and is redrawn, while (100, 100, 57) is accepted.
      Random rnd = new Random ();
      byte[] rgb = new byte[3];
      do
      {
        rnd.NextBytes (rgb);
      } while (rgb[0] + rgb[1] + rgb[2] <= 256);
      this.Color = System.Windows.Media.Color.FromRgb (rgb[0], rgb[1], rgb[2]);
    }

    #region Axis Properties
    [Browsable (false)]
    [ReadOnly (true)]
    [LocalizedCategory ("CategoryProperties")]
    [PropertyOrder (20)]
    [LocalizedDisplay ("AxisPropertyNumberDisplay")]
    [LocalizedDescription ("AxisPropertyNumberDescription")]
    public int Number
    {
      get
      {
        return this.number;
      }
      private set
      {
        Set (() => this.Number, ref this.number, value);
      }
    }

    [ReadOnly (true)]
    [LocalizedCategory ("CategoryProperties")]
    [PropertyOrder (11)]
    [LocalizedDisplay ("AxisPropertyStatusDisplay")]
    [LocalizedDescription ("AxisPropertyStatusDescription")]
    public int Status
    {
      get
      {
        return (IsConnected ? this.status : -1);
      }
      set
      {
        // StatusColor and StatusText are computed from Status, so change notifications for them
        // are raised by hand.
        Set (() => this.Status, ref this.status, value);
        RaisePropertyChanged (() => this.StatusColor);
        RaisePropertyChanged (() => this.StatusText);
      }
    }

    [Browsable (false)]
    public System.Windows.Media.Color StatusColor
    {
      get { return StatusColorFor(this.Status); }
    }

    [Browsable (false)]
    public string StatusText
    {
      get { return StatusTextFor(this.Status); }
    }

    /// <summary>
    /// Checks run in priority order: not connected gives gray, any error bit gives red, then
    /// disabled gives yellow, in position gives green, and anything else gives green-yellow. For
    /// example, 0x8 | 0x2 = 10 is red, because the overspeed bit wins over in position.
    /// </summary>
    public static System.Windows.Media.Color StatusColorFor (int s)
    {
      System.Drawing.Color c;
      if (s < 0)
      {
        c = System.Drawing.Color.Gray;
      }
      else if ((s & (StatusPositionError | StatusOverspeed | StatusOverload)) != 0)
      {
        c = System.Drawing.Color.Red;
      }
      else if ((s & StatusDisabled) != 0)
      {
        c = System.Drawing.Color.Yellow;
      }
      else if ((s & StatusInPosition) != 0)
      {
        c = System.Drawing.Color.Green;
      }
      else
      {
        c = System.Drawing.Color.GreenYellow;
      }
      return System.Windows.Media.Color.FromArgb (c.A, c.R, c.G, c.B);
    }

    /// <summary>
    /// Zero is reported as moving. Otherwise each known bit adds its text, so 0x9 gives the
    /// position-error and in-position texts joined by a comma. A value with only unknown bits, such
    /// as 0x20, falls back to the unknown format with the number inserted.
    /// </summary>
    public static string StatusTextFor (int s)
    {
      if (s < 0)
      {
        return UIStrings.AxisStatusNotConnected;
      }
      if (s == 0)
      {
        return UIStrings.AxisStatusMoving;
      }
      List<string> l = new List<string> ();
      if ((s & StatusPositionError) != 0)
      {
        l.Add (UIStrings.AxisStatusPositionError);
      }
      if ((s & StatusOverspeed) != 0)
      {
        l.Add (UIStrings.AxisStatusOverspeed);
      }
      if ((s & StatusOverload) != 0)
      {
        l.Add (UIStrings.AxisStatusOverload);
      }
      if ((s & StatusInPosition) != 0)
      {
        l.Add (UIStrings.AxisStatusInPosition);
      }
      if ((s & StatusDisabled) != 0)
      {
        l.Add (UIStrings.AxisStatusDisabled);
      }
      if (l.Count == 0)
      {
        return String.Format (UIStrings.AxisStatusUnknown, s);
      }
      return String.Join (", ", l);
    }

    [ReadOnly (true)]
    [LocalizedCategory ("CategoryProperties")]
    [PropertyOrder (12)]
    [LocalizedDisplay ("AxisPropertyPositionDisplay")]
    [LocalizedDescription ("AxisPropertyPositionDescription")]
    public double Position
    {
      get
      {
        // ROUND to correct decimals as we always display this rounded but calculations must be correct otherwise set/reset axis position value does not work consistently.
        return Math.Round(this.position, this.positionDecimalPoints);
      }
      set
      {
        // The incoming value is divided by PositionMultiple before storing. With a multiple of
        // 1000, setting 12345 stores 12.345. The extra name list carries PositionText, which is
        // derived from this value.
        Set (ref this.position, value / this.AxisProperties.PositionMultiple, new string[] { "PositionText" }, "Position");
      }
    }

    [Browsable(false)]
    public string PositionDecimalsExample
    {
      get
      {
        // A fixed sample shows the effect of the chosen decimal count; with 2 decimals it formats
        // as 0.99 in the current culture.
        double sample = 0.987654;
        return sample.ToString ("F" + this.positionDecimalPoints.ToString (), CultureInfo.CurrentCulture);
      }
    }

    [Browsable (false)]
    public string PositionText
    {
      get
      {
        return this.Position.ToString ("F" + this.positionDecimalPoints.ToString(), CultureInfo.CurrentCulture);
      }
    }

    [Browsable (false)]
    public int PositionDecimalPoints
    {
      get
      {
        return this.positionDecimalPoints;
      }
      set
      {
        // Negative counts are clamped to 0. Math.Round, used by the Position getter, accepts only
        // 0 to 15 digits.
        if (value < 0)
        {
          value = 0;
        }
        Set ( () => this.PositionDecimalPoints, ref this.positionDecimalPoints, value);
        // Position, PositionText and PositionDecimalsExample all depend on the decimal count, so
        // each is re-announced after it changes.
        RaisePropertyChanged(() => this.Position);
        RaisePropertyChanged(() => this.PositionText);
        RaisePropertyChanged (() => this.PositionDecimalsExample);
      }
    }    

    [LocalizedCategory ("CategoryProperties")]
    [PropertyOrder (13)]
    [LocalizedDisplay ("AxisPropertyEnabledDisplay")]
    [LocalizedDescription ("AxisPropertyEnabledDescription")]
    public bool MotorEnabled
    {
      get
      {
        return (this.motor != null && this.motor.IsEnabled);
      }
      set
      {
        // With no motor attached, the setter does nothing and raises no notification; the getter
        // then reports false.
        if (this.motor == null)
        {
          return;
        }
        this.motor.IsEnabled = value;
        this.RaisePropertyChanged (() => this.MotorEnabled);
      }
    }

    [ReadOnly (true)]
    [LocalizedCategory ("CategoryProperties")]
    [PropertyOrder (20)]
    [LocalizedDisplay ("AxisHomingParametersDisplay")]
    [LocalizedDescription ("AxisHomingParametersDescription")]
    [ExpandableObject ()]
    public AxisHomingParameters AxisHomingParameters
    {
      get
      {
        return this.axisHomingParameters;
      }
      set
      {
        // Null is replaced with a new default instance, so the property never holds null once
        // assigned through this setter.
        if (value == null)
        {
          value = new AxisHomingParameters (null, null);
        }
        Set (() => this.AxisHomingParameters, ref this.axisHomingParameters, value);
      }
    }

    [ReadOnly (true)]
    [LocalizedCategory ("CategoryProperties")]
    [PropertyOrder (30)]
    [LocalizedDisplay ("AxisPropertiesDisplay")]
    [LocalizedDescription ("AxisPropertiesDescription")]
    [ExpandableObject ()]
    public AxisProperties AxisProperties
    {
      get
      {
        return this.axisProperties;
      }
      set
      {
        // Null is replaced with a default AxisProperties, because other members such as Position
        // and AxisRunToPosition read PositionMultiple from it without a null check.
        if (value == null)
        {
          value = new AxisProperties (null);
        }
        Set (() => this.AxisProperties, ref this.axisProperties, value);
      }
    }

    [ReadOnly (false)]
    [LocalizedCategory ("CategoryConnection")]
    [PropertyOrder (10)]
    [LocalizedDisplay ("AxisPropertySerialNoDisplay")]
    [LocalizedDescription ("AxisPropertySerialNoDescription")]
    public string SerialNo
    {
      get
      {
        return this.serialNo;
      }
      set
      {
        // The extra name list carries HasConnectionInfo, which is derived from the serial number.
        Set (ref this.serialNo, value, new string[] { "HasConnectionInfo" }, "SerialNo");
      }
    }

    [LocalizedCategory ("CategoryConnection")]
    [PropertyOrder (20)]
    [LocalizedDisplay ("AxisPropertyHasConnectionInfoDisplay")]
    [LocalizedDescription ("AxisPropertyHasConnectionInfoDescription")]
    public bool HasConnectionInfo
    {
      get
      {
        return (!String.IsNullOrWhiteSpace (this.serialNo));
      }
    }

    [LocalizedCategory ("CategoryConnection")]
    [PropertyOrder (30)]
    [LocalizedDisplay ("AxisPropertyIsConnectedDisplay")]
    [LocalizedDescription ("AxisPropertyIsConnectedDescription")]
    public bool IsConnected
    {
      get
      {
        return (this != null && this.motor != null && this.motor.isConnected);
      }
      set { }
    }

    [Browsable (false)]
    public MotorConnection Motor
    {
      get
      {
        return this.motor;
      }
      set
      {
        // The extra name list carries IsConnected, which is derived from the motor reference.
        Set (ref this.motor, value, new string[] { "IsConnected" }, "Motor");
      }
    }

    [Browsable (false)]
    public Guid Id
    {
      get
      {
        return this.id;
      }
      private set
      {
        this.id = value;
      }
    }

    [LocalizedCategory ("CategoryProperties")]
    [PropertyOrder (10)]
    [LocalizedDisplay ("AxisPropertyNameDisplay")]
    [LocalizedDescription ("AxisPropertyNameDescription")]
    public string Name
    {
      get
      {
        return this.name;
      }
      set
      {
        Set (() => this.Name, ref this.name, value);
      }
    }

    [LocalizedCategory ("CategoryProperties")]
    [PropertyOrder (20)]
    [LocalizedDisplay ("AxisPropertyColorDisplay")]
    [LocalizedDescription ("AxisPropertyNameDescription")]
    public System.Windows.Media.Color Color
    {
      get
      {
        return this.color;
      }
      set
      {
        Set (() => this.Color, ref this.color, value);
      }
    }

    [Category ("Run To Parameters")]
    [DisplayName ("Speed")]
    [System.ComponentModel.Description ("The speed used to run to the cursor position")]
    public double TargetSpeed
    {
      get
      {
        return this.targetspeed;
      }
      set
      {
        Set (() => this.TargetSpeed, ref this.targetspeed, value);
      }
    }


    [Category ("Run To Parameters")]
    [DisplayName ("Acceleration")]
    [System.ComponentModel.Description ("The acceleration used to run to the cursor position")]
    public double TargetAcceleration
    {
      get
      {
        return this.targetacceleration;
      }
      set
      {
        Set (() => this.TargetAcceleration, ref this.targetacceleration, value);
      }
    }

    [Browsable (false)]
    public Guid ProfileID { get; set; }

    [Browsable (false)]
    public double TargetPosition { get; set; }
    #endregion

    /// <summary>
    /// Tolerates a null homing field, such as one left by data-contract deserialization, which does
    /// not run constructors. It then re-links the homing parameters to the current AxisProperties
    /// before subscribing to connection changes.
    /// </summary>
    public void Initialize ()
    {
      if (this.axisHomingParameters == null)
      {
        this.axisHomingParameters = new AxisHomingParameters (null, this.AxisProperties);
      }
      this.axisHomingParameters.AxisProperties = this.AxisProperties;
      Messenger.Default.Register<ConnectionsChangedMessage> (this, new Action<ConnectionsChangedMessage> (this.ConnectionsChanged));
    }

    /// <summary>
    /// A connection change can alter every connection-derived property, so all of them are
    /// re-announced even though no field changes here.
    /// </summary>
    private void ConnectionsChanged (ConnectionsChangedMessage msg)
    {
      this.RaisePropertyChanged (() => this.IsConnected);
      this.RaisePropertyChanged (() => this.HasConnectionInfo);
      this.RaisePropertyChanged (() => this.Status);
      this.RaisePropertyChanged (() => this.StatusColor);
      this.RaisePropertyChanged (() => this.StatusText);
    }

    public AxisMemento CreateMemento ()
    {
      return new AxisMemento (this);
    }

    /// <summary>
    /// Identity is the Id alone, so two axes with different names but the same Id are equal;
    /// GetHashCode uses the same Id to stay consistent.
    /// </summary>
    public bool Equals (Axis other)
    {
      if (other == null)
      {
        return false;
      }
      if (ReferenceEquals (this, other))
      {
        return true;
      }
      return this.id.Equals (other.id);
    }

    public override bool Equals (Object obj)
    {
      if (obj == null)
      {
        return false;
      }
      if (ReferenceEquals (this, obj))
      {
        return true;
      }
      // An exact type match is required, so an instance of a subclass is never equal to a plain
      // Axis here.
      if (obj.GetType () != GetType ())
      {
        return false;
      }
      return Equals ((Axis) obj);
    }

    public override int GetHashCode ()
    {
      return this.id.GetHashCode ();
    }

    public void AxisRunToPosition ()
    {
      string commands = "";
      // Target values are scaled into integer motor units. With PositionMultiple 1000,
      // TargetPosition 2.5 becomes 2500, speed 1.0 becomes 1000 / 100 = 10, and acceleration 1.0
      // becomes 1000 / 1000 = 1. Speed and acceleration use the absolute multiple, while position
      // keeps its sign. Convert.ToInt32 throws OverflowException for results outside the int
      // range.
      int Position = Convert.ToInt32 (Math.Round (this.TargetPosition * this.AxisProperties.PositionMultiple));
      int Speed = Convert.ToInt32 (Math.Round (this.TargetSpeed * Math.Abs (this.AxisProperties.PositionMultiple) / 100));
      int Acceleration = Convert.ToInt32 (Math.Round (this.TargetAcceleration * Math.Abs (this.AxisProperties.PositionMultiple) / 1000));

      // Results that round to zero are replaced with fixed fallback values, so a zero speed or
      // acceleration is never sent.
      if (Acceleration == 0) { Acceleration = 50; }
      if (Speed == 0) { Speed = 500; }

      // Position, speed and acceleration are sent first, each terminated by a carriage return,
      // followed by the final command in this sequence.
      commands = "P.1=" + Position.ToString () + "\r";
      commands += "S.1=" + Speed.ToString () + "\r";
      commands += "A.1=" + Acceleration.ToString () + "\r";
      commands += "^.1\r";

      // The command text is built even when disconnected, but it is only written while the motor
      // reports a connection; otherwise the call has no effect.
      if (this.IsConnected)
      {
        Motor.Write (commands);
        Motor.Write ("?99\r");
      }
    }

    public void Unload ()
    {
      // Removes the messenger registration made in Initialize so the messenger stops delivering
      // connection changes to this axis.
      Messenger.Default.Unregister<ConnectionsChangedMessage> (this, new Action<ConnectionsChangedMessage> (this.ConnectionsChanged));
    }
  }
}
