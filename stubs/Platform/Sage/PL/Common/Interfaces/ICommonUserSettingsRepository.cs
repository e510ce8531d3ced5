// Stand-in for the platform's settings table (user, application, key, name -> value), kept in memory.
using System.Collections.Generic;
using System.Linq;
using Sage.PL.Common.Interfaces.Entities;

namespace Sage.PL.Common.Interfaces
{
    public interface ICommonUserSettingsRepository
    {
        CommonUserSetting ReadSetting(string user, string app, string settingKey, string settingName);

        List<CommonUserSetting> ReadSettings(string user, string app, string settingKey);

        void SaveSetting(CommonUserSetting setting);
    }

    public class CommonUserSettingsRepository : ICommonUserSettingsRepository
    {
        private readonly List<CommonUserSetting> settings = new List<CommonUserSetting>();

        public CommonUserSetting ReadSetting(string user, string app, string settingKey, string settingName)
        {
            return ReadSettings(user, app, settingKey).FirstOrDefault(s => s.SettingName == settingName);
        }

        public List<CommonUserSetting> ReadSettings(string user, string app, string settingKey)
        {
            return settings.Where(s => s.User == user && s.App == app && s.SettingKey == settingKey)
                .Select(Copy).ToList();
        }

        public void SaveSetting(CommonUserSetting setting)
        {
            settings.RemoveAll(s => s.User == setting.User && s.App == setting.App && s.SettingKey == setting.SettingKey && s.SettingName == setting.SettingName);
            settings.Add(Copy(setting));
        }

        private static CommonUserSetting Copy(CommonUserSetting s)
        {
            return new CommonUserSetting { User = s.User, App = s.App, SettingKey = s.SettingKey, SettingName = s.SettingName, Value = s.Value };
        }
    }
}
