// Start of the app. Contract for hosts: CreateMauiApp(configure) makes the builder, registers App,
// then calls configure (if given) so a host can add its own services before the app is built.
namespace Cars;

public static class MauiProgram
{
    public static MauiApp CreateMauiApp(Action<MauiAppBuilder>? configure = null)
    {
        var builder = MauiApp.CreateBuilder();
        builder.UseMauiApp<App>();
        configure?.Invoke(builder);
        return builder.Build();
    }
}
