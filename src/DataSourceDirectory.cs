/*
 * Studio data source of DirectoryEntry items whose Init does nothing.
 */
using Jalvorix.Smartsuit.Studio;
using UnityEngine;

public class DataSourceDirectory : StudioDataSource<DirectoryEntry>
{
    public override void Init()
    {
    }
}
