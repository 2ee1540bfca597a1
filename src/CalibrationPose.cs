using System;
using Jalvorix.Smartsuit;
using UnityEngine;

/// <summary>
/// One selectable calibration pose; its name is what it shows as a value.
/// </summary>
[Serializable]
public class CalibrationPose : IValuable
{
	[SerializeField] private string _name;
	[SerializeField] private bool _use;
	[SerializeField] private Pose _pose;

	public string Name
	{
		get => _name;
		set => _name = value;
	}

	public bool Use
	{
		get => _use;
		set => _use = value;
	}

	public Pose ThePose
	{
		get => _pose;
		set => _pose = value;
	}

	/// <summary>
	/// Kinds of body pose a calibration can use.
	/// </summary>
	public enum Pose
	{
		I_POSE,
		SKI_POSE,
		T_POSE,
		/// <summary>
		/// A pose the hub takes for the gloves' calibration while the actor holds still.
		/// </summary>
		Busy,
		T = T_POSE
	}

	/// <summary>
	/// Only the name is used as this entry's value.
	/// </summary>
	public string AsValue()
	{
		return _name;
	}
}
