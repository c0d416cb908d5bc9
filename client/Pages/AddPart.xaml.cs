/*
 * A form page that adds a part to one car, whose id, VIN, brand and model come in through the
 * constructor. Location, rack and shelf are chained pickers fed from the locations list loaded at
 * start: choosing a location narrows the racks, and a rack's shelf count gives the shelf numbers.
 * Locs is shared by the loader and both picker handlers. Saving sends a Part tied to the car's id,
 * with the optional photo, to ApiService.UploadPartAsync, then reports the result and goes back on
 * success.
 */
using Cars.Models;

namespace Cars.Pages;

public partial class AddPart : ContentPage
{
    private readonly ApiService _apiService = new ApiService();
    /// <summary>
    /// Each entry pairs a location with a rack and that rack's shelf count; a location can repeat
    /// across entries, hence Distinct when listing them.
    /// </summary>
    private List<Locations> Locs = new List<Locations>();
    private FileResult? _selectedFile;
    /// <summary>
    /// The id of the car that every saved part is attached to.
    /// </summary>
    private long _carid;
    private bool _isSaving = false;

    public AddPart(long carid, string vin, string brand, string model)
    {
        InitializeComponent();
        Shell.SetBackButtonBehavior(this, new BackButtonBehavior { IsVisible = false });
        _carid = carid;
        TitleCar.Text = $"{brand} {model}";
        VinLabel.Text = $"VIN: {vin}";
        // LoadLocation is async void, so the constructor returns before the list arrives; until
        // then Locs is empty and the handlers find no racks.
        LoadLocation();
    }

    private async void OnPressed(object sender, EventArgs e)
    {
        if (sender is Button btn && btn.Parent?.Parent is Border border)
            await border.ScaleTo(0.96, 80);
    }

    private async void OnReleased(object sender, EventArgs e)
    {
        if (sender is Button btn && btn.Parent?.Parent is Border border)
            await border.ScaleTo(1.0, 80);
    }

    private async void LoadLocation()
    {
        Locs = await _apiService.GetLocationsAsync();
        // Entries (A, 1), (A, 2), (B, 1) give the locations A and B.
        LocationPicker.ItemsSource = Locs.Select(l => l.location).Distinct().ToList();
    }

    private void LocationPicker_SelectedIndexChanged(object sender, EventArgs e)
    {
        // A new location offers its own racks; the previous rack and shelf no longer apply.
        var selectedLocation = LocationPicker.SelectedItem as string;
        RackPicker.ItemsSource = Locs.Where(l => l.location == selectedLocation).Select(l => l.racks).Distinct().ToList();
        RackPicker.SelectedIndex = -1;
        ShelfPicker.ItemsSource = null;
    }

    private void RackPicker_SelectedIndexChanged(object sender, EventArgs e)
    {
        var selectedLocation = LocationPicker.SelectedItem as string;
        var selectedRack = RackPicker.SelectedItem as string;
        // This is null when nothing matches, such as when no rack is selected; then, as with a
        // missing or zero shelf count, the shelf picker is emptied. A count of 3 offers "1", "2",
        // "3".
        var rack = Locs.FirstOrDefault(l => l.location == selectedLocation && l.racks == selectedRack);

        // Shelves are numbered 1..shelfs.
        ShelfPicker.ItemsSource = rack?.shelfs > 0
            ? Enumerable.Range(1, rack.shelfs.Value).Select(n => n.ToString()).ToList()
            : null;
        ShelfPicker.SelectedIndex = -1;
    }

    private async void Button_Clicked(object sender, EventArgs e)
    {
        await Navigation.PopAsync();
    }

    private async void Button_Clicked_1(object sender, EventArgs e)
    {
        try
        {
            var file = await MediaPicker.Default.PickPhotoAsync(new MediaPickerOptions
            {
                Title = "Выберите фото"
            });

            if (file != null)
            {
                _selectedFile = file;
                // As on the car page, the preview reads this stream while _selectedFile keeps the
                // file for the upload.
                var stream = await file.OpenReadAsync();
                PartImage.Source = ImageSource.FromStream(() => stream);
            }
        }
        catch (Exception ex)
        {
            await DisplayAlert("Ошибка", ex.Message, "ОК");
        }
    }

    private async void Button_Clicked_2(object sender, EventArgs e)
    {
        // Blocks a second save while one runs; finally clears the flag even when the upload
        // throws.
        if (_isSaving) return;
        _isSaving = true;
        bool ok;
        try
        {
            LoadingOverlay.IsVisible = true;
            // Lets the UI show the overlay before the part is built and sent.
            await Task.Yield();

            // id stays 0, so the service creates a new part for this car.
            var part = new Part
            {
                car_id = _carid,
                partname = PartName.Text,
                category = Category.SelectedIndex != -1 ? Category.Items[Category.SelectedIndex] : null,
                condition = Condition.SelectedIndex != -1 ? Condition.Items[Condition.SelectedIndex] : null,
                price = int.TryParse(Price.Text?.Replace(" ", ""), out var p) ? p : null,
                status = Status.SelectedIndex != -1 ? Status.Items[Status.SelectedIndex] : null,
                location = LocationPicker.SelectedItem as string,
                rack = RackPicker.SelectedItem as string,
                shelf = ShelfPicker.SelectedItem is string s ? Convert.ToInt32(s) : null,
            };

            // Unselected pickers give null. The shelf string goes back to an int, so "3" becomes
            // 3, and the price loses its spaces before parsing, so "12 500" becomes 12500 and bad
            // text becomes null.
            ok = await _apiService.UploadPartAsync(part, _selectedFile);
        }
        finally
        {
            LoadingOverlay.IsVisible = false;
            _isSaving = false;
        }

        // The page stays open on failure so the fields can be corrected and saved again.
        await DisplayAlert(
            ok ? "Успех" : "Ошибка",
            ok ? "Запчасть добавлена" : "Не удалось сохранить",
            "OK");
        if (ok)
            await Navigation.PopAsync();
    }
}
