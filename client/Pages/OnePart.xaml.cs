/*
 * Shows one part loaded from the API by its id, lets the user switch into an edit mode to change
 * its fields and photo and save them back, and lets the user attach the part to a sale through a
 * popup. The location list must load before the part, because SetPartAsync fills the location,
 * rack and shelf pickers from Locs and the location picker's items. The three pickers cascade: a
 * location narrows the racks, and a rack's shelf count yields the shelf numbers. _isInitializing
 * stops the cascade handlers from clearing choices while the stored values are put back.
 */
using System.Threading.Tasks;
using CommunityToolkit.Maui.Views;
using Cars.Models;
using Cars.Popups;
using Microsoft.Maui.Media;
using Microsoft.Maui.Storage;
using System.Text.Json;

namespace Cars.Pages;

public partial class OnePart : ContentPage
{
    private readonly ApiService _apiService = new ApiService();
    /// <summary>
    /// Flat rows of location, rack and shelf count; a location repeats once per rack, so pickers
    /// take distinct values from it.
    /// </summary>
    private List<Locations> Locs = new List<Locations>();
    private bool isEditing = false;
    private bool _isInitializing = false;
    /// <summary>
    /// Photo picked in edit mode, sent along on save; stays null when no new photo was chosen.
    /// </summary>
    private FileResult? _selectedFile;
    private long _partid;
    /// <summary>
    /// Guards against overlapping saves from repeated taps.
    /// </summary>
    private bool _isSaving = false;
    private bool isAddingSale = false;

    public OnePart(long ID)
	{
		InitializeComponent();
        _partid = ID;
    }

    private async void OnPressed(object sender, EventArgs e)
    {
        // The animated Border is two levels above the button, and the pattern match skips buttons
        // in any other layout.
        if (sender is Button b && b.Parent?.Parent is Border border)
        {
            await border.ScaleTo(0.96, 80);
        }
    }

    private async void OnReleased(object sender, EventArgs e)
    {
        if (sender is Button b && b.Parent?.Parent is Border border)
        {
            await border.ScaleTo(1, 80);
        }
    }

    protected override async void OnAppearing()
    {
        base.OnAppearing();
        // The Shell back button is hidden so that leaving goes through Button_Clicked, which pops
        // the page.
        Shell.SetBackButtonBehavior(this, new BackButtonBehavior { IsVisible = false });
        // Not awaited, so the page shows first and fills in as the calls finish; it runs on every
        // appearance, including the call made after a sale is added.
        LoadData();
    }

    private async void LoadData()
    {
        await LoadLocation();
        await LoadPart(_partid);
    }

    private async Task LoadPart(long id)
    {
        var part = await _apiService.GetPartAsync(id);

        // On a missing part the controls keep whatever they showed before.
        if (part == null)
        {
            await DisplayAlert("Ошибка", "Машина не найдена", "OK");
            return;
        }

        TitlePart.Text = part.partname;
        TitleBrand.Text = part.brand + " " + part.model;
        TitlePartEdit.Text = part.partname;
        Category.SelectedItem = part.category;
        Condition.SelectedItem = part.condition;
        Price.Text = part.price.ToString();
        Status.SelectedItem = part.status;

        // Runs after the plain fields so the pickers are restored from the same part object.
        await SetPartAsync(part);

        if (!string.IsNullOrEmpty(part.imageUrl))
        {
            PartImage.Source = part.imageUrl;
        }
        else
        {
            PartImage.Source = null;
        }
    }

    private async void Button_Clicked(object sender, EventArgs e)
    {
        await Navigation.PopAsync();
    }

    private async void Button_Clicked_1(object sender, EventArgs e)
    {
        try
        {
            var result = await MediaPicker.Default.PickPhotoAsync(new MediaPickerOptions
            {
                Title = "Выберите фото"
            });

            if (result != null)
            {
                _selectedFile = result;
                // The lambda hands back this one opened stream each time the image asks for it;
                // the image is only a preview, and the file itself goes up on save.
                var stream = await result.OpenReadAsync();
                PartImage.Source = ImageSource.FromStream(() => stream);
            }
        }
        catch (Exception ex)
        {
            // Picker failures such as denied access end up here; cancelling returns null and
            // changes nothing.
            await DisplayAlert("Ошибка", ex.Message, "ОК");
        }
    }

