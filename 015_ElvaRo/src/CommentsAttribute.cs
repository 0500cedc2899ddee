/*
 * Attribute holding a run marker and a visit counter starting at one.
 */
using System;

internal class CommentsAttribute : Attribute
{
    public int HashCode;
    public int Counter = 1;

    public CommentsAttribute(int hash)
    {
        this.HashCode = hash;
    }
}
