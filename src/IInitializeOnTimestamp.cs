/*
 * Contract for objects carrying a read-write long timestamp.
 */
using UnityEngine;

public interface IInitializeOnTimestamp
{
    long timestamp { get; set; }
}
