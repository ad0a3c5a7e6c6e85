/*
 * Holds the password items and money accounts as observable collections serialized to JSON. Extra
 * keeps any unrecognized JSON keys across a load and save.
 */
using Pelnevik.Cross;
using Pelnevik.Cross.UI;
using Newtonsoft.Json;
using System.Collections.Generic;

namespace Crypta.Cross
{
    class Database
    {
        [JsonProperty(PropertyName ="Passwords")]
        public GObservableCollection<Item> Passwords = new GObservableCollection<Item>();

        [JsonProperty(PropertyName = "MoneyAccounts")]
        public GObservableCollection<MoneyAccount> MoneyAccounts = new GObservableCollection<MoneyAccount>();


        [JsonExtensionData]
        public IDictionary<string, Newtonsoft.Json.Linq.JToken> Extra;
    }
}
