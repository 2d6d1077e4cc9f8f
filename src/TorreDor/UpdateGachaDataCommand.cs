/*
 * Rebuilds the user's avatar data from their gacha data and the avatar item dictionary;
 * ExecuteGMCommand dispatches it after adding gacha items.
 */
using strange.extensions.command.impl;

namespace TorreDor
{
    public class UpdateGachaDataCommand :Command
    {
        [Inject]
        public IAvatarItemDic avatarItemdic{ get; set;}

        [Inject]
        public IUser user{ get; set;}

        public override void Execute ()
        {
            user.avatarData.UpdateAvatarData (user.gachaData, avatarItemdic);
        }

    }
}
