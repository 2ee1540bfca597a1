/*
 * Undoable command that adds a region to a recording's metafile on redo and removes it on undo.
 * After each change it saves RawPlayback.currentMetaFile to the recording's metafile path through
 * the StoreRecMetaFile store. DoInternal is empty, so the region only appears once RedoInternal
 * runs.
 */
using UnityEngine;

/// <summary>
/// Create Region. Undo it,
/// </summary>
public class CommandRegionCreate : CommandAbstract
{
    private System.Action OnUndoAction;
    private System.Action OnRedoAction;
    private System.Action OnUndoOrRedoAction;

    private RecInfo rec;
    private NorreNix.RecMetaFile metafile;
    private NorreNix.RecRegion region;

    private float oldStart;
    private float oldEnd;
    private float newStart;
    private float newEnd;

    public CommandRegionCreate(RecInfo rec, NorreNix.RecMetaFile metafile, NorreNix.RecRegion region)
    {
        this.rec = rec;
        this.region = region;
        this.metafile = metafile;
    }


    protected override void DoInternal()
    {
        // I can't Do this. Only redo.
        // I need to create it, and that's only via Redo.
    }

    protected override void RedoInternal()
    {
        Do();

        metafile.regions.Add(region);

        var w = Jalvorix.Smartsuit.Studio.StoreWarehouse.Get<Jalvorix.Smartsuit.Studio.StoreRecMetaFile>();
        // The object saved here is the playback's current metafile, not the metafile field.
        w.Save(this.rec.MetafilePath,
            Jalvorix.Smartsuit.Studio.RawPlayback.currentMetaFile);
    }

    protected override void UndoInternal()
    {
        // Removes the same region object that redo added.
        metafile.regions.Remove(region);

        var w = Jalvorix.Smartsuit.Studio.StoreWarehouse.Get<Jalvorix.Smartsuit.Studio.StoreRecMetaFile>();
        w.Save(this.rec.MetafilePath,
            Jalvorix.Smartsuit.Studio.RawPlayback.currentMetaFile);
    }

}
