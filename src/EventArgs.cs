/*
 * Wraps one or two values as EventArgs payloads; the single-value form converts implicitly to and
 * from its value, so a handler can pass or read the bare T.
 */
using System;
using UnityEngine;

public class EventArgs<T> : EventArgs, IEquatable<T>
{
	public T value;

	public EventArgs(T value)
	{
		this.value = value;
	}

	public static implicit operator EventArgs<T>(T obj)
    {
		return new EventArgs<T>(obj);
    }

	public static implicit operator T(EventArgs<T> obj)
    {
		return obj.value;
    }

	public bool Equals(T other) => other.Equals(value);
}
public class EventArgs<T,K> : EventArgs
{
	public T value1;
	public K value2;

	public EventArgs(T value1, K value2)
	{
		this.value1 = value1;
		this.value2 = value2;
	}
}
