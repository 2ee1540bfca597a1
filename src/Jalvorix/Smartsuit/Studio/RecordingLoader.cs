/*
 * An empty MonoBehaviour with no fields, methods or behavior.
 */
using NorreNix;
using UnityEngine;

namespace Jalvorix.Smartsuit.Studio
{
	public class RecordingLoader : MonoBehaviour
	{
	}
}
