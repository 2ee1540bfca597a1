/*
 * Mirrors the valuable list of the nearest parent provider of a configured object into a data
 * source that is created on first use. The provider is found once through the timed parent search
 * and then cached. RefreshChangeableDataSource adds list items that are missing from the source,
 * then removes source items that are no longer in the list. For example, list [a, b] and source
 * [b, c] become [b, c, a] and then [b, a]. ForceNotify is the only path that raises this object's
 * own OnDataChange.
 */
using System;
using System.Collections.Generic;
using Jalvorix.Smartsuit;
using Jalvorix.Smartsuit.Studio;
using Sirenix.OdinInspector;
using Studio.Scripts.Definitions.Performance;
using UnityEngine;

namespace Studio.Scripts.Definitions.Generics
{
	[Serializable]
	public class DataSourceProviderFromParentListGeneric : IChangeableDataSourceGeneric, IRefreshChangeableDataSource
	{
		[SerializeField, Required] private GameObject _providerOrChildren;
		private StudioDataSource<IValuable> _source;

		private IHaveValuableList _listProvider;
		/// <summary>
		/// The ??= caches only a non-null result, so if no parent has the component, every access
		/// searches again and returns null.
		/// </summary>
		private IHaveValuableList ListProvider => _listProvider ??= _providerOrChildren.GetComponentInParentPerformance<IHaveValuableList>();

		private StudioDataSource<IValuable> TheSource
		{
			get
			{
				if (_source == null)
					_source = ScriptableObject.CreateInstance<StudioDataSourceValuable>();
                
				return _source;
			}
		}

		public IChangeableDataSourceGeneric Source => TheSource;
		public virtual IReadOnlyList<IValuable> DataList => Source.DataListGeneric;

		public event OnChangeableDataSourceChanged OnDataChange;
		protected void TriggerDataChange() => OnDataChange?.Invoke();
		public void RegisterOnChange(OnChangeableDataSourceChanged callback) => OnDataChange += callback;
		public void UnregisterOnChange(OnChangeableDataSourceChanged callback) => OnDataChange -= callback;

		public IReadOnlyList<IValuable> DataListGeneric => DataList;

		public Type GetDataType() => ListProvider.ValuableListType;

		public void ForceNotify() => TriggerDataChange();

		public void RefreshChangeableDataSource()
		{
			foreach (var valuable in ListProvider.ValuableList)
				if (!TheSource.Contains(valuable))
					TheSource.Add(valuable);

			// Removals are collected here and applied after the loop, so TheSource.Data is not
			// changed while it is being enumerated.
			var removableElements = new List<IValuable>();

			foreach (var valuable in TheSource.Data)
				if (!ListProvider.ValuableList.Contains(valuable))
					removableElements.Add(valuable);
			
			removableElements.ForeachAct(TheSource.Remove);
		}
	}
}
