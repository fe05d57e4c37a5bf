/*
 * Request sent by KeyValueService.GetGroupValues(group), carrying only the group name.
 */
namespace Evolution.Webservice.RestModels
{
    class GetGroupValuesRequest
    {
        public string Group;
    }
}
