/*
 * The app's shell; its constructor only loads the layout from its XAML.
 */
namespace Cars;

public partial class AppShell : Shell
{
    public AppShell()
    {
        InitializeComponent();
    }
}
