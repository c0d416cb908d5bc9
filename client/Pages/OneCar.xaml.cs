/*
 * Shows one car loaded by id through ApiService, lists that car's parts, and lets the user edit
 * the car's fields and photo and upload the result. The id is given to the constructor.
 * OnAppearing reloads the car and parts and arranges the grid for the platform. LoadCar caches the
 * VIN, brand and model so the add-part page can be opened with them. The photo picker stores the
 * chosen file so SaveChanged can send it together with the field values. An edit toggle switches
 * the controls between read-only and editable, and a flag stops overlapping saves.
 */
using Microsoft.Maui.Storage;
using System.Collections.Generic;
using System.Text.Json.Serialization;
using Cars.Models;

namespace Cars.Pages
{
    public class LocationGroup
    {
        public string Key { get; set; }
        public List<Locations> Items { get; set; }
    }

    public partial class OneCar : ContentPage
    {
        /// <summary>
        /// False means the controls are read-only; only Button_Clicked_2 flips it.
        /// </summary>
        bool isEditing = false;
        /// <summary>
        /// Stays null until a photo is picked; it is passed as is to UploadCarAsync on every save.
        /// </summary>
        private FileResult _selectedFile;
        private long _carid;
        /// <summary>
        /// Filled only when LoadCar finds the car, so these are null until that async load
        /// finishes, and AddPart receives whatever they hold at the time.
        /// </summary>
        private string _vin, _brand, _model;

        /// <summary>
        /// Set and cleared only by SaveChanged, so a second call made while an upload is running
        /// returns at once.
        /// </summary>
        private bool _isSaving = false;

        private readonly ApiService _apiService = new ApiService();

        public OneCar(long carid)
        {
            InitializeComponent();
            _carid = carid;
        }
        /// <summary>
        /// Shrinks the Border two levels above the button to 96% over 80 ms; OnReleased restores
        /// it. If the button is not nested that way, neither handler does anything.
        /// </summary>
        private async void OnPressed(object sender, EventArgs e)
        {
            if (sender is Button btn)
            {
                // Находим Border, отталкиваясь от кнопки, игнорируя TemplatedParent
                if (btn.Parent?.Parent is Border border)
                    await border.ScaleTo(0.96, 80);
            }
        }

        private async void OnReleased(object sender, EventArgs e)
        {
            if (sender is Button btn)
            {
                if (btn.Parent?.Parent is Border border)
                    await border.ScaleTo(1.0, 80);
            }
        }
        /// <summary>
        /// On a null result only the alert is shown, so the controls and the cached values keep
        /// their previous contents.
        /// </summary>
        private async void LoadCar(long id)
        {
            var car = await _apiService.GetCarAsync(id);
            if (car == null)
            {
                await DisplayAlert("Ошибка", "Машина не найдена", "OK");
                return;
            }

            TitleCar.Text = $"{car.brand} {car.model}";
            TitleCarBrandEdit.Text = car.brand;
            TitleCarModelEdit.Text = car.model;
            VIN.Text = car.vin;
            Generation.Text = car.generation;
            Transmission.SelectedItem = car.transmission;
            Color.Text = car.color;
            // Year, odometer and price are nullable ints (SaveChanged assigns null to them), and a
            // nullable with no value gives an empty string here.
            Year.Text = car.year.ToString();
            Engine.Text = car.engine;
            Fuel.SelectedItem = car.fuel;
            Odometer.Text = car.odometer.ToString();
            Price.Text = car.price.ToString();
            Status.SelectedItem = car.status;

            // A null or empty imageUrl clears the image rather than leaving the previous one.
            if (!string.IsNullOrEmpty(car.imageUrl))
            {
                CarImage.Source = car.imageUrl; // если это полный URL
            }
            else
            {
                CarImage.Source = null;
            }

            _vin = car.vin;
            _brand = car.brand;
            _model = car.model;
        }
        /// <summary>
        /// Runs each time the page becomes visible again, so returning from AddPart or OnePart
        /// reloads the car and its parts. The shell back button is hidden, which leaves
        /// Button_Clicked_1 as the on-page way back.
        /// </summary>
        protected override void OnAppearing()
        {
            base.OnAppearing();

            Shell.SetBackButtonBehavior(this, new BackButtonBehavior
            {
                IsVisible = false
            });

            // LoadCar and LoadParts are async void and are not awaited, so they run alongside
            // SetupLayout and may finish in either order.
            LoadCar(_carid);
            SetupLayout();
            LoadParts(_carid);
        }

