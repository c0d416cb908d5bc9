/*
 * Shows parts fetched from ApiService, narrowed by three optional filters (category, condition,
 * status) and the search-bar text. Each appearance clears the search text and reloads with the
 * current filters. Typing is debounced through the shared _cts, and the filter popup rewrites the
 * filter fields and then reruns the appearance logic. Buttons shrink their card while pressed, go
 * back, or open a part's page by its id.
 */
using Cars.Models;
using Cars.Popups;
using CommunityToolkit.Maui.Views;

namespace Cars.Pages;

public partial class AllParts : ContentPage
{
    private readonly ApiService _apiService = new();
    /// <summary>
    /// Replaced on every text change, so the token held by an earlier search reports cancellation.
    /// </summary>
    private CancellationTokenSource _cts;
    /// <summary>
    /// A null filter is passed to the query as null; these fields change only through the filter
    /// popup.
    /// </summary>
    private string? _category = null;
    private string? _condition = null;
    private string? _status = null;
    public AllParts()
    {
        InitializeComponent();
    }

    protected override async void OnAppearing()
    {
        base.OnAppearing();

        Shell.SetBackButtonBehavior(this, new BackButtonBehavior { IsVisible = false });

        SearchBar.Text = null;
        await SearchParts();
    }

    private async void OnSearchTextChanged(object sender, TextChangedEventArgs e)
    {
        var query = e.NewTextValue;

        // Each keystroke cancels the pending delay or the running search, so only the text that
        // stays unchanged for 300 ms fills the list.
        _cts?.Cancel();
        _cts = new CancellationTokenSource();
        var token = _cts.Token;

        try
        {
            await Task.Delay(300, token);

            if (string.IsNullOrWhiteSpace(query))
            {
                await SearchParts(token: token);
                return;
            }

            await SearchParts(query, token);
        }
        catch (TaskCanceledException) { }
    }

    private async Task SearchParts(string? query = null, CancellationToken token = default)
    {
        var parts = await _apiService.GetPartsAsync(status: _status, category: _category, condition: _condition, query: query);

        // The request itself is not cancelled; a reply that arrives after a newer keystroke is
        // dropped here, so a slow older reply cannot overwrite newer results.
        if (!token.IsCancellationRequested)
            PartsCollection.ItemsSource = parts;
    }

    private async void OnPressed(object sender, EventArgs e)
    {
        // Expects the card to be the button's grandparent; any other layout skips the animation.
        if (sender is Button btn && btn.Parent?.Parent is Border card)
        {
            await card.ScaleTo(0.96, 80);
        }
    }

    private async void OnReleased(object sender, EventArgs e)
    {
        if (sender is Button btn && btn.Parent?.Parent is Border card)
        {
            await card.ScaleTo(1, 80);
        }
    }

    private async void Button_Clicked_2(object sender, EventArgs e)
    {
        await Navigation.PopAsync();
    }

    private async void Button_Clicked(object sender, EventArgs e)
    {
        dynamic? result = await this.ShowPopupAsync(new FilterParts(_category, _condition, _status));

        // A null result, such as a dismissed popup, keeps the current filters.
        if (result != null)
        {
            _category = result.Category;
            _condition = result.Condition;
            _status = result.Status;
            // Reloads with the new filters, but also clears the search text.
            OnAppearing();
        }
    }

    private async void Button_Clicked_1(object sender, EventArgs e)
    {
        if (sender is Button btn && btn.CommandParameter is long id)
        {
            await Navigation.PushAsync(new OnePart(id));
        }
    }
}
