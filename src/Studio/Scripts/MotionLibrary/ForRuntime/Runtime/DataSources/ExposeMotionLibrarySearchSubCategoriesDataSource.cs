/*
 * Builds a list of subcategory strings from the SearchCategory entries of another exposed
 * categories source. It exposes that list as this component's online source and rebuilds it
 * whenever the categories source reports a change.
 */
using Jalvorix.Smartsuit.Studio;
using Jalvorix.MotionLibrary;
using Sirenix.OdinInspector;
using Studio.Scripts.Definitions.Generics;
using UnityEngine;

namespace Studio.Scripts.MotionLibrary.ForRuntime.Runtime.DataSources
{
    internal class ExposeMotionLibrarySearchSubCategoriesDataSource : ExposeDataSourceBase<StringValuable>
    {
        /// <summary>
        /// The string store is created before the change handler is registered and before the first
        /// update, because UpdateDataSource writes into it.
        /// </summary>
        protected override void Start() {
            base.Start();
            this._subcategories = ScriptableObject.CreateInstance<StudioStringData>();
            this._categoriesSource.OnlineSource.RegisterOnChange(this.UpdateDataSource);
            this.UpdateDataSource();
        }

        /// <summary>
        /// Unregisters from the same categories source used in Start, so the destroyed component is
        /// no longer called back.
        /// </summary>
        protected override void OnDestroy() {
            base.OnDestroy();
            this._categoriesSource.OnlineSource.UnregisterOnChange(this.UpdateDataSource);
        }

        /// <summary>
        /// Only adds entries: AddIfNotExist skips strings that are already present, and nothing is
        /// ever removed. A category that appears twice therefore adds its subcategories once.
        /// </summary>
        protected override void UpdateDataSource() {
            foreach (var item in this._categoriesSource.OnlineSource.DataListGeneric) {
                if (item is SearchCategory category) {
                    foreach (var subCategory in category.SubCategories) {
                        this._subcategories.AddIfNotExist(new StringValuable {value = subCategory});
                    }
                }
            }

            base.UpdateDataSource();
        }

        private void LateUpdate() { }

        [SerializeField]
        private ExposeMotionLibrarySearchCategoriesDataSource _categoriesSource;

        private StudioStringData _subcategories;

        /// <summary>
        /// Points at the built subcategory store rather than the categories source.
        /// </summary>
        internal override IChangeableDataSourceGeneric OnlineSource { get => this._subcategories; }
    }
}
