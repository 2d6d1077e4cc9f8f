using Alsanor.Foundation.Json;
using TorreDor;

namespace TorreDor {
    public class Social : ISocial {
        /// <summary>
        /// 表示GetPlayWithFriends()的结果  控制是否在下一层展示p.w.f 的红点
        /// </summary>
        /// <value><c>true</c> if show play with friends; otherwise, <c>false</c>.</value>
        public bool showPlayWithFriends { get; set; }

    }
}
