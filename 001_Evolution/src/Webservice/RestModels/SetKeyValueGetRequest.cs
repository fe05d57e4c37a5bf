/*
 * Request built by KeyValueService.SetValue, which fills all four fields, including Override.
 */
namespace Evolution.Webservice.RestModels
{
    class SetKeyValueGetRequest
    {
        public string Group;
        public string Key;
        public string Value;
        public bool Override;
    }
}