    private async void Button_Clicked_2(object sender, EventArgs e)
    {
        // The same button toggles edit mode: the first press unlocks the fields and swaps the
        // read-only title for the editable one, and the second press locks them again.
        if (!isEditing)
        {
            isEditing = true;
            EditButtonImage.Source = "savepic.jpg";
            Category.IsEnabled = true;
            Condition.IsEnabled = true;
            Price.IsReadOnly = false;
            Status.IsEnabled = true;
            ChangeImage.IsEnabled = true;
            ChangeImage.IsVisible = true;
            LocationPicker.IsEnabled = true;
            RackPicker.IsEnabled = true;
            ShelfPicker.IsEnabled = true;

            TitlePartEdit.IsVisible = true;
            TitlePartEdit.IsEnabled = true;

            TitlePart.IsVisible = false;
            Defis.IsVisible = false;
            TitleBrand.IsVisible = false;
        }
        else
        {
            isEditing = false;

            EditButtonImage.Source = "editpic.jpg";
            Category.IsEnabled = false;
            Condition.IsEnabled = false;
            Price.IsReadOnly = true;
            Status.IsEnabled = false;
            ChangeImage.IsEnabled = false;
            ChangeImage.IsVisible = false;
            LocationPicker.IsEnabled = false;
            RackPicker.IsEnabled = false;
            ShelfPicker.IsEnabled = false;

            TitlePartEdit.IsVisible = false;
            TitlePartEdit.IsEnabled = false;

            TitlePart.IsVisible = true;
            Defis.IsVisible = true;
            TitleBrand.IsVisible = true;

            // Fields are already locked at this point, so answering "Нет" leaves the edited values
            // on screen but unsent.
            var confirm = await DisplayAlert(
                "Подтверждение",
                "Сохранить изменения?",
                "Да",
                "Нет");

            if (confirm)
            {
                // The read-only title takes the new name once the upload has succeeded.
                await SaveChanged();
            }
        }
    }

    private async Task SaveChanged()
    {
        if (_isSaving)
            return;

        _isSaving = true;
        try
        {
            LoadingOverlay.IsVisible = true;

            // Yields once so the overlay can be drawn before the request starts.
            await Task.Yield();

            // A picker with SelectedIndex -1 sends null; the price drops spaces, so "12 500"
            // becomes 12500 and text that won't parse becomes null; the shelf text "1".."n" is
            // turned back into its number; sale_id is always sent as 0.
            var part = new Part

            {
                id = _partid,
                partname = TitlePartEdit.Text,
                category = Category.SelectedIndex != -1 ? Category.Items[Category.SelectedIndex] : null,
                condition = Condition.SelectedIndex != -1 ? Condition.Items[Condition.SelectedIndex] : null,
                price = int.TryParse(Price.Text?.Replace(" ", ""), out var p) ? p : null,
                status = Status.SelectedIndex != -1 ? Status.Items[Status.SelectedIndex] : null,
                location = LocationPicker.SelectedIndex != -1 ? LocationPicker.Items[LocationPicker.SelectedIndex] : null,
                rack = RackPicker.SelectedIndex != -1 ? RackPicker.Items[RackPicker.SelectedIndex] : null,
                shelf = ShelfPicker.SelectedIndex != -1 ? Convert.ToInt32(ShelfPicker.Items[ShelfPicker.SelectedIndex]) : null,
                sale_id = 0
            };

            bool ok = await _apiService.UploadPartAsync(part, _selectedFile);
            if (ok)
                TitlePart.Text = part.partname;

            await DisplayAlert(
                ok ? "Успех" : "Ошибка",
                ok ? "Изменения сохранены" : "Не удалось сохранить",
                "OK");
        }
        finally
        {
            // Runs even when the upload throws, so the overlay and the guard never stay stuck.
            LoadingOverlay.IsVisible = false;
            _isSaving = false;
        }
    }

    private async Task LoadLocation()
    {
        Locs = await _apiService.GetLocationsAsync();
        // Rows (A,R1), (A,R2), (B,R1) give the picker ["A", "B"].
        LocationPicker.ItemsSource = Locs.Select(l => l.location).Distinct().ToList();
    }

