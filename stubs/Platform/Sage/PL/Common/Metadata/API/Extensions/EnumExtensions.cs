// Stand-in for the metadata module's enum helper: the [Description] of a member, else its name.
using System;
using System.ComponentModel;
using System.Reflection;

namespace Sage.PL.Common.Metadata.API.Extensions
{
    public static class EnumExtensions
    {
        public static string GetDescription(this Enum value)
        {
            var field = value.GetType().GetField(value.ToString());
            return field?.GetCustomAttribute<DescriptionAttribute>()?.Description ?? value.ToString();
        }
    }
}
