/*
 * Interface for objects exposing a read-only Guid Id and a Name.
 */
using System;

namespace CyreNia.Model
{
    public interface IModel
    {
        Guid Id { get; }
        string Name { get; }
    }
}
