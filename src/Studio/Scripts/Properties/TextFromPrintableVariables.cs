/*
 * Fills a Text component, in edit mode as well as play mode, by inserting each variable's
 * formatted StringValue into a template at that variable's array index. Unassigned variables
 * become empty strings.
 */
using System;
using System.Collections.Generic;
using Studio.Scripts.Definitions;
using Studio.Scripts.Definitions.Performance;
using UnityEngine;
using UnityEngine.UI;

namespace Studio.Scripts.Properties
{
	[ExecuteInEditMode]
	public class TextFromPrintableVariables : MonoBehaviour
	{
		[Serializable]
		public struct PrintableVariable
		{
			public string Format;
			public Printable Variable;
		}

		#region FIELDS

		[SerializeField]
		private PrintableVariable[] _variables;

		private Text _txt;
		[SerializeField]
		private string _template;
		#endregion

		#region UNITY_CALLBACKS

		private void Start()
		{
			_txt = this.GetComponentPerformance<Text>();
		}

		private void LateUpdate()
		{
			// When the array is null or empty, nothing is written, so the text keeps its last
			// content.
			if (_variables?.Length > 0)
			{
				_txt.text = string.Format(_template, TrimVariables(_variables));
			}
		}

		#endregion

		private static string[] TrimVariables(params PrintableVariable[] values)
		{
			var trim = new List<string>();;
			foreach (var t in values)
			{
				if (!t.Variable)
				{
					trim.Add("");
				}
				else
				{
					// For example, Format "HP: {0}" with StringValue "42" gives "HP: 42".
					var value = string.Format(t.Format, t.Variable.StringValue);
					trim.Add(value);
				}
			}

			return trim.ToArray();
		}
	}
}
