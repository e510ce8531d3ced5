// Stand-in for the common definitions library's enum extensions: the Description of a member.
using System;
using System.ComponentModel;
using System.Reflection;

namespace Lorvomex.Common.Defs
{
    public static class EnumExtensions
    {
        public static string GetDescription(this Enum value)
        {
            return value.GetType().GetField(value.ToString())?.GetCustomAttribute<DescriptionAttribute>()?.Description ?? value.ToString();
        }
    }
}
