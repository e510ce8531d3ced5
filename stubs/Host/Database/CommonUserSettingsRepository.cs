// Stand-in for the platform's user settings repository, over the in-memory settings.
using System.Collections.Generic;
using System.Linq;
using Sage.PL.Common.Interfaces;
using Sage.PL.Common.Interfaces.Entities;

namespace FK.Host.Database
{
    public class CommonUserSettingsRepository : ICommonUserSettingsRepository
    {
        private readonly InMemoryDatabase db;

        public CommonUserSettingsRepository(InMemoryDatabase db)
        {
            this.db = db;
        }

        public CommonUserSetting ReadSetting(int? userId, string app, string settingKey, string settingName)
        {
            return db.CommonUserSettings.FirstOrDefault(s => s.UserId == userId && s.App == app && s.SettingKey == settingKey && s.SettingName == settingName);
        }

        public void SaveSetting(CommonUserSetting setting)
        {
            db.CommonUserSettings.RemoveAll(s => s.UserId == setting.UserId && s.App == setting.App && s.SettingKey == setting.SettingKey && s.SettingName == setting.SettingName);
            db.CommonUserSettings.Add(setting);
        }

        public IEnumerable<CommonUserSetting> ReadSettings(int? userId, string app, string settingName)
        {
            return db.CommonUserSettings.Where(s => s.UserId == userId && s.App == app && s.SettingName == settingName).ToList();
        }
    }
}
