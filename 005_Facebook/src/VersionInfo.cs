/*
 * Build metadata held as six strings, with built-in defaults returned when no resource is found.
 * FromString and ToString round-trip a newline-separated form in field order, with newlines inside
 * Notes escaped as #n.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class VersionInfo
{
    public string BuildNumber = "14";
    public string Date = "The day after yesterday";
    public string Major = "1";
    public string Minor = "0";
    public string Notes = "Nix";
    public string Revision = "1234";

    public static readonly string VersionInfoFolder = "Resources";
    public static readonly string VersionInfoFileName = "VersionInfo";
    public static readonly string VersionInfoFileNameExt = VersionInfoFileName + ".txt";
    public static readonly string VersionInfoPath = VersionInfoFolder + "/" + VersionInfoFileNameExt;

    public static VersionInfo Load(string path)
    {
        // Resources.Load expects a path relative to a Resources folder and without an extension,
        // such as VersionInfoFileName.
        var textAsset = Resources.Load(path) as TextAsset;
        if (textAsset == null)
        {
            return new VersionInfo();
        }
        return FromString(textAsset.text);
    }

    public static VersionInfo FromString(string s)
    {
        // Needs at least six lines, otherwise an indexer throws IndexOutOfRangeException; Windows
        // line endings leave a trailing carriage return on every field followed by a line break.
        var infoStrings = s.Split('\n');
        return new VersionInfo
        {
            BuildNumber = infoStrings[0],
            Date = infoStrings[1],
            Major = infoStrings[2],
            Minor = infoStrings[3],
            Notes = infoStrings[4].Replace("#n", "\n"),
            Revision = infoStrings[5]
        };
    }

    public override string ToString()
    {
        return String.Format("{0}\n{1}\n{2}\n{3}\n{4}\n{5}", BuildNumber, Date, Major, Minor, Notes.Replace("\n", "#n"),
            Revision);
    }
}
