/*
 * Declares a Unity asset type, made from the Studio/Motion Library/Sources/Character create menu,
 * that specializes StudioDataSource for MotionLibraryCharacter and adds no members of its own.
 */
using System;
using Newtonsoft.Json;
using Jalvorix.MotionLibrary.DataSources;
using Jalvorix.Smartsuit;
using Jalvorix.Smartsuit.Studio;
using UnityEngine;

namespace Jalvorix.MotionLibrary.DataSources {
	[System.Serializable]
	[CreateAssetMenu(order=100, fileName = "MotionLibraryCharacterDataSource.asset", menuName = "Studio/Motion Library/Sources/Character")]
	internal class MotionLibraryCharacterDataSource : StudioDataSource<MotionLibraryCharacter> {
	}
}
