/*
 * Represents one dated money operation with a title and an amount, serialized under the JSON keys
 * d, t and a; Extra keeps JSON properties not mapped here so they are written back out. CopyTo
 * copies all three values and a deep clone of Extra, so source and target do not share tokens; a
 * null Extra stays null.
 */
using Pelnevik.Cross;
using Pelnevik.Cross.UI;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Crypta.Cross
{
    internal class MoneyOperation : GViewModel
    {
        DateTime _date;
        string _title = "";
        decimal _amount;
        [JsonProperty(PropertyName = "d")]
        public DateTime Date
        {
            get => _date;
            set => Set(ref _date, value);
        }
        [JsonProperty(PropertyName = "t")]
        public string Title
        {
            get => _title;
            set => Set(ref _title, value);
        }
        [JsonProperty(PropertyName = "a")]
        public decimal Amount
        {
            get => _amount;
            set => Set(ref _amount, value);
        }

        [JsonExtensionData]
        public IDictionary<string, JToken>? Extra;
        public void CopyTo(MoneyOperation target)
        {
            target.Date = this.Date;
            target.Title = this.Title;
            target.Amount = this.Amount;
            target.Extra = this.Extra?.ToDictionary(x => x.Key, x => x.Value.DeepClone());
        }
    }
}
