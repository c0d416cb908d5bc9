// Stands in for CommunityToolkit.Maui.Views.Popup: a view holding content that closes with a result.
namespace CommunityToolkit.Maui.Views;

public class Popup : ContentView
{
    internal TaskCompletionSource<object?>? Result;

    public void Close(object? result = null) => Result?.TrySetResult(result);
}
