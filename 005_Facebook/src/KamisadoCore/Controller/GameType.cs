namespace KamisadoCore.Controller
{
    /// <summary>
    /// AI is the same value as Local: offline games, with or without computer players, are local
    /// games for the views. The default value is not Online.
    /// </summary>
    public enum GameType
    {
        Local = 0,
        AI = Local,
        Online = 1
    }
}
