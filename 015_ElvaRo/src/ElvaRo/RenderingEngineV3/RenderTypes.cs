/*
 * Holds the small value types that the V3 rendering engine passes around. There are two 16-byte
 * vertex layouts, each pairing a position with either a color or a scalar value, and an interface
 * that exposes that position generically. There is also an exception that records an engine
 * message type and a time stamp, and a pair of a name with a string list. Both vertex structs
 * implement the position property explicitly, so generic code reaches pos through IRenderStruct
 * while direct users work with the public field.
 */
using ElvaRo.RenderingDefinitions;
using ElvaRo.WPF.Charting;
using System;
using System.ComponentModel;
using SharpDX;
using SharpDX.Mathematics.Interop;
using Point = System.Windows.Point;

namespace ElvaRo.RenderingEngineV3
{
    // 4 byte array
    internal struct DVertexStruct : IRenderStruct
    {
        /// <summary>
        /// Matches the field layout: a Vector3 is three 4-byte floats (12 bytes), and the 4-byte
        /// Color brings each vertex to 16 bytes.
        /// </summary>
        public const int rByteSize = 16;

        public Vector3 pos;
        public int Color;

        public DVertexStruct(float x, float y, float z, int color)
        {
            pos.X = x;
            pos.Y = y;
            pos.Z = z;
            Color = color;
        }
        public DVertexStruct(Vector3 v3, int color)
        {
            pos = v3;
            Color = color;
        }

        /// <summary>
        /// Explicit implementation, so the property is reachable only through an IRenderStruct
        /// reference. On a boxed copy, setting it changes the box, not the original struct.
        /// </summary>
        Vector3 IRenderStruct.verPos { get { return pos; } set { pos = value; } }

    }

    // 4 byte array
    internal struct SVertexStruct : IRenderStruct
    {
        /// <summary>
        /// Also 16 bytes: the 12-byte Vector3 position plus the 4-byte float Value.
        /// </summary>
        public const int rByteSize = 16;

        public Vector3 pos;
        /// <summary>
        /// Per-vertex scalar held where DVertexStruct holds its color.
        /// </summary>
        public float Value;

        public SVertexStruct(float x, float y, float z, float val)
        {
            pos.X = x;
            pos.Y = y;
            pos.Z = z;
            Value = val;
        }
        /// <summary>
        /// The int argument is widened to float when it is assigned to Value.
        /// </summary>
        public SVertexStruct(Vector3 v3, int val)
        {
            pos = v3;
            Value = val;
        }

        Vector3 IRenderStruct.verPos { get { return pos; } set { pos = value; } }

    }

    /// <summary>
    /// Represents a generic render struct..
    /// </summary>
    public interface IRenderStruct
    {
        /// <summary>
        /// Lets generic code read and replace a vertex position without knowing the concrete
        /// struct.
        /// </summary>
        Vector3 verPos { get; set; }
    }

    /// <summary>
    /// Records which engine message type occurred, its readable label, free-text details, when it
    /// happened and the wrapped exception. Each field is mirrored by a public property that carries
    /// a Description attribute.
    /// </summary>
    internal class RenderingEngineException : Exception
    {
        internal DateTime engineExceptionTimeStamp;
        internal EngineMessageType engineExceptionType;
        internal string engineExceptionTypeLabel;
        internal string engineExceptionDetails;
        internal Exception engineExceptionSource;

        /// <summary>Time stamp of exception.</summary>        
        [Description("Time stamp of exception.")]
        public DateTime getTimeStamp { get { return engineExceptionTimeStamp; } set { engineExceptionTimeStamp = value; } }
        /// <summary>Engine message type.</summary>        
        [Description("Engine message type.")]
        public EngineMessageType getEngineExceptionType { get { return engineExceptionType; } set { engineExceptionType = value; } }
        /// <summary>Error description.</summary>        
        [Description("Error description.")]
        public string getEngineExceptionType_Label { get { return engineExceptionTypeLabel; } set { engineExceptionTypeLabel = value; } }
        /// <summary>Error details.</summary>        
        [Description("Error details.")]
        public string getEngineExceptionDetails { get { return engineExceptionDetails; } set { engineExceptionDetails = value; } }
        /// <summary>Source exception of the this EngineException.</summary>        
        [Description("Source exception of the this EngineException.")]
        public Exception getEngineExceptionSource { get { return engineExceptionSource; } set { engineExceptionSource = value; } }

        /// <summary>
        /// The parameterless form stamps the current local time, marks the type Unknown and leaves
        /// details empty with no source exception.
        /// </summary>
        public RenderingEngineException() :
            base()
        {
            engineExceptionTimeStamp = DateTime.Now;
            engineExceptionType = EngineMessageType.Unknown;
            engineExceptionTypeLabel = DataTools.GetEnumDescription(EngineMessageType.Unknown);
            engineExceptionDetails = "";
        }
        /// <summary>
        /// The base Message is the type's enum description, then "; ", then details.
        /// sourceException goes both to the base InnerException and to engineExceptionSource.
        /// </summary>
        public RenderingEngineException(EngineMessageType msgType, string details, DateTime timeStamp, Exception sourceException = null) :
            base(DataTools.GetEnumDescription(msgType) + "; " + details, sourceException)
        {
            engineExceptionType = msgType;
            engineExceptionDetails = details;
            engineExceptionTimeStamp = timeStamp;
            engineExceptionSource = sourceException;

            // The label is derived from msgType here, so it always agrees with the type passed in.
            engineExceptionTypeLabel = DataTools.GetEnumDescription(msgType);
        }
    }

    /// <summary>A name with an associated list of strings.</summary>
    internal struct NamedStringArray
    {
        public string name;
        public string[] values;

        /// <summary>
        /// Keeps the array reference as given, so later changes to the caller's array show through
        /// values.
        /// </summary>
        public NamedStringArray(string name, string[] values)
        {
            this.name = name;
            this.values = values;
        }
    }
}
