/*
 * Offers inspector context-menu commands that forward to a SmartsuitActor. If no actor is
 * assigned, Start takes the one on the same GameObject, so commands rely on Start having run or on
 * an assigned actor.
 */
using UnityEngine;
using Jalvorix;
using Jalvorix.Smartsuit;
using Jalvorix.Smartsuit.Commands;

public class SmartSuitShortcuts : MonoBehaviour
{
	public KeyCode TPoseKey = KeyCode.T;
	public KeyCode CenterKey = KeyCode.Z;
	public KeyCode FaceKey = KeyCode.F;
	public KeyCode GuiKey = KeyCode.G;
	public SmartsuitActor actor;

	public bool TposeDebug;

	public bool faceMainCamera;

	public SmartsuitCommandMSG sendMessage;
	public Vector3 resetPosition;
	public Quaternion resetRotation;

	void Start()
	{
		if (actor == null) actor = GetComponent<SmartsuitActor>();
	}

	// Update is called once per frame
	void Update ()
	{

		if (!KeyState.KeyEdit && Input.GetKeyDown(CenterKey))
		{
		}

		if (!KeyState.KeyEdit && Input.GetKeyDown(FaceKey))
		{

		}

	}


	[ContextMenu("set to Unicast")]
	void cmdPrivate()
	{
		actor.Unicast();
	}

	[ContextMenu("set to Broadcast")]
	void cmdBroadcast()
	{
		actor.Broadcast();
	}

	[ContextMenu("sendMessage to Suit now")]
	void cmdSendCommand()
	{
		actor.SendSimpleCommand(sendMessage);
	}

	[ContextMenu("ask for body dim")]
	void cmdAskBody()
	{
		// The first callback receives the returned body and the second takes no argument; both
		// only write a log line.
		actor.GetBodyDimensions(body =>
		{
			Debug.Log("Body setted successfully");
		}, () =>
		{
			Debug.Log("Something went wrong... try again...");
		});
	}

	[ContextMenu("Center suit")]
	void cmdCenterSuit()
	{
		// Sends nothing and only warns when the actor reports an unsupported WiFi API.
		if (!actor.SupportsWiFiAPI)
		{
			Debug.LogWarning("The command can't be sent to the suit, since its WiFi API version isn't supported.");
			return;
		}

		// Mathf.Lerp(0, 0, 1) is 0, so this returns resetRotation itself, normalized, and the
		// stored pose is sent as it is.
		resetRotation = Quaternion.Lerp(resetRotation, Quaternion.identity, Mathf.Lerp(0, 0, 1));
		actor.SetSmartsuitTransform(resetPosition, resetRotation);
	}
}
