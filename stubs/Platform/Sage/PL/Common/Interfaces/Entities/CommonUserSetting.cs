// Stand-in for the platform's stored user setting (user null = common to all users).
namespace Sage.PL.Common.Interfaces.Entities
{
    public class CommonUserSetting
    {
        public int? UserId { get; set; }
        public string App { get; set; }
        public string SettingKey { get; set; }
        public string SettingName { get; set; }
        public string Value { get; set; }
    }
}
