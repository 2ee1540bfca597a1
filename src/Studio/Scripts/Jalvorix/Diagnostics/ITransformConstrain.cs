/*
 * A contract for components that recompute their own transform when asked.
 */
namespace Studio.Scripts.Jalvorix.Diagnostics {
	public interface ITransformConstrain {
		void UpdateTransform();
	}
}
