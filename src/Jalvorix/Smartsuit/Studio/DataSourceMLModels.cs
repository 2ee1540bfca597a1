/*
 * Init clears the list, then walks each folder under the streaming Studio/Models path and checks
 * for its model.definition file before notifying listeners; RequireInitialize reports true.
 */
using System.IO;
using Newtonsoft.Json;
using NorreNix;
using UnityEngine;

namespace Jalvorix.Smartsuit.Studio
{
    [CreateAssetMenu(fileName = "MlModel.Asset", menuName = "Studio/Sources/ML model", order = 2)]
    public class DataSourceMLModels : StudioDataSource<MlModel>
    {
        protected override bool RequireInitialize => true;

        [ContextMenu("Init")]
        public override void Init()
        {
            Clear();
            var models = Directory.GetDirectories(CrossPlatform.PathStreaming("Studio", "Models"));
            foreach (var model in models)
            {
                var defFile = CrossPlatform.Path(model, "model.definition");
                File.Exists(defFile);
            }

            TriggerDataChange();
        }
    }
}
