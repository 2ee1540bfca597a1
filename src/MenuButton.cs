/*
 * Recolors a Selectable's child graphics to match button state, working from each graphic's color
 * as captured in Start. Colors come from the Selectable's ColorBlock unless overridden in the
 * Inspector. Text graphics use textColors and every other graphic uses buttonColors. Update
 * applies the normal or disabled color on the first frame and whenever interactable changes. The
 * pointer handlers apply highlighted, pressed or normal colors, falling back to disabled when the
 * button is not interactable. Start must run before any handler, since they all read btn and
 * items.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Studio.Scripts.Definitions.Performance;

[RequireComponent(typeof(Selectable))]
public class MenuButton : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler, IPointerDownHandler, IPointerUpHandler
{
	Selectable btn;

	[Header("Color Override Settings")]
	public bool overrideButtonColors;
	public bool overrideTextColors;

	[Header("Button Text Colors")]
	public ColorBlock textColors;

	[Header("Button Image Colors")]
	public ColorBlock buttonColors;

	/// <summary>
	/// Each entry keeps the graphic's color at Start; every state color is derived from that base,
	/// so color changes made elsewhere later are overwritten.
	/// </summary>
	private List<MenuButtonItem> items = new List<MenuButtonItem>();

	/// <summary>
	/// Holds last frame's interactable value, so Update can see a change.
	/// </summary>
	bool _interactableDelay;
	bool _firstTime = true;

	public bool includeSelf = true;
	public bool onlyAlpha;
	public bool debug;

	void Start()
	{
		MaskableGraphic[] components = this.GetComponentsInChildrenPerformance<MaskableGraphic>();
		for (int index = 0; index < components.Length; ++index)
		{
			MaskableGraphic component = components[index];
			// With includeSelf false, graphics on this GameObject are skipped and only child
			// graphics are recolored.
			if(includeSelf || component.gameObject != this.gameObject)
			items.Add(new MenuButtonItem() { graphic = component, baseColor = component.color });
		}

		btn = gameObject.GetComponentPerformance<Selectable>();
		_interactableDelay = btn.interactable;
		if (!overrideButtonColors) buttonColors = btn.colors;
		// textColors copies buttonColors after the possible override above, so text follows the
		// button's own ColorBlock or the Inspector one.
		if (!overrideTextColors) textColors = buttonColors;
	}

    void Update()
    {
        // _firstTime forces one pass on the first frame, so graphics start in the correct normal
        // or disabled color.
        if (btn.interactable != _interactableDelay || _firstTime)
        {
            _firstTime = false;
            foreach (MenuButtonItem item in items)
            {
                if (btn.interactable)
                {
                    item.graphic.color = GetNormalStateColor(item);
                }
                else
                {
                    item.graphic.color = GetDisabledStateColor(item);
                }
            }
        }
        _interactableDelay = btn.interactable;
    }

    public void OnPointerEnter(PointerEventData eventData)
	{
		foreach (MenuButtonItem item in items)
		{
			if (btn.interactable)
			{
				item.graphic.color = GetHighlitedStateColor(item);
			}
			else
			{
				item.graphic.color = GetDisabledStateColor(item);
			}
		}
	}


	public void OnPointerDown(PointerEventData eventData)
	{
		foreach (MenuButtonItem item in items)
		{
			if (btn.interactable)
			{
				item.graphic.color = GetPressedStateColor(item);
			}
			else
			{
				item.graphic.color = GetDisabledStateColor(item);
			}
		}
	}

	public void OnPointerUp(PointerEventData eventData)
	{
		foreach (MenuButtonItem item in items)
		{
			if (btn.interactable)
			{
				item.graphic.color = GetHighlitedStateColor(item);
			}
			else
			{
				item.graphic.color = GetDisabledStateColor(item);
			}
		}
	}

	public void OnPointerExit(PointerEventData eventData)
	{
		foreach (MenuButtonItem item in items)
		{
			if (btn.interactable)
			{
				item.graphic.color = GetNormalStateColor(item);
			}
			else
			{
				item.graphic.color = GetDisabledStateColor(item);
			}
		}
	}

	public void ApplyColors()
	{
	}

	Color GetNormalStateColor(MenuButtonItem item)
	{
		// The cast yields null for non-Text graphics, which Unity's object bool treats as false,
		// so only Text graphics use textColors.
		if (item.graphic as Text)
		{
			return GetColor(item, textColors.normalColor, textColors.colorMultiplier);
		}
		else
		{
			return GetColor(item, buttonColors.normalColor, buttonColors.colorMultiplier);
		}
	}

	Color GetDisabledStateColor(MenuButtonItem item)
	{
		if (item.graphic as Text)
		{
			return GetColor(item, textColors.disabledColor, textColors.colorMultiplier);
		}
		else
		{
			return GetColor(item, buttonColors.disabledColor, buttonColors.colorMultiplier);
		}
	}
	Color GetHighlitedStateColor(MenuButtonItem item)
	{
		if (item.graphic as Text)
		{
			return GetColor(item, textColors.highlightedColor, textColors.colorMultiplier);
		}
		else
		{
			return GetColor(item, buttonColors.highlightedColor, buttonColors.colorMultiplier);
		}
	}

	Color GetPressedStateColor(MenuButtonItem item)
	{
		if (item.graphic as Text)
		{
			return GetColor(item, textColors.pressedColor, textColors.colorMultiplier);
		}
		else
		{
			return GetColor(item, buttonColors.pressedColor, buttonColors.colorMultiplier);
		}
	}

	/// <summary>
	/// With onlyAlpha the base RGB is kept and only the state color's alpha is used. Otherwise the
	/// colors are multiplied, so base white, normal 0.8 grey and multiplier 1 give 0.8 grey.
	/// </summary>
	public Color GetColor(MenuButtonItem item, Color effect, float multiplier)
	{
		if(onlyAlpha)
		{
			Color c = item.baseColor;
			c.a = effect.a;
			return c;
		}
		else return item.baseColor * effect * multiplier;
	}

	public struct MenuButtonItem
	{
		public MaskableGraphic graphic;
		public Color baseColor;
	}
}
