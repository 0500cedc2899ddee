/*
 * Exception carrying an integer error code with its message; only the errorCode constructor sets
 * it, so the others leave it zero.
 */
using System.Windows;


class RelativeException : System.Exception
{

    int mCode;
    public RelativeException()
    {
    }
    public RelativeException(string message)
    : base(message)
    {
    }
    public RelativeException(System.Runtime.Serialization.SerializationInfo message, System.Runtime.Serialization.StreamingContext context)
    : base(message, context)
    {
    }
    public RelativeException(string message, System.Exception inner)
    : base(message, inner)
    {
    }
    public RelativeException(string message, int errorCode, System.Exception inner = null)
    : base(message, inner)
    {
        mCode = errorCode;
    }

    public int ErrorCode
    {
        get
        {
            return mCode;
        }

        // Internal setter: only code in the same assembly can change the code after construction.
        internal set
        {
            mCode = value;
        }
    }
}
