// Stand-in for the number parsing of Unity's old script language (UnityScript.Lang) that
// LevelManager.cs calls to read saved games back.
using System.Globalization;

namespace UnityScript.Lang
{
    public static class UnityBuiltins
    {
        public static int parseInt(string value)
            => int.TryParse(value, NumberStyles.Integer, CultureInfo.InvariantCulture, out var i) ? i : (int)parseFloat(value);
        public static float parseFloat(string value)
            => float.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out var f) ? f : 0f;
    }
}
