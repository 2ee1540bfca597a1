/*
 * Wraps a hierarchy element so it can also serve as a valuable and as a drag control, forwarding
 * every member to the wrapped element. The wrapper holds no state besides that element. Setting
 * Parent writes through to the wrapped element, and added or removed children go to its list. With
 * a null element, every forwarding member throws.
 */
using Jalvorix.Smartsuit;
using Studio.Scripts.Definitions.DataSourceProvider;
using UnityEngine;

namespace Studio.Scripts.Definitions.Valuables
{
	public class RowElementWrapper : IHierarchyElement, IValuable, IControlDrag
	{
		public IHierarchyElement Element { get; }

		public RowElementWrapper(IHierarchyElement inElement)
		{
			Element = inElement;
		}

		public string AsValue() => Element.AsValue();
		public IHierarchyElement Parent { get => Element.Parent; set => Element.Parent = value; }
		public HierarchyDataSource Children => Element.Children;
		public string ElementName => Element.ElementName;

		public void AddChild(IHierarchyElement element) => Element.AddChild(element);

		public void RemoveChild(IHierarchyElement element) => Element.RemoveChild(element);

		public void ClearChildren() => Element.ClearChildren();

		public bool AcceptsChild(IHierarchyElement element) => Element.AcceptsChild(element);

		public bool CanBeChild => Element.CanBeChild;
		public Color ElementColor => Element.ElementColor;
		public string ElementUid => Element.ElementUid;
		public bool IsDraggable => Element.IsDraggable;
	}
}