    private void LocationPicker_SelectedIndexChanged(object sender, EventArgs e)
    {
        if (_isInitializing)
            return;

        // Location changes made by the user clear the rack and shelf choices; SelectedIndex can be
        // -1 here if the items source is replaced, which leaves no location and no racks.
        var selectedLocation = LocationPicker.SelectedItem as string;

        if (string.IsNullOrEmpty(selectedLocation))
        {
            RackPicker.ItemsSource = null;
            return;
        }

        // Racks for the chosen location; with rows (A,R1), (A,R2) and location A this gives ["R1",
        // "R2"], and the shelf list is emptied until a rack is picked.
        var racks = Locs.Where(l => l.location == selectedLocation).Select(l => l.racks).Distinct().ToList();

        RackPicker.ItemsSource = racks;
        RackPicker.SelectedIndex = -1;
        ShelfPicker.ItemsSource = null;
    }

    private void RackPicker_SelectedIndexChanged(object sender, EventArgs e)
    {
        if (_isInitializing)
            return;

        var selectedLocation = LocationPicker.SelectedItem as string;
        var selectedRack = RackPicker.SelectedItem as string;

        if (string.IsNullOrEmpty(selectedLocation) || string.IsNullOrEmpty(selectedRack))
        {
            ShelfPicker.ItemsSource = null;
            return;
        }

        // Takes the first row matching both location and rack; its shelfs value is a nullable
        // count.
        var rack = Locs
            .FirstOrDefault(l => l.location == selectedLocation && l.racks == selectedRack);

        if (rack == null || rack.shelfs == null || rack.shelfs <= 0)
        {
            ShelfPicker.ItemsSource = null;
            return;
        }

        // A count of 3 gives the shelf items ["1", "2", "3"]; null, zero or a negative count gives
        // no shelves.
        var shelves = Enumerable.Range(1, rack.shelfs.Value)
                                .Select(n => n.ToString())
                                .ToList();

        ShelfPicker.ItemsSource = shelves;
        ShelfPicker.SelectedIndex = -1;
    }

    private async Task SetPartAsync(Part part)
    {
        // Set while the stored values are assigned so the SelectedIndexChanged handlers don't
        // reset racks and shelves.
        _isInitializing = true;

        if (!string.IsNullOrEmpty(part.location))
        {
            if (LocationPicker.ItemsSource?.Contains(part.location) == true)
            {
                LocationPicker.SelectedItem = part.location;
            }
        }

        // Racks come from part.location even when that location was not among the picker's items,
        // in which case no row matches and the list is empty.
        var racks = Locs
            .Where(l => l.location == part.location)
            .Select(l => l.racks)
            .Distinct()
            .ToList();

        RackPicker.ItemsSource = racks;

        if (!string.IsNullOrEmpty(part.rack) && racks.Contains(part.rack))
        {
            RackPicker.SelectedItem = part.rack;
        }

        var rack = Locs
            .FirstOrDefault(l => l.location == part.location && l.racks == part.rack);

        // When no row matches the stored location and rack, the shelf picker keeps whatever items
        // it had before.
        if (rack != null && rack.shelfs > 0)
        {
            var shelves = Enumerable.Range(1, rack.shelfs.Value)
                                    .Select(n => n.ToString())
                                    .ToList();

            ShelfPicker.ItemsSource = shelves;

            if (part.shelf.HasValue)
            {
                var shelfStr = part.shelf.Value.ToString();
                // A stored shelf outside 1..count is left unselected.
                if (shelves.Contains(shelfStr))
                {
                    ShelfPicker.SelectedItem = shelfStr;
                }
            }
        }
        _isInitializing = false;
    }

    private async void Button_Clicked_3(object sender, EventArgs e)
    {
        if (isAddingSale)
            return;

        isAddingSale = true;

        // The popup's result is read through dynamic for its saleid; a null result, as when the
        // popup is dismissed, sends nothing.
        var result = await this.ShowPopupAsync<SaleNomber>(new SaleNomber());

        long? saleid = null;
        try
        {
            LoadingOverlay.IsVisible = true;

            await Task.Yield();

            if (result != null)
            {
                // A saleid of 0 is passed to AddSale as null, and any other value is passed as it
                // is.
                if (((dynamic)result).saleid != 0)
                {
                    saleid = ((dynamic)result).saleid;
                }

                var ok = await _apiService.AddSale(saleid, _partid);

                if (ok)
                {
                    await DisplayAlert("Успех", "Продажа создана", "OK");
                    // Calling OnAppearing again reloads the locations and the part after the sale
                    // is created.
                    OnAppearing();
                }
                else
                {
                    await DisplayAlert("Ошибка", "Не удалось отправить", "OK");
                }
            }
        }
        finally
        {
            isAddingSale = false;
            LoadingOverlay.IsVisible = false;
        }
    }
}
