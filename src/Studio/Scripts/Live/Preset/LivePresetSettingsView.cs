/*
 * Enumerates the live preset settings views; values count up from zero in declared order.
 */
namespace Studio.Scripts.Live.Preset {
	public enum LivePresetSettingsView {
		LEGACY,
		DEFAULT,
		MOBU,
		JACK,
		GENERIC,
		LEGACY_SUIT,
		BLENDER,
		JSONv3,
		JSONv3_LZ4
	}
}
