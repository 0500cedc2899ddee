/*
 * Interface exposing only a read-only Guid Id.
 */
using System;

namespace CyreNia.Model
{
    public interface IMemento
    {
        Guid Id { get; }
    }
}
