/*
 * While animateBool is true, appends one to three cycling dots, padded with spaces to four
 * characters, to this Text once every Speed seconds. The base text is read again whenever
 * something else has changed the label, so the dots follow the new text instead of overwriting it.
 */
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.UI;
using Studio.Scripts.Definitions.Performance;

[RequireComponent(typeof(Text))]
public class AnimateThreeDotsIfBool : MonoBehaviour
{
	#region serialized fields

	[FormerlySerializedAs("speed")]
	public float Speed = 1.0f;

	#endregion


	#region private

	private Text _txt;
	private string _originalContent;
	private string _dots = "";

	public BoolReference animateBool;
	#endregion

	private void Start()
	{
		_txt = this.GetComponentPerformance<Text>();
		_originalContent = _txt.text;
		_currentTime = Speed;
		_currentDots = 1;
	}

	private void OnEnable()
	{
		_currentDots = 1;
		_currentTime = Speed;
	}

	private float _currentTime;
	private int _currentDots;
	private float _startTime;

	private void LateUpdate()
	{
		if(!animateBool.Value)
		{
			return;
		}

        _currentTime -= Time.deltaTime;

		// This must run before _dots is rebuilt, because it compares the label against the dots
		// written last frame.
		UpdateOriginalContent();
		CalculateNumberOfDots();
		CalculateDots();

		_txt.text = _originalContent + _dots;
	}

	private void UpdateOriginalContent()
	{
		if(_txt.text != _originalContent + _dots)
		{
			_originalContent = _txt.text;
		}
	}

	private void CalculateNumberOfDots()
	{
		if(_currentTime <= 0)
		{
			// Carries the overshoot over: with Speed 1 and a timer at -0.2, the next step comes
			// after 0.8 s.
			_currentTime = Speed + _currentTime;
			_currentDots++;
			if(_currentDots == 4)
            {
				_currentDots = 1;
            }
		}
	}
	private void CalculateDots()
	{
		_dots = "";

		for (int i = 0; i < 4; i++)
		{
			// Two dots, for example, give "..  ", so the suffix is always four characters long.
			_dots += (i < _currentDots) ? "." : " ";
		}		
	}
}
