using System.Windows;

namespace SyriVik
{
    public partial class App : Application
    {
    }
}
