/*
 * Drives a circular progress display through its material. Progress sets the fill and direction
 * values, the colors change on completion, and a completion symbol fills in. When automatic is
 * set, progress grows by itself each frame. Progress is reset to 0 on every enable.
 */
using UnityEngine;
using UnityEngine.UI;

public class StudioProgressCircle : MonoBehaviour
{

  public float symbolfillspeed = 1f;
  public Image circle;
  public Image completesymbol;
  [Range (0.0f ,1.0f)]
  public float progress;
  public float cpuspeed = .2f;
  public bool automatic;

  [Header ("Circle Colors")]
  public Color NoFill;
  public Color Fill;
  public Color FillComplete;

  private float time;
  private float symbolfill;

  void OnEnable ()
  {
    progress = 0;
  }

  void Automate ()
  {
    // For example, a cpuspeed of 0.2 takes progress from 0 to 1 in five seconds.
    progress = Mathf.Clamp01 (progress += Time.deltaTime * cpuspeed);
  }

  void Update ()
  {
    if (automatic) Automate ();
    
    // Maps progress 0 to -0.25 and progress 1 to 0.25.
    circle.material.SetFloat ("_Direction", ((progress / 2.0f) - (0.25f)));
    circle.material.SetFloat ("_Fill", progress);

    // symbolfill rises at symbolfillspeed per second once progress is complete and falls back
    // otherwise; at speed 1 the symbol takes one second to fill.
    float s = (progress >= 1f) ? 1 : -1;
    symbolfill = Mathf.Clamp01 (symbolfill + (s * Time.deltaTime * symbolfillspeed));

    completesymbol.fillAmount = symbolfill;
    if (progress < 1.0f) {
      circle.material.SetColor ("_Color", NoFill);
      circle.material.SetColor ("_Color2", Fill);
    } else
      circle.material.SetColor ("_Color2", FillComplete);
  }
}
