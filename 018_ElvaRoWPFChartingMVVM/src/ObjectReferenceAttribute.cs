/*
 * Runtime attribute marking an object as reached by the walk whose key is ProcessKey.
 */
using System;

/// <summary>
/// Marks an object as already visited during one tree walk.
/// </summary>
internal class ObjectReferenceAttribute : Attribute
{
    public int ProcessKey;
    public int ReferenceCount = 1;

    public ObjectReferenceAttribute(int processKey)
    {
        ProcessKey = processKey;
    }
}
