/*
 * Reply decoded by KeyValueService.GetValue, which passes on only Value; the parameterless
 * constructor is marked for Newtonsoft.
 */
using System;
using Newtonsoft.Json;

namespace Evolution.Webservice.RestModels
{
    [Serializable]
    public class GetKeyValueGetResponse
    {
        public string Group;

        public string Key;

        public string Value;

        [JsonConstructor]
        public GetKeyValueGetResponse() { }
    }
}
