namespace Assets.Scripts.Events
{
    /// <summary>
    /// GameCore, BattleUI and ScrollingBg index their per-act data by (int)act, so Act_1 to Epilogue
    /// are 0 to 3.
    /// </summary>
    public enum Act
    {
        Act_1,
        Act_2,
        Act_3,
        Epilogue,
        Prologue
    }
}
