// The program's own render model for tracker views (missing from the parts): a SteamVR_RenderModel whose model is chosen through modelOverride.
public class SteamVR_RenderModel_studio : SteamVR_RenderModel
{
}
