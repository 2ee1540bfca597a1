/*
 * Each frame, shows either the character geometry or a stick skeleton. It can also copy its
 * settings from another personality component on the same object.
 */
using UnityEngine;
using Jalvorix.Smartsuit.Studio;

public class MainPersonality : Personality
{
    public StickSkeletonCharacter skeletor;
    public bool ShowSkeleton;

    protected override void Update()
    {
        // Mesh and skeleton are exclusive: ShowSkeleton picks one, and both stay off unless Use is
        // set and the actor is visible.
        Geometry.SetActive( Use && Actor.actorVisible && !ShowSkeleton );
        skeletor.enabled = Use && Actor.actorVisible && ShowSkeleton;
        
        GetBoneTransform(HumanBodyBones.Hips).gameObject.SetActive( Actor.actorVisible );
    }

    [ContextMenu("Copy from another persona")]
    public void CopyFromOtherPersonality()
    {
        // Copies from the first other Personality found, then stops.
        foreach ( var p in GetComponents<Personality>() )
        {
            if ( p != this )
            {
                CopyFrom ( p );
                return;
            }
        }
    }

    void CopyFrom( Personality persona )
    {
        Target = persona.Target;       
        Actor = persona.Actor;  
        Geometry = persona.Geometry;             
        Use = persona.Use;               
        Icon = persona.Icon;
        headTop = persona.headTop;
    }

}
