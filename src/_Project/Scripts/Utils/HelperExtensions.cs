/*
 * Small extension methods used across the project: clearing a transform's children, comparing
 * numbers within a tolerance, dropping z from a vector, testing a type, spacing enum names, and
 * shortening key names for display.
 */
using UnityEngine;

namespace _Project.Scripts.Utils
{
    public static class HelperExtensions
    {
        public static void DestroyAllChildren(this Transform transform)
        {
            // Object.Destroy takes effect later in the frame, so the children still exist while
            // this loop walks the transform.
            foreach (Transform child in transform) Object.Destroy(child.gameObject);
        }

        public static bool ApproximatelyEqual(this float a, float b, float tolerance = 0.0001f)
        {
            // The comparison is strict; with the default tolerance, 1 and 1.00005 match, but a
            // difference of exactly the tolerance does not.
            return System.Math.Abs(a - b) < tolerance;
        }

        public static bool ApproximatelyEqual(this double a, double b, double tolerance = 0.0001)
        {
            return System.Math.Abs(a - b) < tolerance;
        }

        public static Vector2 ToVector2(this Vector3 vector3)
        {
            return new Vector2(vector3.x, vector3.y);
        }

        public static bool IsType<T>(this object obj)
        {
            return obj is T;
        }

        public static string PrettyString(this System.Enum @enum)
        {
            // Inserts a space before each capital letter that doesn't start a word; for example,
            // CompressedDustTokens becomes "Compressed Dust Tokens".
            return System.Text.RegularExpressions.Regex.Replace(@enum.ToString(), "(\\B[A-Z])", " $1");
        }

        public static string CompactToString(this KeyCode keyCode)
        {
            // Each Replace runs on the whole string in order, matching substrings anywhere and
            // case-sensitively, so earlier steps shape later ones. For example, KeypadPeriod
            // becomes NPeriod, then N., then K.; BackQuote becomes Back'' through the Quote step
            // and then a backtick. Backslash survives the Slash step because its s is lowercase.
            // Alpha1 becomes 1 and Mouse0 becomes LC. A name no step matches is shown unchanged.
            return keyCode.ToString()
                .Replace("Alpha", "")
                .Replace("Keypad", "N")
                .Replace("JoystickButton", "J")
                .Replace("Joystick1Button", "1\uf11b")
                .Replace("Joystick2Button", "2\uf11b")
                .Replace("Joystick3Button", "3\uf11b")
                .Replace("Joystick4Button", "4\uf11b")
                .Replace("Joystick5Button", "5\uf11b")
                .Replace("Joystick6Button", "6\uf11b")
                .Replace("Joystick7Button", "7\uf11b")
                .Replace("Joystick8Button", "8\uf11b")
                .Replace("Exclaim", "!")
                .Replace("DoubleQuote", "\"")
                .Replace("Hash", "#")
                .Replace("Dollar", "$")
                .Replace("Percent", "%")
                .Replace("Ampersand", "&")
                .Replace("Quote", "''")
                .Replace("LeftParen", "(")
                .Replace("RightParen", ")")
                .Replace("Asterisk", "*")
                .Replace("Plus", "+")
                .Replace("Comma", ",")
                .Replace("Minus", "-")
                .Replace("Period", ".")
                .Replace("Slash", "/")
                .Replace("Colon", ":")
                .Replace("Semicolon", ";")
                .Replace("Less", "<")
                .Replace("Equals", "=")
                .Replace("Greater", ">")
                .Replace("Question", "?")
                .Replace("At", "@")
                .Replace("LeftBracket", "[")
                .Replace("Backslash", "\\")
                .Replace("RightBracket", "]")
                .Replace("Caret", "^")
                .Replace("Underscore", "_")
                .Replace("Back''", "`")
                .Replace("LeftCurlyBracket", "{")
                .Replace("VerticalBar", "|")
                .Replace("RightCurlyBracket", "}")
                .Replace("Tilde", "~")
                .Replace("Delete", "Del")
                .Replace("N.", "K.")
                .Replace("NDivide", "K/")
                .Replace("NMultiply", "K*")
                .Replace("N-", "K-")
                .Replace("N+", "K+")
                .Replace("N=", "K=")
                .Replace("UpArrow", "\uf35b")
                .Replace("DownArrow", "\uf358")
                .Replace("RightArrow", "\uf35a")
                .Replace("LeftArrow", "\uf359")
                .Replace("Insert", "Ins")
                .Replace("Home", "Hm")
                .Replace("PageUp", "Pg\uf35b")
                .Replace("PageDown", "Pg\uf358")
                .Replace("Mouse0", "LC")
                .Replace("Mouse1", "RC")
                .Replace("Mouse2", "MC")
                .Replace("Mouse3", "M3")
                .Replace("Mouse4", "M4")
                .Replace("Mouse5", "M5")
                .Replace("Mouse6", "M6");
        }
    }
}
