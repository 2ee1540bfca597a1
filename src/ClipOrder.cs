/*
 * Parses one order JSON object into its id, invoice number, creation date, status and the clips
 * from its item lines, and exposes the order id as its lookup value.
 */
using System;
using Jalvorix.MotionLibrary;
using Newtonsoft.Json.Linq;
using System.Collections.Generic;
using Jalvorix.Smartsuit;
using Jalvorix.MotionLibrary;

    [Serializable]
    internal class ClipOrder : IValuable
    {
        public string orderId;
        public string invoiceId;
        public string purchaseDate;
        public string orderStatus;
        public List<MotionLibraryClip> clips = new List<MotionLibraryClip>();

        public ClipOrder(JObject json, bool algolia = true)
        {
            // These four keys must exist; a missing one throws before any item line is read.
            orderId = json["order_id"].ToObject<string>();
            invoiceId = json["invoice_no"].ToObject<string>();
            purchaseDate = json["created_at"].ToObject<string>();
            orderStatus = json["status"].ToObject<string>();

            foreach (var itemLine in JArray.FromObject(json["item_lines"]))
            {
                // Item lines with no child values are skipped, and each other line becomes a clip,
                // with the algolia flag passed through.
                if (itemLine.HasValues)
                {
                    clips.Add(new MotionLibraryClip((JObject) itemLine, algolia));
                }
            }
        }

        public string AsValue()
        {
            return orderId;
        }
    }
