// Stands in for CommunityToolkit.Maui's ShowPopupAsync extensions: the popup is shown as a modal page
// and the task completes with the result passed to Close. The page is popped after the caller has
// taken the result, so the page below appears again with what the caller made of it.
namespace CommunityToolkit.Maui.Views;

public static class PopupExtensions
{
    public static async Task<object?> ShowPopupAsync(this Page page, Popup popup)
    {
        var done = new TaskCompletionSource<object?>();
        popup.Result = done;
        var host = new ContentPage { Content = popup };
        await page.Navigation.PushModalAsync(host);
        var result = await done.Task;
        page.Dispatcher.Dispatch(() => page.Navigation.PopModalAsync());
        return result;
    }

    public static async Task<object?> ShowPopupAsync<T>(this Page page, T popup) where T : Popup
        => await ShowPopupAsync(page, (Popup)popup);
}
