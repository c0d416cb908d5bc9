namespace Cars {
    public partial class App : System.Windows.Application {
    }
}
