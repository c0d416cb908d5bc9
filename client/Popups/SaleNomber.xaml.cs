using CommunityToolkit.Maui.Views;

namespace Cars.Popups;

public partial class SaleNomber : Popup
{
    private readonly ApiService _apiService = new ApiService();
    private List<long> _ids = new List<long>();

    /// <summary>
    /// The chosen open sale, or 0 for a new one.
    /// </summary>
    public long saleid => SalePicker.SelectedIndex > 0 ? _ids[SalePicker.SelectedIndex - 1] : 0;

    public SaleNomber()
    {
        InitializeComponent();
        LoadIds();
    }

    private async void LoadIds()
    {
        _ids = await _apiService.GetIdSales();
        // The first item is always a new sale; the open sales follow in the order of _ids.
        var items = new List<string> { "Новая продажа" };
        items.AddRange(_ids.Select(id => $"Продажа №{id}"));
        SalePicker.ItemsSource = items;
        SalePicker.SelectedIndex = 0;
    }

    private void Button_Clicked(object sender, EventArgs e)
    {
        Close(this);
    }

    private void Button_Clicked_1(object sender, EventArgs e)
    {
        Close(null);
    }
}
