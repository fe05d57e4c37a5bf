/*
 * String constants naming action channels, each value spelled exactly like its identifier.
 */
namespace Evolution
{
    /// <summary>
    /// These are const, so their text is copied into each calling assembly at compile time.
    /// Changing a value means rebuilding those callers, or they keep the old text.
    /// </summary>
    public static class ActionChannels
    {
        public const string DEFAULT = "DEFAULT";
        public const string DEBUG = "DEBUG";
        public const string PLAYER = "PLAYER";
        public const string QUESTS = "QUESTS";
        public const string TRIGGERS = "TRIGGERS";
        public const string PARTICLES = "PARTICLES";
        public const string MISC = "MISC";
        public const string TIMER = "TIMER";
        public const string NOISE = "NOISE";
        public const string TRIGGERCOMPONENTS = "TRIGGERCOMPONENTS";
        public const string GAMEOBJECTS = "GAMEOBJECTS";
        public const string PAUSE = "PAUSE";
        public const string GUIINVISIBLE = "GUIINVISIBLE";
        public const string TUTORIAL = "TUTORIAL";
        public const string CAMERA = "CAMERA";
        public const string LEXICON = "LEXICON";
        public const string HARVEST = "HARVEST";
    }
}
