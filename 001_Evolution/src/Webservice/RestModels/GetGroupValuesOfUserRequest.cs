/*
 * Request sent by KeyValueService.GetGroupValues(userId, group); the constructor sets both of its
 * fields.
 */
namespace Evolution.Webservice.RestModels
{
    class GetGroupValuesOfUserRequest
{
    public int UserId;
    public string Group;

        public GetGroupValuesOfUserRequest(int userId, string @group)
        {
            UserId = userId;
            Group = @group;
        }
    }
}
