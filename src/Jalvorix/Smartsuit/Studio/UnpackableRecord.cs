/*
 * Three single-member capability interfaces exposing a file path, a Task that yields a
 * RecMetaFile, and an ISelectable.
 */
using System.Threading.Tasks;
using Jalvorix.Smartsuit.Studio.Exporters;
using Jalvorix.Smartsuit.Studio.Data;
using NorreNix;
using Sirenix.OdinInspector;
using Debug = UnityEngine.Debug;


namespace Jalvorix.Smartsuit.Studio {
public interface IHaveFilePath {
    public string IoPath { get; }
}

public interface IHaveRecMeta {
    Task<RecMetaFile> MetaFile { get; }
}

public interface IHaveSelectable {
    public ISelectable Selectable { get; }
}
}
