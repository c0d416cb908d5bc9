/*
 * Shows a list of cars fetched through ApiService, narrowed by five filter values and optional
 * search text. Typing in the search bar waits 300 ms, then searches; a newer keystroke cancels the
 * older one through the shared token source. The filter popup writes the filter fields, then
 * OnAppearing clears the search text and reloads the list. Press and release handlers scale the
 * Border around a button, and Button_Clicked opens a page chosen by the button's ClassId.
 */
using Cars.Models;
using Cars.Popups;
using CommunityToolkit.Maui.Views;

namespace Cars;

public partial class AllCars : ContentPage
{
    /// <summary>
    /// Belongs to the most recent keystroke; the next keystroke cancels it.
    /// </summary>
    CancellationTokenSource _cts;
    /// <summary>
    /// These five filters start null and keep their values until the filter popup returns a result.
    /// </summary>
    int? _year1;
    int? _year2;
    string _fuel;
    string _transmission;
    string _status;
    private readonly ApiService _apiService = new ApiService();
    public AllCars()
	{
		InitializeComponent();
	}
    protected override async void OnAppearing()
    {
        base.OnAppearing();
        Shell.SetBackButtonBehavior(this, new BackButtonBehavior { IsVisible = false });
        SearchBar.Text = null;
        await SearchCars();
    }
    private async void OnSearchTextChanged(object sender, TextChangedEventArgs e)
    {
        string query = e.NewTextValue;
        // Cancels the pending delay, or the running search, from the previous keystroke so only the
        // latest text fills the list.
        _cts?.Cancel();
        _cts = new CancellationTokenSource();
        var token = _cts.Token;
        try
        {
            // If cancelled during this delay, the TaskCanceledException is caught below and no
            // search runs.
            await Task.Delay(300, token);
            if (string.IsNullOrWhiteSpace(query))
            {
                await SearchCars(token: token);
                return;
            }
            else
            {
                await SearchCars(query, token);
            }
        }
        catch (TaskCanceledException)
        {
        }
    }
    private async Task SearchCars(string query = null, CancellationToken token = default)
    {
        // The token is not passed to the request, so a stale request still finishes; the check
        // below drops its list, e.g. a search for "a" that is still running when "ab" is typed.
        List<Car> cars = await _apiService.GetCarsAsync(_status, _transmission, _fuel, _year1, _year2, query);
        if (!token.IsCancellationRequested)
            CarsCollection.ItemsSource = cars;
    }
    private async void OnPressed(object sender, EventArgs e)
    {
        // Only a button whose grandparent is a Border is animated.
        if (sender is Button btn && btn.Parent?.Parent is Border border)
        {
            await border.ScaleTo(0.96, 80);
        }
    }
    private async void Button_Clicked_1(object sender, EventArgs e)
    {
        await Navigation.PopAsync();
    }

    private async void OnReleased(object sender, EventArgs e)
    {
        if (sender is Button btn && btn.Parent?.Parent is Border border)
        {
            await border.ScaleTo(1, 80);
        }
    }

    private async void Button_Clicked(object sender, EventArgs e)
    {
        if (sender is Button btn && !string.IsNullOrEmpty(btn.ClassId))
        {
            Page page = null;
            switch (btn.ClassId)
            {
                case "1":
                    page = new Pages.AddCar();
                    break;
                case "2":
                    // Matches only a boxed long, not an int.
                    if(btn.CommandParameter is long id)
                    {
                        page = new Pages.OneCar(id);
                    }
                    break;
            }
            await Navigation.PushAsync(page);
        }
    }

    private async void FiltersButton_Clicked(object sender, EventArgs e)
    {
        dynamic result = await this.ShowPopupAsync(new FilterCars(_year1, _year2, _fuel, _transmission, _status));
        // A null result leaves the current filters unchanged.
        if (result != null)
        {
            _year1 = result.Year1;
            _year2 = result.Year2;
            _fuel = result.Fuel;
            _transmission = result.Transmission;
            _status = result.Status;
            // Reused so the search text is cleared and the list is reloaded with the new filters.
            OnAppearing();
        }
    }
}
