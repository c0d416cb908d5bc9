/*
 * Shows locations fetched from the API, grouped by their location value, and opens a popup for
 * adding one. Each time the page appears it hides the Shell back button and reloads: groups refill
 * Items and the distinct non-blank names replace LocationsList, which is passed to the popup. The
 * press and release handlers shrink and restore the Border two levels above the button.
 */
using Cars.Models;
using Cars.Popups;
using CommunityToolkit.Maui.Views;
using System.Collections.ObjectModel;

namespace Cars.Pages;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class EditLocationPage : ContentPage
{
    public ObservableCollection<LocationGroup> Items { get; set; }
        = new ObservableCollection<LocationGroup>();

    private readonly ApiService _apiService = new ApiService();
    public List<string> LocationsList { get; set; } = new();

    public EditLocationPage()
    {
        // The template has to be in Resources before InitializeComponent, so that the XAML can
        // resolve it while it loads.
        Resources["LocationItemTemplate"] = CreateLocationItemTemplate();
        InitializeComponent();
        BindingContext = this;
    }

    /// <summary>
    /// Each item becomes a two-column grid, with racks on the left and shelfs on the right, both
    /// bound to the item itself.
    /// </summary>
    internal static DataTemplate CreateLocationItemTemplate() => new DataTemplate(() =>
    {
        var grid = new Grid
        {
            ColumnDefinitions =
            {
                new ColumnDefinition(GridLength.Star),
                new ColumnDefinition(GridLength.Star)
            },
            Padding = new Thickness(4)
        };

        var racksLabel = new Label
        {
            TextColor = Colors.Black,
            FontSize = 13
        };
        racksLabel.SetBinding(Label.TextProperty, new Binding("racks", stringFormat: "Стеллаж: {0}"));
        grid.Children.Add(racksLabel);

        var shelfsLabel = new Label
        {
            TextColor = Colors.Black,
            FontSize = 13
        };
        Grid.SetColumn(shelfsLabel, 1);
        shelfsLabel.SetBinding(Label.TextProperty, new Binding("shelfs", stringFormat: "Количество полок: {0}"));
        grid.Children.Add(shelfsLabel);

        return grid;
    });

    protected override void OnAppearing()
    {
        base.OnAppearing();
        Shell.SetBackButtonBehavior(this, new BackButtonBehavior
        {
            IsVisible = false
        });
        // LoadData is async void and is not awaited, so the page appears before the data arrives.
        LoadData();
    }

    private async void LoadData()
    {
        var locations = await _apiService.GetLocationsAsync();

        // ---- Заполнение Items ----
        var grouped = locations
            .GroupBy(x => x.location)
            .Select(g => new LocationGroup
            {
                Key = g.Key,
                Items = g.ToList()
            })
            .ToList();

        // The page clears Items before refilling it, so reappearing does not duplicate groups.
        Items.Clear();
        foreach (var group in grouped)
            Items.Add(group);
        // Blank names still form a group above but are left out here, so locations "A", "A" and ""
        // give ["A"].
        LocationsList = locations
                .Select(x => x.location)
                .Where(x => !string.IsNullOrWhiteSpace(x))
                .Distinct()
                .ToList();

        OnPropertyChanged(nameof(Items));
    }
    async void OnPressed(object sender, EventArgs e)
    {
        // The Border is reached only when it is exactly two levels above the button.
        if (sender is Button button &&
            button.Parent?.Parent is Border border)
        {
            await border.ScaleTo(0.96, 80);
        }
    }

    async void OnReleased(object sender, EventArgs e)
    {
        if (sender is Button button &&
            button.Parent?.Parent is Border border)
        {
            await border.ScaleTo(1, 80);
        }
    }

    private async void Button_Clicked(object sender, EventArgs e)
    {
        await Navigation.PopAsync();
    }

    private async void Button_Clicked_1(object sender, EventArgs e)
    {
        await this.ShowPopupAsync(new AddingLocation(LocationsList));
    }
}
