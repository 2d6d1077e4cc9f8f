/*
 * An entity system that reports whether it is empty.
 */
using Entitas;
using Alsanor.Foundation.Json;
using UnityEngine;

namespace TorreDor
{
    public interface IHex4System : IEntitySystem
    {
        bool isEmpty { get; }
    }
}
