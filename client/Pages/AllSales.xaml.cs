/*
 * Shows sales fetched from the API, filtered by six nullable fields. Each time the page appears it
 * hides the back button and reloads the list with the current filters. The filter popup updates
 * those fields, then calls OnAppearing directly to reload. Tapping an item opens its detail page
 * by id.
 */
using Cars.Models;
using Cars.Popups;
using CommunityToolkit.Maui.Views;
using System.Threading.Tasks;

namespace Cars.Pages;

public partial class AllSales : ContentPage
{
	/// <summary>
	/// Filter values start null, persist across reloads and are passed to both the popup and
	/// GetAllSales.
	/// </summary>
	private readonly ApiService _apiService = new ApiService();
	private string? _status;
	private string? _payment;
	private int? _minsum;
	private int? _maxsum;
	private DateOnly? _begindate;
	private DateOnly? _enddate;
	public AllSales()
	{
		InitializeComponent();
	}

	protected override async void OnAppearing()
	{
		base.OnAppearing();
		Shell.SetBackButtonBehavior(this, new BackButtonBehavior { IsVisible = false });
		await LoadingSales();
	}

	private async void OnPressed(object sender, EventArgs e)
	{
		var button = sender as Button;
		// Scales only when a Border sits two levels above the button.
		if (button?.Parent?.Parent is Border card)
		{
			await card.ScaleTo(0.96, 80);
		}
	}
	private async void OnReleased(object sender, EventArgs e)
	{
		var button = sender as Button;
		if (button?.Parent?.Parent is Border card)
		{
			await card.ScaleTo(1.0, 80);
		}
	}

	private async void Button_Clicked(object sender, EventArgs e)
	{
		await Navigation.PopAsync();
	}

	private async void Button_Clicked_1(object sender, EventArgs e)
	{
		dynamic? result = await this.ShowPopupAsync(new FilterSales(_status, _begindate, _enddate, _payment, _minsum, _maxsum));
		// A null result keeps the old filters; otherwise every field is read from the dynamic
		// result at runtime.
		if (result is not null)
		{
			_status = result.Status;
			_payment = result.Payment;
			_begindate = result.Begindate;
			_enddate = result.Enddate;
			_minsum = result.Minsum;
			_maxsum = result.Maxsum;
			OnAppearing();
		}
	}

	private async void Button_Clicked_2(object sender, EventArgs e)
	{
		var button = sender as Button;
		// Only a long CommandParameter navigates; other types are ignored.
		if (button?.CommandParameter is long id)
		{
			await Navigation.PushAsync(new OneSale(id));
		}
	}

	public async Task LoadingSales()
	{
		var sales = await _apiService.GetAllSales(_status, _begindate, _enddate, _payment, _minsum, _maxsum);
		SalesCollection.ItemsSource = sales;
	}
}
