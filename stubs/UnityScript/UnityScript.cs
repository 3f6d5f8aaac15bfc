// Stand-in for the helpers of Unity's old script languages (UnityScript.Lang and Boo.Lang.Runtime)
// that LevelManager.cs calls: parsing, length, reading a static member by name, joining a string.
using System;
using System.Globalization;
using System.Reflection;

namespace UnityScript.Lang
{
    public static class UnityBuiltins
    {
        public static int parseInt(string value)
            => int.TryParse(value, NumberStyles.Integer, CultureInfo.InvariantCulture, out var i) ? i : (int)parseFloat(value);
        public static int parseInt(float value) => (int)value;
        public static float parseFloat(string value)
            => float.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out var f) ? f : 0f;
        public static float parseFloat(int value) => value;
    }

    public static class Extensions
    {
        public static int get_length(Array a) => a.Length;
        public static int get_length(string s) => s.Length;
    }

    public static class UnityRuntimeServices
    {
        /// <summary>A member's value by name; a Type as target reads a static member.</summary>
        public static object GetProperty(object target, string name)
        {
            var type = target as Type ?? target.GetType();
            var instance = target is Type ? null : target;
            const BindingFlags flags = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static | BindingFlags.Instance;
            var field = type.GetField(name, flags);
            if (field != null) return field.GetValue(instance);
            var property = type.GetProperty(name, flags);
            if (property != null) return property.GetValue(instance);
            throw new MissingMemberException(type.Name, name);
        }
    }
}

namespace Boo.Lang.Runtime
{
    public static class RuntimeServices
    {
        public static string op_Addition(string a, object b) => a + Convert.ToString(b, CultureInfo.InvariantCulture);
    }
}
