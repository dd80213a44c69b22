/*
 * Defines nine small JSON message shapes, each holding one or two string or Boolean fields, plus a
 * matching pair of methods that write an instance to a JSON string and read one back through
 * Newtonsoft.Json. Within each class the pair is symmetric, so a string made by ToJsonString
 * round-trips through that class's Deserialize. The classes share no state; callers choose the
 * class whose field names match the message they handle.
 */
using System;
using Newtonsoft.Json;

namespace GarreRex
{
    /// <summary>
    /// Opt-in serialization means only members marked JsonProperty are written or read; the
    /// attribute also lets Json.NET reach these internal properties, and each key is the property
    /// name as written, giving {"number":…,"lang":…}.
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    class dialObj
    {
        [JsonProperty]
        internal string number { get; set; }
        [JsonProperty]
        internal string lang { get; set; }

        internal string ToJsonString()
        {
            // No NullValueHandling is set, so unset strings are written as null rather than
            // dropped: number "123" with lang unset gives {"number":"123","lang":null}.
            return JsonConvert.SerializeObject(this);
        }

        internal static dialObj Deserialize(string jsonString)
        {
            // Keys absent from the input leave the property null and unknown keys are ignored; the
            // input "null" returns a null object, a null argument throws ArgumentNullException,
            // and malformed JSON throws a Json.NET exception.
            return JsonConvert.DeserializeObject<dialObj>(jsonString);
        }
    }

    [JsonObject(MemberSerialization.OptIn)]
    class changeLangObj
    {
        [JsonProperty]
        internal string langCode { get; set; }

        internal string ToJsonString()
        {
            return JsonConvert.SerializeObject(this);
        }

        internal static changeLangObj Deserialize(string jsonString)
        {
            return JsonConvert.DeserializeObject<changeLangObj>(jsonString);
        }
    }

    [JsonObject(MemberSerialization.OptIn)]
    class sendDTMFObj
    {
        [JsonProperty]
        internal string dtmf { get; set; }

        internal string ToJsonString()
        {
            return JsonConvert.SerializeObject(this);
        }

        internal static sendDTMFObj Deserialize(string jsonString)
        {
            return JsonConvert.DeserializeObject<sendDTMFObj>(jsonString);
        }
    }

    [JsonObject(MemberSerialization.OptIn)]
    class playTextObj
    {
        [JsonProperty]
        internal string text { get; set; }
        [JsonProperty]
        internal string lang { get; set; }

        internal string ToJsonString()
        {
            return JsonConvert.SerializeObject(this);
        }

        internal static playTextObj Deserialize(string jsonString)
        {
            return JsonConvert.DeserializeObject<playTextObj>(jsonString);
        }
    }

    [JsonObject(MemberSerialization.OptIn)]
    class endCallObj
    {
        /// <summary>
        /// A message without an "end" key deserializes to false, indistinguishable from an explicit
        /// false.
        /// </summary>
        [JsonProperty]
        internal Boolean end { get; set; }

        internal string ToJsonString()
        {
            return JsonConvert.SerializeObject(this);
        }

        internal static endCallObj Deserialize(string jsonString)
        {
            return JsonConvert.DeserializeObject<endCallObj>(jsonString);
        }
    }

    [JsonObject(MemberSerialization.OptIn)]
    class dcUserObj
    {
        /// <summary>
        /// As with end, an absent "dc" key reads as false.
        /// </summary>
        [JsonProperty]
        internal Boolean dc { get; set; }

        internal string ToJsonString()
        {
            return JsonConvert.SerializeObject(this);
        }

        internal static dcUserObj Deserialize(string jsonString)
        {
            return JsonConvert.DeserializeObject<dcUserObj>(jsonString);
        }
    }

    [JsonObject(MemberSerialization.OptIn)]
    class callControlObj
    {
        /// <summary>
        /// Nothing here checks type against a fixed set of values, so any string round-trips
        /// unchanged.
        /// </summary>
        [JsonProperty]
        internal string type { get; set; }

        internal string ToJsonString()
        {
            return JsonConvert.SerializeObject(this);
        }

        internal static callControlObj Deserialize(string jsonString)
        {
            return JsonConvert.DeserializeObject<callControlObj>(jsonString);
        }
    }

    [JsonObject(MemberSerialization.OptIn)]
    class callEventObj
    {
        /// <summary>
        /// Same single "type" key as callControlObj, so JSON from either class deserializes into
        /// the other; only the class the caller picks tells them apart.
        /// </summary>
        [JsonProperty]
        internal string type { get; set; }

        internal string ToJsonString()
        {
            return JsonConvert.SerializeObject(this);
        }

        internal static callEventObj Deserialize(string jsonString)
        {
            return JsonConvert.DeserializeObject<callEventObj>(jsonString);
        }
    }
	
	[JsonObject(MemberSerialization.OptIn)]
    class transcriptionObj
    {
        [JsonProperty]
        internal string text { get; set; }

        internal string ToJsonString()
        {
            return JsonConvert.SerializeObject(this);
        }

        internal static transcriptionObj Deserialize(string jsonString)
        {
            return JsonConvert.DeserializeObject<transcriptionObj>(jsonString);
        }
    }
}
