/*
 * Records the world position of bones 0 to 18 of HumanBodyBones for the filtered actor on every
 * preprocessed frame, then turns those positions into one graph per bone axis. RunPreprocess sizes
 * the buffer from TotalFrames. AfterFrame fills one row per frame, but only while preprocessing.
 * EndProprocessing reads each column back into graphs. The buffer therefore has to be allocated
 * before the playback frames arrive, or AfterFrame records nothing.
 */
using System;
using System.Linq;
using Jalvorix.Smartsuit;
using Jalvorix.Smartsuit.Studio;
using Studio.Scripts.Definitions.Performance;
using Studio.Scripts.Graphs.GraphShared;
using UnityEngine;

namespace Jalvorix.Smartsuit.Studio.Filters
{
	[Serializable]
	public class PositionGraphsFilter : Filter
	{
		private Vector3[,] positions;

		public override void RunPreprocess()
		{
			base.RunPreprocess();
			// The 19 columns are bone indices cast to HumanBodyBones, so they cover the enum
			// values 0 to 18 in order.
			positions = new Vector3[base.TotalFrames, 19];
		}

		public override void EndProprocessing()
		{
			base.EndProprocessing();
			for (int i = 0; i < positions.GetLength(1); i++)
			{
				string humanBone = ((HumanBodyBones)i).ToString();
				// Bones whose enum name contains "Left" get cyan. All others, including centre
				// bones such as Hips, get yellow.
				Color color = (humanBone.Contains("Left") ? Color.cyan : Color.yellow);
				for (int j = 0; j < 3; j++)
				{
					string text = ((j == 0) ? ".x" : ((j == 1) ? ".y" : ".z"));
					base.Graphs.Add(new GraphWrapper(humanBone + text, base.TotalFrames, color, base.Duration));
					for (int k = 0; k < base.TotalFrames; k++)
					{
						// The index i * 3 + j matches the order of the Add calls only when the
						// graph list starts empty. For example, bone 2's y axis lands at index 7.
						// Sample k is placed at time k / 100.
						base.Graphs.Data[i * 3 + j].SetValue(k, positions[k, i][j], (float)k / 100f);
					}
				}
			}
		}

		protected override void AfterFrame(float time, int currentFrame, Jalvorix.Smartsuit.Frame frame)
		{
			if (!base.Preprocessing)
			{
				return;
			}
			if (positions == null)
			{
				return;
			}
			for (int i = 0; i < positions.GetLength(1); i++)
			{
				HumanBodyBones humanBone = (HumanBodyBones)i;
				Transform bone = base.FilteredActor.Actor.Bone(humanBone);
				positions[currentFrame, i] = bone.position;
			}
		}
	}
}
