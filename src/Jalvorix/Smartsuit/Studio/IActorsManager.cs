/*
 * Queries over live actors, typed as ISmartsuit: their count, lookup by name and enumeration.
 */
using System.Collections.Generic;
using Jalvorix.Smartsuit;

namespace Jalvorix.Smartsuit.Studio {
public interface IActorsManager {
    public int GetLiveCount();
    public ISmartsuit GetLiveByNameGeneric(string actorName);
    public IEnumerable<ISmartsuit> GetLiveActors();
}
}
