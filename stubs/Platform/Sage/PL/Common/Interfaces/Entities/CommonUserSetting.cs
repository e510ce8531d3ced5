// Stand-in for the platform's stored user/application setting.
namespace Sage.PL.Common.Interfaces.Entities
{
    public class CommonUserSetting
    {
        public string User { get; set; }
        public string App { get; set; }
        public string SettingKey { get; set; }
        public string SettingName { get; set; }
        public string Value { get; set; }
    }
}
