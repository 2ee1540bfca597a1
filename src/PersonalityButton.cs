/*
 * Shows a personality's icon on a button. Clicking the button applies that personality to the
 * actor given to Init.
 */
using UnityEngine;
using UnityEngine.UI;
using Jalvorix.Smartsuit;
using Jalvorix.Smartsuit.Studio;
using Studio.Scripts.Definitions.Performance;

public class PersonalityButton : MonoBehaviour
{
    SmartsuitStudioActor actor;
    Personality personality;
    public Image btnImg;

    /// <summary>
    /// Must be called before Start, which reads the personality's icon.
    /// </summary>
    public void Init(SmartsuitStudioActor actor, Personality personality)
    {
        this.actor = actor;
        this.personality = personality;
    }

    private void Start()
    {
        btnImg.sprite = personality.Icon;
    }

    public void SelectActor()
    {
        // Looks up ActorPersonalities among the actor's children on each click.
        actor.GetComponentInChildrenPerformance<ActorPersonalities>().SetPersonality(personality.Persona);
    }
}
