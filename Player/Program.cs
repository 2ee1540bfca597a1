// The start: the Unity player's part. It loads the first scene, which holds UI_Loader and Main,
// runs frames on the stand-in's player loop until the loader is fully loaded, then quits.
using UnityEngine;
using UnityEngine.StandIn;

Application.isEditor = false;
new GameObject("UI_Loader", typeof(UI_Loader));
new GameObject("Main", typeof(Main));
for (int frame = 0; !UI_Loader.FullyLoaded && frame < 1000; frame++)
{
    Player.Tick();
}
Debug.Log("Loading progress : " + UI_Loader.LoadingProgress);
Player.Quit();
return UI_Loader.FullyLoaded ? 0 : 1;
