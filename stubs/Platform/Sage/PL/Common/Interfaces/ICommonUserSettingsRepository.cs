// Stand-in for the platform's user settings repository.
using System.Collections.Generic;
using Sage.PL.Common.Interfaces.Entities;

namespace Sage.PL.Common.Interfaces
{
    public interface ICommonUserSettingsRepository
    {
        CommonUserSetting ReadSetting(int? userId, string app, string settingKey, string settingName);
        IEnumerable<CommonUserSetting> ReadSettings(int? userId, string app, string settingName);
        void SaveSetting(CommonUserSetting setting);
    }
}
