using System.Collections.Generic;

namespace TorreDor
{
    /// <summary>
    /// Updateable registry of IBuff keyed by int id, with getBuffById and a settable
    /// ILocalizationService.
    /// </summary>
    public interface IBuffDic : IUpdateable
    {
        ILocalizationService localizationService { get; set; }

        IDictionary<int, IBuff> buffs { get; }

        IBuff getBuffById(int id);
    }
}
