/*
 * KeyValueService.GetValue sets only Group and Key, so Value serializes as null and Override as
 * false.
 */
namespace Evolution.Webservice.RestModels
{
    class GetKeyValueGetRequest
    {
        public string Group;
        public string Key;
        public string Value;
        public bool Override;
    }
}
