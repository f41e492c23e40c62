namespace ValleTia.StationLogic
{
    /// <summary>
    /// How the pose of an object is translated when it is moved or copied to another task (or work object).
    /// The other names are those the commands use for the same three choices.
    /// </summary>
    public enum InterTaskTranslation
    {
        /// <summary>
        /// Keep the global position.
        /// </summary>
        Keep,
        /// <summary>
        /// Re-base from the source task's mechanism to the target task's mechanism.
        /// </summary>
        Drop,
        /// <summary>
        /// No change: the position relative to the reference frame is kept.
        /// </summary>
        Neutral,

        keep = Keep,
        Standard = Keep,
        Disabled = Keep,
        wobj = Drop,
        ConversionRequired = Drop,
        Enabled = Drop,
        intask = Neutral,
        Affixed = Neutral,
        NotApplicable = Neutral
    }
}
