/*
 * Asset-creatable data source of search categories; the exposed subcategory source walks entries
 * of this category type.
 */
using Studio.Scripts.Definitions.Generics;
using Jalvorix.Smartsuit;
using Jalvorix.Smartsuit.Studio;
using Jalvorix.MotionLibrary;
using Sirenix.OdinInspector;
using UnityEngine;

namespace Studio.Scripts.MotionLibrary.ForRuntime.Runtime.DataSources
{
    [CreateAssetMenu(order = 100, fileName = "MotionLibrarySearchCategoryDataSource.asset", menuName = "Studio/Motion Library/Sources/Search categories")]
    public class MotionLibrarySearchCategoryDataSource : StudioDataSource<SearchCategory> {}
}
