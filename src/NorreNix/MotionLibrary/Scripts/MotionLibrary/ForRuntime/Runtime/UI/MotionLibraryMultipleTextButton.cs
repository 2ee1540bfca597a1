/*
 * Colors a group of TextMeshPro texts as one button: gray at rest, and the hover or click color as
 * the pointer enters, presses and releases. Pressing also raises the click event, and null list
 * entries are skipped.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;

namespace NorreNix.MotionLibrary.Scripts.MotionLibrary.ForRuntime.Runtime.UI
{
	public class MotionLibraryMultipleTextButton : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler, IPointerDownHandler, IPointerUpHandler
	{
		[SerializeField]
		private StudioEvent ClickEvent;
		[SerializeField]
		private List<TextMeshProUGUI> Texts = new List<TextMeshProUGUI>();
		[SerializeField]
		private Color NormalColor = Color.gray;
		[SerializeField]
		private Color HoverColor = Color.white;
		[SerializeField]
		private Color ClickColor = Color.white;

		/// <summary>
		/// While true, enter, exit and release leave the color alone, but pressing still raises the
		/// event and shows the click color.
		/// </summary>
		private bool lockHighlight = false;

		public void OnPointerDown(PointerEventData eventData)
		{
			ClickEvent?.Raise();
			SetPressed();
		}

		public void OnPointerEnter(PointerEventData eventData)
		{
			if(!lockHighlight)
				SetHover();
		}

		public void OnPointerExit(PointerEventData eventData)
		{
			if(!lockHighlight)
				SetNormal();
		}

		public void OnPointerUp(PointerEventData eventData)
		{
			if(!lockHighlight)
				SetHover();
		}

		/// <summary>
		/// Locking on shows the hover color; unlocking returns to normal even if the pointer is
		/// still over the button.
		/// </summary>
		public void SetHighlight(bool highlight)
		{
			lockHighlight = highlight;
			if(highlight)
				SetHover();
			else
				SetNormal();
        }

		public void SetHover()
		{
			SetTextsColor(Texts, HoverColor);
		}

		public void SetNormal()
		{
			SetTextsColor(Texts, NormalColor);
		}

		public void SetPressed()
		{
			SetTextsColor(Texts, ClickColor);
		}

		private void SetTextsColor(List<TextMeshProUGUI> texts, Color color)
		{
			if(texts != null)
			{
				foreach(var text in texts)
				{
					SetTextColor(text, color);
				}
			}
		}

		private void SetTextColor(TextMeshProUGUI text, Color color)
		{
			if(text != null)
				text.color = color;
		}
	}
}
