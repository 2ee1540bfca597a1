/*
 * Keeps a newly created BoolVariable equal to a StudioPassable's Pass result, set once in Awake
 * and again in every LateUpdate. Toggle does nothing.
 */
using UnityEngine;

namespace Studio.Scripts.Definitions.Variables.Provider
{
	public class BoolVariableStudioPassableProvider : BoolVariableProviderBase
	{
		[SerializeField]
		private StudioPassable _passable;

		public override void Toggle()
		{
		}

		protected override BoolVariable CreateVariable()
		{
			return ScriptableObject.CreateInstance<BoolVariable>();
		}

		protected override bool DefaultValue
		{
			get { return _passable.Pass(); }
		}

		private void LateUpdate()
		{
			// A missing passable yields false here.
			Value.Value = _passable != null && _passable.Pass();
		}
	}
}
