/*
 * Holds a device's credentials and user id, and formats the id for display.
 */
namespace Alsanor.Services.Authentication
{
    public class UserContext
    {
        public string password { get;  private set; }
        public string device_id { get;  private set; }
        public string user_id { get;  private set; }

        public UserContext(string device_id, string password, string user_id){
            this.device_id = device_id;
            this.password = password;
            this.user_id = user_id;
        }

        public string ReadableUserId{ 
            get
            {
                // Needs at least 8 characters or Substring throws; "ABCDEFGHIJ" becomes
                // "ABCD-EFGH-IJ", and exactly 8 characters gives a trailing dash.
                return user_id.Substring(0,4) + "-" + user_id.Substring(4, 4) + "-" + user_id.Substring(8);
            }
        }
    }
}
