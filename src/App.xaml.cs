using System.Windows;

namespace Presentation_RC_Server
{
    /// <summary>
    /// App.xaml 的逻辑
    /// </summary>
    public partial class App : Application
    {
    }
}
