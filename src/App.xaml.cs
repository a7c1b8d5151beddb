using System.Windows;

namespace GALVOTIX.App.Wpf.Encoding
{
    /// <summary>
    /// Interaktionslogik für "App.xaml"
    /// </summary>
    public partial class App
    {
    }
}
