/*
 * Shows one sale fetched from the service by its id and lets the user edit its fields, change the
 * price of one of its parts, remove a part, or close or cancel the sale. LoadSale runs each time
 * the page appears. It fills the form, keeps the sale and its parts in fields, and clears any
 * chosen part. Part buttons set the chosen part, which the price and remove actions need first.
 * Every change goes through Run, which reports the result and then calls LoadSale, so the page
 * always redraws from the service's state.
 */
using Cars.Models;
using System.Net.Http;

namespace Cars.Pages;

public partial class OneSale : ContentPage
{
    private readonly ApiService _apiService = new ApiService();
    /// <summary>
    /// Fixed at construction. Every service call uses it except UpdateSale, which sends the whole
    /// _sale object.
    /// </summary>
    private readonly long _saleid;
    /// <summary>
    /// Replaced on each successful load. Save_Clicked writes the form values into this object
    /// before sending it.
    /// </summary>
    private Sales _sale = new Sales();
    private List<PartDto> _parts = new List<PartDto>();
    /// <summary>
    /// Stays null until a part button is pressed, and LoadSale resets it to null.
    /// </summary>
    private PartDto? _selectedPart;

    public OneSale(long id)
    {
        InitializeComponent();
        _saleid = id;
        // Hiding the Shell back button leaves no built-in way back; the page's own Back button
        // leaves it.
        Shell.SetBackButtonBehavior(this, new BackButtonBehavior { IsVisible = false });
    }

    protected override void OnAppearing()
    {
        base.OnAppearing();
        // Not awaited, so the page appears first and the data fills in when the call returns.
        LoadSale();
    }

    private async void LoadSale()
    {
        var data = await _apiService.GetOneSale(_saleid);
        // If the result or its sale is null, only an alert is shown and the form keeps whatever it
        // already held.
        if (data?.sale == null)
        {
            await DisplayAlert("Ошибка", "Продажа не найдена", "OK");
            return;
        }

        _sale = data.sale;
        _parts = data.parts ?? new List<PartDto>();
        TitleSale.Text = $"Продажа №{_sale.id}";
        StatusLabel.Text = _sale.status;
        PriceLabel.Text = $"Сумма: {_sale.price} ₽";
        if (_sale.date.HasValue)
            SaleDate.Date = _sale.date.Value.ToDateTime(TimeOnly.MinValue);
        PaymentPicker.SelectedItem = _sale.payment;
        PaymentStatusPicker.SelectedItem = _sale.payment_status;
        // A null prepay shows as unchecked.
        Prepay.IsChecked = _sale.prepay == true;
        SummPrepay.Text = _sale.summprepay?.ToString();
        PartsCollection.ItemsSource = _parts;

        // A reload forgets the chosen part: it may have left the sale or changed its price.
        _selectedPart = null;
        SelectedPartLabel.Text = "Выберите запчасть в списке";
        NewPrice.Text = null;
    }

    private async void OnPressed(object sender, EventArgs e)
    {
        // The button sits two levels inside a Border. That border shrinks to 96% over 80 ms and
        // OnReleased restores it.
        if (sender is Button btn && btn.Parent?.Parent is Border border)
            await border.ScaleTo(0.96, 80);
    }

    private async void OnReleased(object sender, EventArgs e)
    {
        if (sender is Button btn && btn.Parent?.Parent is Border border)
            await border.ScaleTo(1.0, 80);
    }

    private async void Back_Clicked(object sender, EventArgs e)
    {
        await Navigation.PopAsync();
    }

    private void Part_Clicked(object sender, EventArgs e)
    {
        // The parameter must be a boxed long. A boxed int fails this pattern, and then the click
        // does nothing.
        if (sender is Button btn && btn.CommandParameter is long id)
        {
            _selectedPart = _parts.FirstOrDefault(p => p.id == id);
            if (_selectedPart == null) return;
            SelectedPartLabel.Text = $"Выбрана: {_selectedPart.partname} ({_selectedPart.price} ₽)";
            NewPrice.Text = _selectedPart.price?.ToString();
        }
    }

