/*
 * Defines the settings for one on-screen notification and the component that plays it. A caller
 * builds NotificationOptions and must call Init before the object's first Start. Start applies
 * text, colors, loader and image, then fades the panel in. Once opened, a positive ttl counts down
 * and closes the panel; otherwise it stays until clicked or cancelled. Closing fades out or drops
 * alpha at once, shrinks the height to zero, destroys the object and restores any canvas order
 * that ForceOnTop raised.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using TMPro;
using Studio.Scripts.Definitions.Performance;

/// <summary>
/// ttl is 0 unless a constructor is given one, and only the ttl-only overload can set forceOnTop. A
/// ttl of 0 or less keeps the notification open until it is clicked or cancelled.
/// </summary>
public struct NotificationOptions
{
    public float ttl;
    public string text;
    public System.Action action;
    public NotificationType type;
    public bool loading;
    public Sprite img;
    public bool isQuestion;
    public bool forceOnTop;

    public NotificationOptions(string notifText, bool loading = false, Sprite img = null, NotificationType type = NotificationType.INFO, bool isQuestion = false)
    {
        this.ttl = 0;
        this.text = notifText;
        this.action = null;
        this.type = type;
        this.loading = loading;
        this.img = img;
        this.isQuestion = isQuestion;
        forceOnTop = false;
    }
    public NotificationOptions(string notifText, System.Action action, bool loading = false, Sprite img = null,
        NotificationType type = NotificationType.INFO, bool isQuestion = false)
    {
        this.ttl = 0;
        this.text = notifText;
        this.action = action;
        this.type = type;
        this.loading = loading;
        this.img = img;
        this.isQuestion = isQuestion;
        forceOnTop = false;
    }

    public NotificationOptions(string notifText, float ttl, bool loading = false, Sprite img = null,
        NotificationType type = NotificationType.INFO, bool isQuestion = false, bool forceOnTop = false)
    {
        this.ttl = ttl;
        this.text = notifText;
        this.action = null;
        this.type = type;
        this.loading = loading;
        this.img = img;
        this.isQuestion = isQuestion;
        this.forceOnTop = forceOnTop;
    }

    public NotificationOptions(string notifText, float ttl, System.Action action, bool loading = false, Sprite img = null,
        NotificationType type = NotificationType.INFO, bool isQuestion = false)
    {
        this.ttl = ttl;
        this.text = notifText;
        this.action = action;
        this.type = type;
        this.loading = loading;
        this.img = img;
        this.isQuestion = isQuestion;
        this.forceOnTop = false;
    }
}


public class Notification : MonoBehaviour, IPointerClickHandler
{
    public delegate void NotificationEvent();
    public event NotificationEvent OnClick;
    public event NotificationEvent OnYes;
    public event NotificationEvent OnNo;

    public Color infoColor;
    public Color alertColor;
    public Color errorColor;

    public float minimizeTime = 1;
    public TextMeshProUGUI notifText;

    /// <summary>
    /// options is the working copy; Loading, Sprite and Text write to it and to the UI together.
    /// </summary>
    private NotificationOptions options;
    /// <summary>
    /// Remaining seconds before auto-close, seeded from options.ttl in Start.
    /// </summary>
    private float ttl;
    private bool isQuestion;

    public Image loader;
    public CanvasGroup group;

    /// <summary>
    /// opening is true during the fade-in and opened after it; closing is true while ClosePanel
    /// runs.
    /// </summary>
    bool opening = false;
    bool closing = false;
    bool opened = false;

    public Image bgImg;
    public Image underline;

    public iTween.EaseType showEase = iTween.EaseType.linear;
    public iTween.EaseType minimizeEase = iTween.EaseType.linear;
    public float showTime;

    /// <summary>
    /// Set by Init; without it, Start hides the object instead of showing it.
    /// </summary>
    private bool initialized = false;

    public GameObject loadingIndicatorContainer;
    public GameObject imgIndicatorContainer;
    public Image img;
    public GameObject buttonsContainer;

    public bool Loading
    {
        get 
        {
            return options.loading;
        }
        set
        {
            options.loading = value;
            loadingIndicatorContainer.SetActive(value);
        }
    }

    /// <summary>
    /// Setting a null sprite hides the image container.
    /// </summary>
    public Sprite Sprite
    {
        get 
        {
            return options.img;
        }
        set
        {
            options.img = value;
            img.sprite = options.img;
            imgIndicatorContainer.SetActive(options.img != null);
        }
    }

    public string Text
    {
        get 
        {
            return options.text;
        }
        set
        {
            options.text = value;
            notifText.text = value;
        }
    }

    public void Init(NotificationOptions options)
    {
        this.options = options;
        this.initialized = true;
    }

    /// <summary>
    /// Acts only when options.forceOnTop is set. It saves the parent canvas's sortingOrder so
    /// ClosePanel can restore it, then raises the order to 10000.
    /// </summary>
    public void ForceOnTop()
    {
        if (options.forceOnTop)
        {
            Canvas canvas = this.GetComponentInParentPerformance<Canvas>();
            if (canvas != null)
            {
                defaultCanvasSortingOrder = canvas.sortingOrder;
                canvas.sortingOrder = 10000;
            }
        }
    }

    // Start is called before the first frame update
    void Start()
    {
        // An instance created without Init deactivates here and never opens.
        if (!initialized)
        {
            this.gameObject.SetActive(false);
            return;
        }

        notifText.text = options.text;
        ttl = options.ttl;

        // A type outside these three keeps the underline's existing color.
        switch (options.type)
        {
            case NotificationType.INFO:
                this.underline.color = this.infoColor;
                break;
            case NotificationType.ALERT:
                this.underline.color = this.alertColor;
                break;
            case NotificationType.ERROR:
                this.underline.color = this.errorColor;
                break;
        }
        // Assigning through the properties also toggles the loader and image containers.
        Loading = options.loading;
        Sprite = options.img;
        isQuestion = options.isQuestion;

        // A missing buttonsContainer is skipped; question notifications keep their buttons.
        if (!isQuestion && buttonsContainer)
        {
            buttonsContainer.SetActive(false);
        }

        StartCoroutine(this.OpenPanel());
    }

    // Update is called once per frame
    void Update()
    {
        // Counts down only for a positive ttl and only after the fade-in. closing turns true as
        // soon as ClosePanel starts, so only one close begins. Example: ttl 3 with showTime 0.5
        // closes about 3.5 s after Start.
        if (options.ttl > 0 && opened && !closing)
        {
            ttl -= Time.deltaTime;
            if (ttl <= 0)
            {
                StartCoroutine(this.ClosePanel(true));
            }
        }
    }

    /// <summary>
    /// Alpha is set to 0 first so the panel starts hidden, then tweened from 0 to 1 over showTime.
    /// iTween calls tweenOnUpdateCallBack by name on this object at each step.
    /// </summary>
    IEnumerator OpenPanel()
    {
        this.opening = true;
        this.tweenOnUpdateCallBack(0);
        iTween.ValueTo(gameObject, iTween.Hash(new object[]
        {
            "from", 0.0f,
            "to", 1.0f,
            "time", showTime,
            "onupdatetarget", gameObject,
            "onupdate", "tweenOnUpdateCallBack",
            "easetype", showEase
        }));
        // opened is set after the same showTime, so ttl counting begins when the fade-in ends.
        yield return new WaitForSeconds(showTime);
        this.opening = false;
        this.opened = true;
    }

    /// <summary>
    /// The fade and height tweens share the name notif_&lt;instance id&gt; so they can be stopped
    /// by name.
    /// </summary>
    IEnumerator ClosePanel(bool fade)
    {
        closing = true;
        if (fade)
        {
            this.tweenOnUpdateCallBack(1);
            iTween.ValueTo(gameObject, iTween.Hash(new object[]
            {
                "name", "notif_"+this.gameObject.GetInstanceID(),
                "from", 1.0f,
                "to", 0.0f,
                "time", showTime,
                "onupdatetarget", gameObject,
                "onupdate", "tweenOnUpdateCallBack",
                "easetype", showEase
            }));
            yield return new WaitForSeconds(showTime);
        }
        else
        {
            // Without fade, the panel turns transparent at once but still runs the height shrink.
            this.tweenOnUpdateCallBack(0);
        }

        // Shrinks the RectTransform height from its current value to 0 over minimizeTime.
        iTween.ValueTo(gameObject, iTween.Hash(new object[]
        {
            "name", "notif_"+this.gameObject.GetInstanceID(),
            "from", this.GetComponentPerformance<RectTransform>().rect.height,
            "to", 0.0f,
            "time", minimizeTime,
            "onupdatetarget", gameObject,
            "onupdate", "tweenOnMinimizeCallBack",
            "easetype", minimizeEase
        }));

        yield return new WaitForSeconds(minimizeTime);
        closing = false;

        if (closing || opening)
        {
            iTween.StopByName("notif_" + this.gameObject.GetInstanceID());
        }

        // Destroy takes effect at the end of the frame, so the canvas lookup below still works.
        GameObject.Destroy(this.gameObject);
        // -1 means ForceOnTop saved nothing.
        if (options.forceOnTop && defaultCanvasSortingOrder >= 0)
        {
            Canvas canvas = this.GetComponentInParentPerformance<Canvas>();
            if (canvas != null)
            {
                canvas.sortingOrder = defaultCanvasSortingOrder;
            }
        }

    }

    /// <summary>
    /// With a CanvasGroup, only its alpha is set; otherwise each graphic keeps its RGB and takes
    /// the new alpha. The double negation uses Unity's object truth test.
    /// </summary>
    void tweenOnUpdateCallBack(float alpha)
    {
        if (!!group)
        {
            group.alpha = alpha;
            return;
        }

        this.bgImg.color = new Color(
            bgImg.color.r,
            bgImg.color.g,
            bgImg.color.b,
            alpha);

        this.underline.color = new Color(
            underline.color.r,
            underline.color.g,
            underline.color.b,
            alpha);

        this.notifText.color = new Color(
            notifText.color.r,
            notifText.color.g,
            notifText.color.b,
            alpha);

        this.img.color = new Color(
            img.color.r,
            img.color.g,
            img.color.b,
            alpha);

        this.loader.color = new Color(
            loader.color.r,
            loader.color.g,
            loader.color.b,
            alpha);
    }

    /// <summary>
    /// Tween step for closing: keeps the width and sets the height.
    /// </summary>
    void tweenOnMinimizeCallBack(float height)
    {
        this.GetComponentPerformance<RectTransform>().sizeDelta = new Vector2(
            this.GetComponentPerformance<RectTransform>().sizeDelta.x,
            height);
    }

    /// <summary>
    /// Runs the click path first (close, action, OnClick), then raises OnYes.
    /// </summary>
    public void YesClicked()
    {
        OnPointerClick(null);
        if (OnYes != null)
        {
            OnYes();
        }
    }

    public void NoClicked()
    {
        OnPointerClick(null);
        if (OnNo != null)
        {
            OnNo();
        }
    }

    public void ExecuteAction()
    {
        // A click while already closing does nothing.
        if (closing)
        {
            return;
        }
        Debug.Log("Executing...");
        if (closing || opening)
        {
            iTween.StopByName("notif_" + this.gameObject.GetInstanceID());
        }
        // Closes without fade, then runs options.action and OnClick in that order. The coroutine
        // has already set closing before the action runs.
        StartCoroutine(this.ClosePanel(false));
        if(options.action != null)
        {
            options.action();
        }

        if (OnClick != null)
        {
            OnClick();
        }

        // Subscribers are dropped, so OnClick fires at most once for this notification.
        OnClick = null;
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        ExecuteAction();
        
    }

    /// <summary>
    /// Ignored while already closing; fadeOut chooses between a fade-out and an instant hide before
    /// the shrink.
    /// </summary>
    public void Cancel(bool fadeOut = false)
    {
        if (!closing)
        {
            if (closing || opening)
            {
                iTween.StopByName("notif_" + this.gameObject.GetInstanceID());
            }

            StartCoroutine(ClosePanel(fadeOut));
        }
    }

    /// <summary>
    /// NotificationAbstract reads this to avoid cancelling a notification that is already closing.
    /// </summary>
    public bool Closing { get => closing; }

    private int defaultCanvasSortingOrder = -1;
}
