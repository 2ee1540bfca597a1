/*
 * Keeps an asset-backed list of dimension guides, each with a title, a description and male and
 * female images. Select marks the guide whose dimension matches the nearest DimensionHighlighter
 * above a given object and clears every other guide. The accept rule then reads that flag. The
 * male and female inspector buttons switch the image that every guide shows.
 */
using Jalvorix.Smartsuit;
using static Jalvorix.Smartsuit.BodyModel;
using Jalvorix.Smartsuit.Studio;
using Studio.Scripts.Definitions.Generics;
using Studio.Scripts.Definitions.Performance;
using UnityEngine;
using JetBrains.Annotations;
using Sirenix.OdinInspector;

namespace Studio.Scripts.Jalvorix.Diagnostics {
	[CreateAssetMenu(order = 100, fileName = "DimensionsGuideDataSource.asset", menuName = "Studio/Sources/Dimensions Guide")]
	public class DimensionsGuideDataSource : InitializableDataSource<DimensionsGuide> {
		DimensionsGuide FindByDimension(Dimension dimension) {
			return Data.FirstOrDefault(d => d.dimension == dimension);
		}
		public void Select(GameObject context) {
			var highlighter = context.GetComponentInParentPerformance<DimensionHighlighter>();
			// Without a highlighter, the guides keep their previous selection.
			if (!highlighter) return;
			foreach (var guide in DataList) {
				guide.selected = guide.dimension == highlighter.dimension;
			}
		}

		[Button]
		public void SetMaleContext() {
			DataList.ForeachAct(e => e.SetMale());
		}
		[Button]
		public void SetFemaleContext() {
			DataList.ForeachAct(e => e.SetFemale());
		}
	}

	public class DimensionsGuide : IValuable {
		public Dimension dimension;
		public string title;
		Sprite _image;
		public Sprite Image {
			[UsedImplicitly] get {
				// The getter falls back to the male sprite until an image is set. It does the same
				// after SetFemale stores a missing female sprite.
				if (!_image) _image = maleImage;
				return _image;
			}
			private set => _image = value;
		}
		public Sprite maleImage, femaleImage;
		[TextArea]
		public string description;

		public bool selected { get; set; }

		public void SetMale() {
			Image = maleImage;
		}

		public void SetFemale() {
			Image = femaleImage;
		}

		public string AsValue() => title;
	}
}
