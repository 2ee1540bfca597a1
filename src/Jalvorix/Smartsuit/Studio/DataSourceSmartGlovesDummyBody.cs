/*
 * Registers a Studio/Sources asset-menu entry that creates a StudioDataSource asset typed to
 * SmartGlovesDummyBody.
 */
using UnityEngine;
using UnityEngine.Events;

namespace Jalvorix.Smartsuit.Studio
{
    [CreateAssetMenu(fileName = "SmartGlovesDummyBody.Asset", menuName = "Studio/Sources/SmartGlovesDummyBody data", order = 3)]
    public class DataSourceSmartGlovesDummyBody : StudioDataSource<SmartGlovesDummyBody> {}
}
