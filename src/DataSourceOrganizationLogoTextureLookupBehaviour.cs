/*
 * Finds an organization by value and, once its logo texture has been downloaded, passes it to
 * onLookUp as a Texture2D.
 */
using System;
using Jalvorix.MotionLibrary;
using System.Collections;
using UnityEngine;
using Jalvorix.MotionLibrary;

[Serializable]
internal class DataSourceOrganizationLogoTextureLookupBehaviour : DataSourceLookupBehaviour<MotionLibraryOrganization>
{
    [SerializeField]
    protected UnityEventTexture2D onLookUp;

    public override void LookUp(string value)
    {
        var organization = FindValue(value);
        StartCoroutine(WaitForLogoToDownload(organization));
    }

    private IEnumerator WaitForLogoToDownload(MotionLibraryOrganization organization)
    {
        // Polls once per frame with no timeout while LogoTexture stays null; Unity stops the
        // coroutine if the GameObject is deactivated or the component destroyed.
        while (organization.LogoTexture == null)
        {
            yield return null;
        }
        // A logo that is a Texture but not a Texture2D reaches listeners as null.
        onLookUp?.Invoke(organization.LogoTexture as Texture2D);
    }

    [Serializable]
    internal class UnityEventTexture2D : UnityEngine.Events.UnityEvent<Texture2D>
    {
    }
}
