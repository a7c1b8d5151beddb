namespace System.Windows.Markup
{
    /// <summary>
    /// Test stand-in for WPF's MarkupExtension, which can't load here, so that TranslatedLabel
    /// compiles into the tests.
    /// </summary>
    public abstract class MarkupExtension
    {
        public abstract object ProvideValue(IServiceProvider serviceProvider);
    }
}
