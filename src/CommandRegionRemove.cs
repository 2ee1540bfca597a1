/*
 * Removes a region from a metafile's region list and adds it back on undo. Redo and Undo save the
 * current metafile to the recording's metafile path, while the first Do only edits the list.
 */
using UnityEngine;
using Jalvorix.Smartsuit.Studio;

public class CommandRegionRemove : CommandAbstract
{
    RecInfo rec;
    NorreNix.RecMetaFile metafile;

    NorreNix.RecRegion region;

    float oldStart;
    float oldEnd;

    float newStart;
    float newEnd;

    public CommandRegionRemove(RecInfo rec, NorreNix.RecMetaFile metafile, NorreNix.RecRegion region)
    {
        this.rec = rec;
        this.region = region;
        this.metafile = metafile;
    }

    protected override void DoInternal()
    {
        metafile.regions.Remove(region);
    }

    protected override void RedoInternal()
    {
        Do();

        StoreWarehouse.Get<StoreRecMetaFile>().Save(rec.MetafilePath, RawPlayback.currentMetaFile);
    }

    protected override void UndoInternal()
    {
        // The same region object is added back, so references held elsewhere still point at it.
        metafile.regions.Add(region);

        StoreWarehouse.Get<StoreRecMetaFile>().Save(rec.MetafilePath, RawPlayback.currentMetaFile);
    }
}
