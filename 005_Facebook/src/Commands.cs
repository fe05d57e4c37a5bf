/// <summary>
/// Named command identifiers, from starting a new game through deleting stored player prefs.
/// </summary>
public enum Commands
{
    StartNewGameButtonClicked,
    RegisterClickedCommand,
    UpdateSessions,
    ChallengeRandomUserCommand,
    LogoutCommand,
    ResumeGameCommand,
    FindLiveMatch,
    ForfeitMatchCommand,
    DeletePlayerPrefsCommand,
};
