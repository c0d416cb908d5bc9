/*
 * Lets the user pick car filters for year range, fuel, transmission and status, and returns the
 * popup itself as the result when applied. The constructor preselects any values passed in. The
 * caller then reads the filters through properties that parse the controls at the moment they are
 * read. Cancel returns null, and Reset only clears the controls without closing.
 */
using CommunityToolkit.Maui.Views;
namespace Cars.Popups;

public partial class FilterCars : Popup
{
    /// <summary>
    /// Empty or non-numeric text yields null, so "2015" gives 2015 while "abc" gives null.
    /// </summary>
    public int? Year1 => YearEntry1.Text is not null && int.TryParse(YearEntry1.Text,out int n) ? n : null;
    public int? Year2 => YearEntry2.Text is not null && int.TryParse(YearEntry2.Text,out int n) ? n : null;
    public string? Fuel => FuelPicker.SelectedIndex == -1? null : FuelPicker.Items[FuelPicker.SelectedIndex];
    public string? Transmission => TransmissionPicker.SelectedIndex == -1 ? null : TransmissionPicker.Items[TransmissionPicker.SelectedIndex];
    public string? Status => StatusPicker.SelectedIndex == -1 ? null : StatusPicker.Items[StatusPicker.SelectedIndex];
    public FilterCars(int? year1 = null, int? year2 = null, string? fuel = null, string? transmission = null, string? status = null)
    {
        InitializeComponent();

        if (year1.HasValue) YearEntry1.Text = year1.Value.ToString();
        if (year2.HasValue) YearEntry2.Text = year2.Value.ToString();

        // A value missing from the picker's items makes IndexOf return -1, which leaves nothing
        // selected.
        if (!string.IsNullOrEmpty(fuel))
            FuelPicker.SelectedIndex = FuelPicker.Items.IndexOf(fuel);

        if (!string.IsNullOrEmpty(transmission))
            TransmissionPicker.SelectedIndex = TransmissionPicker.Items.IndexOf(transmission);

        if (!string.IsNullOrEmpty(status))
            StatusPicker.SelectedIndex = StatusPicker.Items.IndexOf(status);
    }
    private void Apply_Clicked(object sender, EventArgs e)
    {
        // Cancel closes with null, so the popup itself, with all values null, still means filters
        // were cleared and applied.
        Close(this);
    }
    private void Cancel_Clicked(object sender, EventArgs e)
    {
        Close(null);
    }
    private void Reset_Clicked(object sender, EventArgs e)
    {
        YearEntry1.Text = string.Empty;
        YearEntry2.Text = string.Empty;
        FuelPicker.SelectedIndex = -1;
        TransmissionPicker.SelectedIndex = -1;
        StatusPicker.SelectedIndex = -1;
    }
}
