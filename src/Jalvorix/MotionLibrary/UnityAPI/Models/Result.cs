/*
 * Turns a JsonResult into typed data. An error is copied and nothing else is read. Otherwise an
 * "items" or "results" array becomes dataAsList, with "total" read into totalCount when present.
 * Any other object is mapped as a whole onto data.
 */
using System.Collections.Generic;
using Newtonsoft.Json.Linq;

namespace Jalvorix.MotionLibrary.UnityAPI.Models {
    internal class Result<T> where T : IGenesisModel {

        public string error;
        public T data;
        public List<T> dataAsList;
        public long totalCount;

        public Result(JsonResult res) {
            error = res.error;
            if (error != null) return;

            // "items" is checked before "results", so a response holding both uses "items".
            if (res.data["items"] != null) {
                dataAsList = res.data["items"].ToObject<List<T>>();
                if (res.data["total"] != null) totalCount = res.data["total"].ToObject<long>();
            }
            else if (res.data["results"] != null) {
                dataAsList = res.data["results"].ToObject<List<T>>();
                if (res.data["total"] != null) totalCount = res.data["total"].ToObject<long>();
            }
            else data = res.data.ToObject<T>();
        }
        
        /// <summary>
        /// Checks error, then data, then dataAsList. A list of two items with total 5 gives "total:
        /// 5" followed by each item on its own line; a total of 0 omits the header.
        /// </summary>
        public override string ToString() {
            if (error != null) return $"Error: {error}";
            if (data != null) return data.ToString();
            if (dataAsList != null) {
                string list = "";
                if (totalCount > 0) list += $"total: {totalCount}\n";
                foreach(T item in dataAsList) list += item + "\n";
                return list;
            }
            return "Empty Result";
        }
        
    }
}