    private async void Save_Clicked(object sender, EventArgs e)
    {
        var confirm = await DisplayAlert("Подтверждение", "Сохранить изменения?", "Да", "Нет");
        if (!confirm) return;

        // If the picker holds no date, the sale keeps its old date.
        _sale.date = SaleDate.Date.HasValue ? DateOnly.FromDateTime(SaleDate.Date.Value) : _sale.date;
        // A SelectedIndex of -1 means nothing is chosen, and that is stored as null.
        _sale.payment = PaymentPicker.SelectedIndex != -1 ? PaymentPicker.Items[PaymentPicker.SelectedIndex] : null;
        _sale.payment_status = PaymentStatusPicker.SelectedIndex != -1 ? PaymentStatusPicker.Items[PaymentStatusPicker.SelectedIndex] : null;
        _sale.prepay = Prepay.IsChecked;
        // Spaces are removed, so "15 000" becomes 15000. Empty or non-numeric text sets summprepay
        // to null.
        _sale.summprepay = int.TryParse(SummPrepay.Text?.Replace(" ", ""), out var sum) ? sum : null;

        await Run(() => _apiService.UpdateSale(_sale), "Изменения сохранены");
    }

    private async void EditPrice_Clicked(object sender, EventArgs e)
    {
        if (_selectedPart == null)
        {
            await DisplayAlert("Ошибка", "Выберите запчасть", "OK");
            return;
        }
        if (!int.TryParse(NewPrice.Text?.Replace(" ", ""), out var price))
        {
            await DisplayAlert("Ошибка", "Введите цену числом", "OK");
            return;
        }

        // The service changes the part's price and the sale's total by the same difference.
        var diff = price - (_selectedPart.price ?? 0);
        await Run(() => _apiService.EditPartSale(_saleid, _selectedPart.id, diff), "Цена изменена");
    }

    private async void RemovePart_Clicked(object sender, EventArgs e)
    {
        if (_selectedPart == null)
        {
            await DisplayAlert("Ошибка", "Выберите запчасть", "OK");
            return;
        }
        var confirm = await DisplayAlert("Подтверждение", $"Убрать «{_selectedPart.partname}» из продажи?", "Да", "Нет");
        if (!confirm) return;

        await Run(() => _apiService.DeletePartFromSale(_saleid, _selectedPart.id), "Запчасть убрана из продажи");
    }

    private async void CloseSale_Clicked(object sender, EventArgs e)
    {
        var confirm = await DisplayAlert("Подтверждение", "Закрыть продажу?", "Да", "Нет");
        if (!confirm) return;

        await Run(() => _apiService.CloseSale(_saleid), "Продажа закрыта");
    }

    private async void CancelSale_Clicked(object sender, EventArgs e)
    {
        var confirm = await DisplayAlert("Подтверждение", "Отменить продажу? Запчасти снова будут свободны.", "Да", "Нет");
        if (!confirm) return;

        await Run(() => _apiService.CancelSale(_saleid), "Продажа отменена");
    }

    /// <summary>
    /// Sends one change with the overlay shown, reports the outcome and shows the sale as the
    /// service now holds it.
    /// </summary>
    private async Task Run(Func<Task<bool>> call, string done)
    {
        // This is assigned only inside try. If the call throws, finally still hides the overlay,
        // but the exception propagates, so no alert or reload happens.
        bool ok;
        try
        {
            LoadingOverlay.IsVisible = true;
            // Gives the UI thread a turn so the overlay can appear before the call starts.
            await Task.Yield();
            ok = await call();
        }
        finally
        {
            LoadingOverlay.IsVisible = false;
        }

        await DisplayAlert(ok ? "Успех" : "Ошибка", ok ? done : "Не удалось выполнить", "OK");
        // Runs after both success and failure, so the form matches the service and the part
        // selection is cleared.
        LoadSale();
    }
}
