// Stand-in for the platform tools' enum helper: the [Description] of a member, else its name.
using System;
using System.ComponentModel;
using System.Reflection;

namespace Sage.PL.Common.Tools
{
    public static class EnumExtensions
    {
        public static string GetDescription(this Enum value)
        {
            return value.GetType().GetField(value.ToString())?.GetCustomAttribute<DescriptionAttribute>()?.Description ?? value.ToString();
        }
    }
}
