/*
 * Moves a recording region's start and end times between two stored states; Undo and Redo also
 * write the current metafile to the recording's metafile path.
 */
using UnityEngine;
using Jalvorix.Smartsuit.Studio;

public class CommandRegion : CommandAbstract
{
    RecInfo rec;
    NorreNix.RecRegion region;

    NorreNix.RecRegion oldState = new NorreNix.RecRegion();
    NorreNix.RecRegion newState = new NorreNix.RecRegion();

    public CommandRegion(RecInfo rec, NorreNix.RecRegion region, NorreNix.RecRegion newState, NorreNix.RecRegion oldState)
    {
        this.rec = rec;
        this.region = region;
        // The passed states are loaded into this command's own RecRegion objects through CopyFrom.
        this.oldState.CopyFrom(oldState);
        this.newState.CopyFrom(newState);
    }

    protected override void DoInternal()
    {
        // Only the two times are written here, and DoInternal does not save, so the first Execute
        // leaves saving to later Redo and Undo calls.
        region.StartTime = newState.StartTime;
        region.EndTime = newState.EndTime;
    }

    protected override void RedoInternal()
    {
        Do();

        StoreWarehouse.Get<StoreRecMetaFile>().Save(rec.MetafilePath, RawPlayback.currentMetaFile);
    }

    protected override void UndoInternal()
    {
        region.StartTime = oldState.StartTime; ;
        region.EndTime = oldState.EndTime; ;

        StoreWarehouse.Get<StoreRecMetaFile>().Save(rec.MetafilePath, RawPlayback.currentMetaFile);
    }
}
