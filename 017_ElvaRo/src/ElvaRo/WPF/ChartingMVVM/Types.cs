/*
 * Declares two 16-byte vertex structs, one holding a position with a colour and one a position
 * with a depth, along with the exception and event-argument types used for engine messages. Both
 * vertex structs expose their position through iVertexPositionColor, so code can read or move a
 * vertex without knowing which struct it has. EngineException carries a message type, a time stamp
 * and details beside the usual Exception data. EngineEventArgs bundles engine message arguments
 * with an exception item and a query result.
 */
using SharpDX;
using System;
using System.ComponentModel;

namespace ElvaRo.WPF.ChartingMVVM {
    /// <summary>
    /// The fields hold 12 bytes of position followed by a 4-byte int colour, which is where
    /// sizeInBytes 16 comes from.
    /// </summary>
    internal struct Vector3f : iVertexPositionColor {
        /// <summary>
        /// Vertex coordinates in 3D space.
        /// </summary>
        public Vector3 position;
        /// <summary>
        /// ARGB color of the vertex.
        /// </summary>
        public int color;

        /// <summary>
        /// 3D vertex size within VertexPositionColor structure in bytes.
        /// </summary>
        public const int sizeInBytes = 16;

        public Vector3f(float X, float Y, float Z, int color) {
            position.X = X;
            position.Y = Y;
            position.Z = Z;
            this.color = color;
        }

        public Vector3f(Vector3 Position, int ARGB) {
            position = Position;
            color = ARGB;
        }

        /// <summary>
        /// Explicit implementation, so Position is reachable only through an iVertexPositionColor
        /// reference. Setting it through such a reference to a boxed copy changes that copy and not
        /// the original variable.
        /// </summary>
        Vector3 iVertexPositionColor.Position {
            get { return position; }
            set { position = value; }
        }
    }

    /// <summary>
    /// Same 16-byte layout as Vector3f, with a float depth in place of the int colour.
    /// </summary>
    internal struct Vector3fN : iVertexPositionColor {
        /// <summary>
        /// Vertex coordinates in 3D space.
        /// </summary>
        public Vector3 position;
        /// <summary>
        /// Depth value.
        /// </summary>
        public float depth;

        /// <summary>
        /// 3D vertex size within VertexPositionColor structure in bytes.
        /// </summary>
        public const int sizeInBytes = 16;

        public Vector3fN(float X, float Y, float Z, float depth) {
            position.X = X;
            position.Y = Y;
            position.Z = Z;
            this.depth = depth;
        }

        /// <summary>
        /// The int depth is converted to float on assignment.
        /// </summary>
        public Vector3fN(Vector3 Position, int depth) {
            position = Position;
            this.depth = depth;
        }

        Vector3 iVertexPositionColor.Position {
            get { return position; }
            set { position = value; }
        }
    }

    /// <summary>
    /// Keeps its own copies of the time, type, message, details and source exception. Message2 and
    /// InnerException1 sit beside the base Message and InnerException and do not replace them.
    /// </summary>
    internal class EngineException : Exception {
        internal DateTime _time;
        internal EngineMessageType _messageType;
        internal string _message;
        internal string _details;
        /// <summary>
        /// Source exception. If null, the parent himself is the source.
        /// </summary>
        internal Exception _innerException;

        /// <summary>
        /// DescriptionAttribute supplies the text that designers and property grids show for the
        /// property.
        /// </summary>
        [System.ComponentModel.DescriptionAttribute("Time stamp of exception.")]
        public System.DateTime Time { get { return _time; } set { _time = value; } }

        [System.ComponentModel.DescriptionAttribute("Engine message type.")]
        public ElvaRo.WPF.ChartingMVVM.EngineMessageType MessageTyp { get { return _messageType; } set { _messageType = value; } }

        [System.ComponentModel.DescriptionAttribute("Error description.")]
        public string Message2 { get { return _message; } set { _message = value; } }

        [System.ComponentModel.DescriptionAttribute("Error details.")]
        public string Details { get { return _details; } set { _details = value; } }

        [System.ComponentModel.DescriptionAttribute("Source exception of the this EngineException.")]
        public Exception InnerException1 { get { return _innerException; } set { _innerException = value; } }


        /// <summary>
        /// Stamps the current local time, marks the type Unknown, uses the name AppUtil.GetName
        /// gives for Unknown as the message and leaves the details empty. The base Exception
        /// message is left at its default.
        /// </summary>
        public EngineException() {
            _time = DateTime.Now;
            _messageType = EngineMessageType.Unknown;
            _message = RenderingEngine.Utils.AppUtil.GetName<EngineMessageType>(EngineMessageType.Unknown);
            _details = "";
        }

        /// <summary>
        /// The base message joins the type name and errMsg, while Message2 holds only the type name
        /// and Details only errMsg. Example: errMsg "timeout" gives Message "&lt;name&gt;,
        /// timeout". innerEx goes to both the base InnerException and InnerException1.
        /// </summary>
        public EngineException(EngineMessageType errType, string errMsg, DateTime time, Exception innerEx = null) : base(RenderingEngine.Utils.AppUtil.GetName<EngineMessageType>(errType) + ", " + errMsg, innerEx) {
            _messageType = errType;
            _details = errMsg;
            _time = time;
            _innerException = innerEx;
            _message = RenderingEngine.Utils.AppUtil.GetName<EngineMessageType>(errType);
        }
    }

    /// <summary>
    /// Pairs a type name with its stack lines as a plain value.
    /// </summary>
    internal struct EngineExceptionQueryResult {
        public string TypeName;
        public string[] Stack;

        public EngineExceptionQueryResult(string typeName, string[] stack) {
            TypeName = typeName;
            Stack = stack;
        }
    }

    internal struct EngineEventArgs {
        public RenderingEngine.RenderingEngineBase.EngineMessageArgs EngingeEventArgs;
        public EngineExceptionQueryResult EngingeEventArgsQueryResult;
        public RenderingEngine.IEngingeExceptionItem EngineExceptionItem;

        /// <summary>
        /// The query result starts with both TypeName and Stack null.
        /// </summary>
        public EngineEventArgs(RenderingEngine.RenderingEngineBase.EngineMessageArgs engineEventArgs, RenderingEngine.IEngingeExceptionItem engineExceptionItem) {
            EngingeEventArgs = engineEventArgs;
            EngineExceptionItem = engineExceptionItem;
            EngingeEventArgsQueryResult = new EngineExceptionQueryResult(null, null);
        }
    }
}
