/*
 * Password change request. Its constructor fills all three public fields, which Newtonsoft
 * serializes under their field names.
 */
namespace Evolution.Webservice.RestModels
{
    class ChangePasswordRequest {
        public int UserId;
        public string OldPassword;
        public string NewPassword;

        public ChangePasswordRequest(int userId, string oldPassword, string newPassword)
        {
            UserId = userId;
            OldPassword = oldPassword;
            NewPassword = newPassword;
        }
    }
}
