/*
 * Count and board index recorded while a super gem is created.
 */
namespace TorreDor {
    public class CreatingSuperGem : Hex4Component {
        public int count;
        public int index;
    }

}
