/*
 * Saves a location, rack and optional shelf through ApiService and reports the outcome in a status
 * label. The picker offers the caller's locations plus a sentinel entry that reveals a free-text
 * name field. The save handler blocks repeat clicks and input until the request finishes.
 */
using CommunityToolkit.Maui.Views;

namespace Cars.Popups;

public partial class AddingLocation : Popup
{
	bool _loading = false;
	public List<string> LocationsList { get; set; } = new List<string>();
	private readonly ApiService _apiService = new ApiService();
	/// <summary>
	/// The sentinel is appended to the caller's own list, which LocationsList also refers to.
	/// </summary>
	public AddingLocation(List<string> locations)
	{
		InitializeComponent();
		LocationsList = locations;
		locations.Add("Новая локация");
		LocationPicker.ItemsSource = locations;
	}
	private async void Button_Clicked(object sender, EventArgs e)
	{
		if (_loading) return;
		_loading = true;
		LoadingOverlay.IsVisible = true;
		MainContainer.InputTransparent = true;

		// Yields once so the overlay can render before the request begins.
		await Task.Yield();
		try
		{
			// Falls back to the typed name when nothing is selected or the sentinel is selected.
			string location = LocationPicker.SelectedIndex == -1||LocationPicker.Items[LocationPicker.SelectedIndex] == "Новая локация" ? LocEntry.Text : LocationPicker.Items[LocationPicker.SelectedIndex];
			string rack = RackEntry.Text;
			int? shelf = null;
			if (int.TryParse(ShelfEntry.Text, out int n))
			{
				shelf = n;
			}

			var success = await _apiService.CreateLocationAsync(location, rack, shelf);

			if (success)
			{
				StatusLabel.Text = "Сохранено ✅";
			}
			else
			{
				StatusLabel.Text = "Ошибка ❌";
			}
		}
		finally
		{
			LoadingOverlay.IsVisible = false;
			MainContainer.InputTransparent = false;
			_loading = false;
		}
	}

	private void Button_Clicked_1(object sender, EventArgs e)
	{
		Close();
	}

	private void LocationPicker_SelectedIndexChanged(object sender, EventArgs e)
	{
		if(LocationPicker.Items[LocationPicker.SelectedIndex] == "Новая локация")
		{
			LocEntry.IsVisible = true;
		}
		else
		{
			LocEntry.IsVisible = false;
		}
	}
}
