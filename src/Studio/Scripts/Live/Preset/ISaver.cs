/*
 * Single-method contract that exposes a parameterless Save call.
 */
namespace Studio.Scripts.Live.Preset {
	public interface ISaver {
		void Save();
	}
}