        private async void LoadParts(long CarId)
        {
            // Only the car id is passed, and the other four arguments stay null.
            var parts = await _apiService.GetPartsAsync(null, CarId, null, null, null);
            PartsBlock.ItemsSource = parts;
        }

        private async void Button_Clicked(object sender, EventArgs e)
        {
            await Navigation.PushAsync(new AddPart(_carid, _vin, _brand, _model));
        }

        private async void Button_Clicked_1(object sender, EventArgs e)
        {
            await Navigation.PopAsync();
        }

        /// <summary>
        /// The first press unlocks the controls. The second press locks them again and then asks
        /// for confirmation. Answering no leaves the edited values on screen but sends nothing.
        /// </summary>
        private async void Button_Clicked_2(object sender, EventArgs e)
        {
            if (!isEditing)
            {
                isEditing = true;

                EditButtonImage.Source = "savepic.jpg";

                VIN.IsReadOnly = false;
                Generation.IsReadOnly = false;
                Transmission.IsEnabled = true;
                Color.IsReadOnly = false;
                Year.IsReadOnly = false;
                Engine.IsReadOnly = false;
                Fuel.IsEnabled = true;
                Odometer.IsReadOnly = false;
                Price.IsReadOnly = false;
                Status.IsEnabled = true;
                ChangeImage.IsEnabled = true;
                ChangeImage.IsVisible = true;
                TitleCarBrandEdit.IsEnabled = true;
                TitleCarBrandEdit.IsVisible = true;
                TitleCarModelEdit.IsEnabled = true;
                TitleCarModelEdit.IsVisible = true;
                TitleCar.IsVisible = false;
            }
            else
            {
                isEditing=false;

                EditButtonImage.Source = "editpic.jpg";

                VIN.IsReadOnly = true;
                Generation.IsReadOnly = true;
                Transmission.IsEnabled = false;
                Color.IsReadOnly = true;
                Year.IsReadOnly = true;
                Engine.IsReadOnly = true;
                Fuel.IsEnabled = false;
                Odometer.IsReadOnly = true;
                Price.IsReadOnly = true;
                Status.IsEnabled = false;
                ChangeImage.IsEnabled = false;
                ChangeImage.IsVisible = false;
                TitleCarBrandEdit.IsEnabled = false;
                TitleCarBrandEdit.IsVisible = false;
                TitleCarModelEdit.IsEnabled = false;
                TitleCarModelEdit.IsVisible = false;
                TitleCar.IsVisible = true;

                var confirm = await DisplayAlert("Подтверждение", "Сохранить изменения?", "Да", "Нет");
                if (confirm)
                {
                    // The title is rebuilt from what is sent to the server once the upload has
                    // succeeded.
                    await SaveChanged();
                }
            }
        }

        /// <summary>
        /// On WinUI there is one row with two columns in a 2:1 ratio, so in a 900-unit-wide grid
        /// MainBlock gets 600 and SideBlock gets 300, side by side. On other platforms the blocks
        /// are stacked in rows split 3:2.
        /// </summary>
        private void SetupLayout()
        {
            if (DeviceInfo.Platform == DevicePlatform.WinUI)
            {
                BlocksModul.RowDefinitions = new RowDefinitionCollection
                {
                    new RowDefinition { Height = GridLength.Star }
                };
                BlocksModul.ColumnDefinitions = new ColumnDefinitionCollection
                {
                    new ColumnDefinition { Width = new GridLength(2, GridUnitType.Star) },
                    new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) }
                };

