/*
 * Body of a refused social association (403, 412, 428): the users the social id is already tied
 * to, and the other ids of this provider that are tied to users.
 */
namespace Alsanor.CoreServices.Identity
{
    public class AssociationResponse
    {
        public string[] user_ids;
        public SocialNetworkId[] other_social_network_ids;

        public class SocialNetworkId
        {
            public string user_id;
            public string sn_id;
        }
    }

    /// <summary>
    /// Body of a created user.
    /// </summary>
    public class NewUser
    {
        public string user_id;
    }
}
