/*
 * Describes an export by its format and counts of recordings, trackers, suits and faces, plus the
 * maximum suit count.
 */
using System.Security.Cryptography;
using SQLite4Unity3d;

namespace Jalvorix.Smartsuit.Studio {
public struct ExportEvent {
    public ExportPanel.ExportFormat format;

    public int numberOfRecordings;
    public int totalNumberOfTrackers;
    public int totalNumberOfSuits;
    public int maxNumberOfSuits;
    public int totalNumberOfFaces;
}
}
