/*
 * Holds app settings serialized to JSON under short property names. A stored cloud account is
 * signalled only by a non-empty CloudUsername, and sync counts as on only when an account exists
 * and CloudSync is set. JSON keys with no matching property are collected in Extra and written
 * back on serialization, so unknown settings survive a load and save round trip.
 */
using Pelnevik.Cross;
using Newtonsoft.Json;
using System.Collections.Generic;

namespace Crypta.Cross
{
    class Configuration
    {
        public enum BiometricAuthorizationMode { Ask, Disabled, Enabled }

        [JsonProperty(PropertyName = "up")]
        public bool UsePin { get; set; } = false;
        [JsonProperty(PropertyName = "csync")]
        public bool CloudSync { get; set; } = false;
        [JsonProperty(PropertyName = "cuser")]
        public string CloudUsername { get; set; } = "";
        [JsonProperty(PropertyName = "cpwd")]
        public string CloudPassword { get; set; } = "";
        [JsonProperty(PropertyName = "cpchgn")]
        public int CloudPendingChangeCount { get; set; } = 0;
        [JsonProperty(PropertyName = "auth")]
        public BiometricAuthorizationMode AuthorizationMode { get; set; } = BiometricAuthorizationMode.Ask;
        [JsonProperty(PropertyName = "cetag")]
        public string CloudETag { get; set; } = "";

        public bool IsCloud()
        {
            return CloudUsername != "";
        }

        public bool IsCloudSync()
        {
            return IsCloud() && CloudSync;
        }

        [JsonExtensionData]
        public IDictionary<string, Newtonsoft.Json.Linq.JToken> Extra;
    }
}
