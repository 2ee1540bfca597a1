/*
 * ThreadedAction delegate and an owner contract exposing a GameObject and an Alive check.
 */
using UnityEngine;

namespace Jalvorix.Smartsuit.Studio.Threads {
public delegate void ThreadedAction();

public interface IThreadOwner {
    GameObject gameObject { get; }
    bool Alive();
}
}
