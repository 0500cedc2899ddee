/*
 * Exception for failed initialisation that can also record which numbered step failed.
 */
using System;

class InvalidInitialisation : Exception
{
    private int initialisationStep;

    public InvalidInitialisation() { }
    public InvalidInitialisation(string message) : base(message) { }
    public InvalidInitialisation(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : base(info, context) { }
    public InvalidInitialisation(string message, Exception innerException) : base(message, innerException) { }
    /// <summary>
    /// Chains to the message-and-inner constructor; innerException may be omitted and stays null.
    /// </summary>
    public InvalidInitialisation(string message, int initialisationStep, Exception innerException = null) : this(message, innerException) {
        this.initialisationStep = initialisationStep;
    }

    /// <summary>
    /// Left at 0 by the other constructors; settable only within the assembly.
    /// </summary>
    public int InitialisationStep { get => initialisationStep; internal set => initialisationStep = value; }
}
