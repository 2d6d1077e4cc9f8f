/*
 * One local mail record from the local_mail config: its id, the reward it grants and the
 * localisation keys of its text and title.
 */
namespace TorreDor
{
    public class LocalMailData
    {
        public string mid;
        public int reward_id;
        public string desc_key;
        public string title_key;
    }
}
