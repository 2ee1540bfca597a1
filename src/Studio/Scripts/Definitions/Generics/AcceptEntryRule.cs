/*
 * An entry rule whose answer is one serialized flag, so the inspector decides acceptance for every
 * valuable alike.
 */
using System;
using Jalvorix.Smartsuit;
using UnityEngine;

namespace Studio.Scripts.Definitions.Generics
{
	[Serializable]
	public class AcceptEntryRule : IAcceptEntryRule
	{
		[SerializeField] private bool _value;

		public bool AcceptEntry<T>(T valuable, ValuableGenericInstancer instancer) where T : IValuable
		{
			return _value;
		}
	}
}
