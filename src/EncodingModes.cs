namespace GALVOTIX.App.Wpf.Encoding
{
    /// <summary>
    /// What a run does with the queued files; EncryptMode is the mode at start.
    /// </summary>
    public enum EncodingModes
    {
        EncryptMode,
        DecryptMode
    }
}
