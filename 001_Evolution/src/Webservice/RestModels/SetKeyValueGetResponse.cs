/*
 * Plain model holding group, key and value strings.
 */
namespace Evolution.Webservice.RestModels
{
    class SetKeyValueGetResponse
    {
        public string Group;
        public string Key;
        public string Value;
    }
}
