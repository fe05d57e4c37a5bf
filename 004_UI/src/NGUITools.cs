/*
 * Formats an object's type name, plus an optional method name, as a string.
 */
using UnityEngine;

public static class NGUITools
{
    public static string GetFuncName(object obj, string method)
    {
        if (obj == null) return "<null>";
        var s = obj.GetType().ToString();
        // Keeps only the text after the last '/', unless that slash is at index 0. For example,
        // type Foo.Bar with method "Run" gives "Foo.Bar/Run".
        var last = s.LastIndexOf('/');
        if (last > 0) s = s.Substring(last + 1);
        return string.IsNullOrEmpty(method) ? s : s + "/" + method;
    }
}
