/*
 * Base for components that create a BoolVariable in Awake and set it to a default value.
 * Subclasses must override CreateVariable and DefaultValue, which Awake calls, and Toggle throws
 * unless it is overridden.
 */
using System;
using UnityEngine;

namespace Studio.Scripts.Definitions.Variables.Provider
{
	public class BoolVariableProviderBase : MonoBehaviour, IProvideVariable
	{
		public BoolVariable Value { get; private set; }

		protected virtual BoolVariable CreateVariable()
		{
			throw new NotImplementedException("You need to implement Create Variable");
		}

		public virtual void Toggle()
		{
			throw new NotImplementedException("You need to implement Toggle method");
		}

		protected virtual bool DefaultValue
		{
			get { throw new NotImplementedException("You need to implement DefaultValue"); }
		}

		protected void Awake()
		{
			// Using the base type directly as a component fails here, before Value is created.
			if (GetType() == typeof(BoolVariableProviderBase))
			{
				throw new UnityException("Don't use a base variable as behaviour.");
			}

			Value = CreateVariable();
			Value.Value = DefaultValue;
		}
	}
}
