/*
 * Drives a record button from shared recording state. Each frame, Update sets the button's
 * interactability, the background colour, the optional recording panel and the elapsed-time label,
 * and resets scales once recording stops. When animate is set at Start, the Pulse coroutine scales
 * animatedObject up to maxPulsateScale and down to minPulsateScale in turn with iTween while
 * recording. It turns the canvas pixelPerfect off while pulsing and back on when idle, and the
 * pulsing flag it keeps lets Update stop the tween by name.
 */
using Jalvorix.Smartsuit.Studio;
using Sirenix.OdinInspector;
using UnityEngine;
using UnityEngine.UI;
using Studio.Scripts.Definitions.Performance;
using Jalvorix.Smartsuit;


[RequireComponent(typeof(Button))]
public class RecBtn : MonoBehaviour {

    public BoolReference isRecording;
    public RecInfoReference activeRecording;
    public Image btnBg;

    public float maxPulsateScale = 1.2f;
    public float minPulsateScale = 0.8f;
    /// <summary>
    /// Seconds for each half of a pulse; the coroutine waits 0.01 s longer than this for each half.
    /// </summary>
    public float pulseTime = 0.3f;
    public iTween.EaseType easeType;

    public Text timeIndicator;

    public Canvas recCanvas;

    private bool pulsing = false;

    public Color colorOn;
    public Color colorOff;
    public Color disabled;


	private void Start ()
	{
		btn = this.GetComponentPerformance<Button>();

        if (timeIndicator)
		{
            timeIndicator.gameObject.SetActive (false);

        }

        // animate is checked only here, so setting it later does not start pulsing.
        if(animate) StartCoroutine(Pulse());
        

    }


    public bool animate;
    public GameObject recIndicatorPanel;
    
    private Button btn;


    void Update ()
	{
		if (btn)
        {
            // The button stays interactable during a recording even when _canRecord is false.
            btn.interactable = isRecording.Value || _canRecord.Value;
        }

        if (!btn.interactable)
        {
            btnBg.color = disabled;
        }
        else btnBg.color = isRecording.Value ? colorOn : colorOff;

        // Stops the named tween if recording ended mid-pulse and resets this object's own scale;
        // animatedObject is reset further down.
        if (!isRecording.Value && pulsing && animate)
		{
            pulsing = false;
            iTween.StopByName ("rec_pulse_btn");
            transform.localScale = Vector3.one;
        }

        if (recIndicatorPanel)
        {
            recIndicatorPanel.SetActive(isRecording.Value);
        }


		if (timeIndicator)
        {
			timeIndicator.gameObject.SetActive(isRecording.Value);
            if (isRecording.Value)
            {
                // For example, a duration of 12.3456 shows as "12.35 s".
                timeIndicator.text = activeRecording.Value.Duration.ToString("0.00") + " s";

            }

        }

	    if (!isRecording.Value && animatedObject)
            animatedObject.transform.localScale = Vector3.one;
	}

	
    
    

	public GameObject animatedObject;


    public BoolVariable _canRecord;

    System.Collections.IEnumerator Pulse ()
    {
        while (true)
        {
            if (isRecording.Value)
            {
                recCanvas.pixelPerfect = false;
                pulsing = true;

                // Both halves use the name rec_pulse_btn, so the StopByName call in Update halts
                // whichever half is running.
                iTween.ScaleTo (
                    animatedObject,
                    iTween.Hash (
                        "name", "rec_pulse_btn",
                        "x", maxPulsateScale,
                        "y", maxPulsateScale,
                        "time", pulseTime,
                        "easetype", easeType
                    )
                );

                // With pulseTime 0.3, each half waits 0.31 s, so a full up-and-down cycle takes
                // about 0.62 s.
                yield return new WaitForSeconds (pulseTime + 0.01f);

                if (isRecording.Value)
                {
                    pulsing = true;
                    iTween.ScaleTo (
                        animatedObject,
                        iTween.Hash (
                            "name", "rec_pulse_btn",
                            "x", minPulsateScale,
                            "y", minPulsateScale,
                            "time", pulseTime,
                            "easetype", easeType
                        )
                    );

                    yield return new WaitForSeconds (pulseTime + 0.01f);
                }
                else
                {
                    pulsing = false;
                    animatedObject.transform.localScale = Vector3.one;
                    // Every branch yields, which keeps the endless loop from blocking the frame;
                    // the idle paths wait one frame on each pass.
                    yield return new WaitForEndOfFrame();
                }

            }
            else
            {
                pulsing = false;
                recCanvas.pixelPerfect = true;
                animatedObject.transform.localScale = Vector3.one;
                yield return new WaitForEndOfFrame ();
            }

        }
    }
}
