namespace GALVOTIX.App.Wpf.Encoding
{
    /// <summary>
    /// Outcome of one file in a run; each value has its own status text.
    /// </summary>
    public enum States
    {
        NoError,
        UnknownError,
        FileNotFoundError,
        FileCanNotBeWrittenError,
        FileOverwrite,
        FileNotOverwrite,
        NoPasswordError,
        EncodingDllError,
        PasswordToLong,
        FileOffsetNegativeError,
        FileLengthNegativeError
    }
}
