/*
 * Wraps a serialized data source and forwards reads of its data list and data type to it.
 * OnDataChange is this wrapper's own event, separate from the wrapped source's event. It fires
 * only through ForceNotify, and nothing here links the two events.
 */
using System;
using System.Collections.Generic;
using Jalvorix.Smartsuit;
using Jalvorix.Smartsuit.Studio;
using Sirenix.OdinInspector;
using UnityEngine;

namespace Studio.Scripts.Definitions.Generics
{
	public class DataSourceProviderGeneric : IChangeableDataSourceGeneric
	{
		[SerializeField]
		private IChangeableDataSourceGeneric _source;

		public IChangeableDataSourceGeneric Source => _source;
		public virtual IReadOnlyList<IValuable> DataList => Source.DataListGeneric;

		public event OnChangeableDataSourceChanged OnDataChange;
		protected void TriggerDataChange() => OnDataChange?.Invoke();
		public void RegisterOnChange(OnChangeableDataSourceChanged callback) => OnDataChange += callback;
		public void UnregisterOnChange(OnChangeableDataSourceChanged callback) => OnDataChange -= callback;

		public IReadOnlyList<IValuable> DataListGeneric => DataList;

		public Type GetDataType() => Source.GetDataType();
		public void ForceNotify() => TriggerDataChange();
	}
}
