using Studio.Scripts.Live.Preset;
using UnityEngine.Events;

namespace Studio.Scripts.Live.UI
{
}
