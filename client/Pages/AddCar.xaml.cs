/*
 * A form page that creates a car: the user may pick a photo, fills the text fields and pickers,
 * then saves. The photo handler keeps the picked file in _selectedFile, and the save handler sends
 * it with a Car built from the fields to ApiService.UploadCarAsync. After saving, the page reports
 * the result and goes back only on success. _isSaving keeps a second save from starting while one
 * runs.
 */
using Cars.Models;

namespace Cars.Pages;

public partial class AddCar : ContentPage
{
    private readonly ApiService _apiService = new ApiService();
    private FileResult? _selectedFile;
    private bool _isSaving = false;

    public AddCar()
    {
        InitializeComponent();
        // The shell's back button is hidden, so the page is left through Navigation.PopAsync in
        // its own handlers.
        Shell.SetBackButtonBehavior(this, new BackButtonBehavior { IsVisible = false });
    }

    private async void OnPressed(object sender, EventArgs e)
    {
        // Shrinks the Border that is the button's grandparent to 96% over 80 ms, and OnReleased
        // restores it; with any other layout nothing animates.
        if (sender is Button btn && btn.Parent?.Parent is Border border)
            await border.ScaleTo(0.96, 80);
    }

    private async void OnReleased(object sender, EventArgs e)
    {
        if (sender is Button btn && btn.Parent?.Parent is Border border)
            await border.ScaleTo(1.0, 80);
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
                // The preview reads through this stream, while _selectedFile keeps the FileResult
                // itself for the upload.
                var stream = await file.OpenReadAsync();
                CarImage.Source = ImageSource.FromStream(() => stream);
            }
        }
        catch (Exception ex)
        {
            await DisplayAlert("Ошибка", ex.Message, "ОК");
        }
    }

    private async void Button_Clicked_2(object sender, EventArgs e)
    {
        // A tap during a save returns at once; finally clears the flag whether the upload returns
        // or throws, so a failed save can be retried.
        if (_isSaving) return;
        _isSaving = true;
        bool success;
        try
        {
            LoadingOverlay.IsVisible = true;
            // Yields to the UI loop once, so the overlay can appear before the rest of the save
            // runs.
            await Task.Yield();

            // id stays 0, so the service creates a new car.
            var car = new Car
            {
                brand = Brand.Text,
                model = Model.Text,
                vin = VIN.Text,
                generation = Generation.Text,
                transmission = Transmission.SelectedIndex != -1 ? Transmission.Items[Transmission.SelectedIndex] : null,
                color = Color.Text,
                year = int.TryParse(Year.Text?.Replace(" ", ""), out var yearVal) ? yearVal : null,
                engine = Engine.Text,
                fuel = Fuel.SelectedIndex != -1 ? Fuel.Items[Fuel.SelectedIndex] : null,
                odometer = int.TryParse(Odometer.Text?.Replace(" ", ""), out var odometerVal) ? odometerVal : null,
                price = int.TryParse(Price.Text?.Replace(" ", ""), out var priceVal) ? priceVal : null,
                status = Status.SelectedIndex != -1 ? Status.Items[Status.SelectedIndex] : null,
            };

            // The Car holds null for each picker left unselected (index -1) and for each number
            // that fails int.TryParse after spaces are removed, so "1 250 000" gives 1250000 and
            // an empty field gives null; the photo is null if none was picked.
            success = await _apiService.UploadCarAsync(car, _selectedFile);
        }
        finally
        {
            LoadingOverlay.IsVisible = false;
            _isSaving = false;
        }

        // The alert comes after the overlay is hidden; on failure the page stays open with its
        // fields intact.
        await DisplayAlert(
            success ? "Успех" : "Ошибка",
            success ? "Машина добавлена" : "Не удалось сохранить",
            "OK");
        if (success)
            await Navigation.PopAsync();
    }
}
