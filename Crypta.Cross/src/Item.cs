/*
 * Holds one stored password entry with its title, username, password, PIN, URL and notes,
 * serialised by Newtonsoft.Json under one-letter property names. JSON properties not mapped to a
 * member are collected in Extra on reading and written back on saving. CopyTo copies every field
 * into another Item.
 */
using Pelnevik.Cross.UI;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Collections.Generic;
using System.Linq;

namespace Crypta.Cross
{
    class Item : GViewModel
    {
        string _title = "";
        string _username = "";
        string _password = "";
        string _pin = "";
        string _url = "";
        string _notes = "";

        [JsonProperty("t")]
        public string Title
        {
            get { return _title; }
            set { Set(ref _title, value); }
        }

        [JsonProperty("u")]
        public string Username
        {
            get { return _username; }
            set { Set(ref _username, value); }
        }

        [JsonProperty("p")]
        public string Password
        {
            get { return _password; }
            set { Set(ref _password, value); }
        }

        [JsonProperty("i")]
        public string Pin
        {
            get { return _pin; }
            set { Set(ref _pin, value); }
        }

        [JsonProperty("r")]
        public string Url
        {
            get { return _url; }
            set { Set(ref _url, value); }
        }

        [JsonProperty("n")]
        public string Notes
        {
            get { return _notes; }
            set { Set(ref _notes, value); }
        }

        [JsonExtensionData]
        public IDictionary<string, JToken> Extra;

        public void CopyTo(Item item)
        {
            item.Title = Title;
            item.Username = Username;
            item.Password = Password;
            item.Pin = Pin;
            item.Url = Url;
            item.Notes = Notes;
            // Extra is deep-cloned so the target gets its own JToken trees instead of sharing
            // them; a null Extra stays null on the target.
            item.Extra = Extra?.ToDictionary(x => x.Key, x => x.Value.DeepClone());
        }
    }
}
