using Jalvorix;
using NorreNix;
using Studio.Scripts.Jalvorix.UI;
using UnityEngine;
using UnityEngine.UI;
using Time = UnityEngine.Time;


	public class VideoPanel : StudioPanel
	{
		public static VideoPanel I;
		public Button playpauseButton;
		public Sprite playIcon, pauseIcon;
		public Slider timeslider;
		public RectTransform Sizer;
		public Sprite maximizedIcon;
		public Sprite normalizedIcon;
		public Button maxButton;
		public bool maximized = false;

		void Awake()
		{
			I = this;
		}

		void Start()
		{
			// Calls StudioPanel's Start before hiding, so the base panel setup runs first.
			base.Start();
			HidePanel();
		}
		
		public void PlayVideo(string path)
		{
			// Only shows the panel.
			ShowPanel();
		}
		
		public override void HidePanel()
		{
			base.HidePanel();
		}

		public void PlayToggle()
		{
		}

		public void maximize(bool set)
		{
			maximized = set;
			// The maximized state spans the whole parent. The normal state spans the vertical band
			// from 0.25 to 0.75 at full width.
			Sizer.anchorMin = new Vector2(0f, maximized ? 0f : 0.25f);
			Sizer.anchorMax = new Vector2(1f, maximized ? 1f : 0.75f);
			// The icon shows the state the button will switch to.
			maxButton.image.sprite = maximized ? normalizedIcon : maximizedIcon;
		}

		public void ToggleSize()
		{
			maximize(!maximized);
		}

		void updateGfx()
		{
		}

		void Update()
		{
			updateGfx();
		}

		public void setTime(float time)
		{
		}
	}
