/*
 * Base for entry rules that judge a single valuable type: a valuable of that type is passed to the
 * subclass's AcceptEntryTyped, and any other valuable is rejected.
 */
using Jalvorix.Smartsuit;

namespace Studio.Scripts.Definitions.Generics
{
	public abstract class AcceptEntryRuleTyped<T> : IAcceptEntryRule where T : IValuable
	{
		protected abstract bool AcceptEntryTyped(T value);

		public bool AcceptEntry<T1>(T1 valuable, ValuableGenericInstancer instancer) where T1 : IValuable
		{
			// A null valuable fails this type test, so it is rejected.
			if (valuable is T tValue)
			{
				return AcceptEntryTyped(tValue);
			}

			return false;
		}
	}
}