                Grid.SetRow(MainBlock, 0);
                Grid.SetColumn(MainBlock, 0);
                Grid.SetRow(SideBlock, 0);
                Grid.SetColumn(SideBlock, 1);

                MainBlock.VerticalOptions = LayoutOptions.Fill;
                SideBlock.VerticalOptions = LayoutOptions.Fill;
            }
            else
            {
                BlocksModul.RowDefinitions = new RowDefinitionCollection
                {
                    new RowDefinition { Height = new GridLength(3, GridUnitType.Star) },
                    new RowDefinition { Height = new GridLength(2, GridUnitType.Star) }
                };
                BlocksModul.ColumnDefinitions = new ColumnDefinitionCollection
                {
                    new ColumnDefinition { Width = GridLength.Star }
                };

                Grid.SetRow(MainBlock, 0);
                Grid.SetColumn(MainBlock, 0);
                Grid.SetRow(SideBlock, 1);
                Grid.SetColumn(SideBlock, 0);

                MainBlock.VerticalOptions = LayoutOptions.Fill;
                SideBlock.VerticalOptions = LayoutOptions.Fill;
            }
        }

        private async void Button_Clicked_4(object sender, EventArgs e)
        {
            // Acts only when CommandParameter holds a boxed long; any other value, such as an int,
            // is ignored.
            if (sender is Button button && button.CommandParameter is long partId)
            {
                await Navigation.PushAsync(new OnePart(partId));
            }
        }


        /// <summary>
        /// Builds a Car from the current contents of the controls and uploads it with
        /// _selectedFile, showing LoadingOverlay while the upload is running.
        /// </summary>
        private async Task SaveChanged()
        {
            if (_isSaving) return;
            _isSaving= true;
            try
            {
                LoadingOverlay.IsVisible = true;
                // Lets the overlay render before the car is built and the upload starts.
                await Task.Yield(); // ← принудительно рендерит Overlay

                // Spaces are removed before parsing, so "1 250 000" becomes 1250000. Empty text,
                // non-numeric text, or a number larger than int.MaxValue makes TryParse fail, and
                // the field is sent as null. A picker with no selection (index -1) also sends
                // null.
                var car = new Car
                {
                    id = _carid,
                    brand = TitleCarBrandEdit.Text,
                    model = TitleCarModelEdit.Text,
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

                // Only a successful upload updates the visible title, so a failed save keeps the
                // old brand and model in the heading.
                var success = await _apiService.UploadCarAsync(car, _selectedFile);
                if (success)
                    TitleCar.Text = $"{car.brand} {car.model}";

                await DisplayAlert(
                    success ? "Успех" : "Ошибка",
                    success ? "Изменения сохранены" : "Не удалось сохранить",
                    "OK"
                );
            }
            finally
            {
                // Runs even if UploadCarAsync throws, so the overlay is hidden and saving can be
                // tried again.
                LoadingOverlay.IsVisible = false; // скрыть overlay
                _isSaving=false;
            }
        }

        /// <summary>
        /// Picking only changes the preview and sets _selectedFile; nothing is sent until the next
        /// confirmed save. A cancelled pick returns null, which keeps the earlier choice. Errors
        /// from the picker are shown as an alert.
        /// </summary>
        private async void Button_Clicked_3(object sender, EventArgs e)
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
                    var stream = await file.OpenReadAsync();
                    // The stream opened once here is captured by the lambda, so every call by the
                    // image source gets that same stream.
                    CarImage.Source = ImageSource.FromStream(() => stream);
                }
            }
            catch (Exception ex)
            {
                await DisplayAlert("Ошибка", ex.Message, "ОК");
            }
        }
    }
}
