/*
 * Loads VersionInfo in Awake and exposes it as bindable properties. VersionNumber joins
 * Major.Minor.BuildNumber.Revision, giving 1.0.14.1234 for the defaults, and Notes copies the
 * notes. Each setter notifies only when the value actually changes.
 */
using Foundation.Databinding;
using UnityEngine;

public class VersionInfoViewModel : ObservableBehaviour
{
    [SerializeField]
    string _versionNumber;
    public string VersionNumber
    {
        get { return _versionNumber; }
        set
        {
            if (_versionNumber == value)
            {
                return;
            }
            _versionNumber = value;
            NotifyProperty("VersionNumber", value);
        }
    }

    [SerializeField]
    private string _notes;
    public string Notes
    {
        get { return _notes; }
        set
        {
            if (_notes == value)
            {
                return;
            }
            _notes = value;
            NotifyProperty("Notes", value);
        }
    }

    private VersionInfo info;

    protected override void Awake()
    {
        // Passes the bare file name, which is the Resources-relative path that Load expects.
        info = VersionInfo.Load(VersionInfo.VersionInfoFileName);
        VersionNumber = info.Major + "." + info.Minor + "." + info.BuildNumber + "." + info.Revision;

        Notes = info.Notes;

        base.Awake();
    }
}
