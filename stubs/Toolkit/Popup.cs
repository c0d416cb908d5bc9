// Stands in for CommunityToolkit.Maui.Views.Popup: a view holding content that closes with a result.
[assembly: Microsoft.Maui.Controls.XmlnsDefinition("http://schemas.microsoft.com/dotnet/2022/maui/toolkit", "CommunityToolkit.Maui.Views")]

namespace CommunityToolkit.Maui.Views;

public class Popup : ContentView
{
    internal TaskCompletionSource<object?>? Result;

    public void Close(object? result = null) => Result?.TrySetResult(result);
}
