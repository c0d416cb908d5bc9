/*
 * Lets the user choose part filters for category, condition and status, returning the popup itself
 * on Apply and null on Cancel. Values passed in preselect the matching picker items, and the
 * properties read the current selection, giving null where nothing is selected. Reset clears the
 * selections without closing.
 */
using CommunityToolkit.Maui.Views;
namespace Cars.Popups;

public partial class FilterParts : Popup
{
    public string? Category => CategoryPicker.SelectedIndex == -1? null : CategoryPicker.Items[CategoryPicker.SelectedIndex];
    public string? Condition => ConditionPicker.SelectedIndex == -1? null : ConditionPicker.Items[ConditionPicker.SelectedIndex];
    public string? Status => StatusPicker.SelectedIndex == -1? null : StatusPicker.Items[StatusPicker.SelectedIndex];
    public FilterParts(string? category = null, string? condition = null, string? status = null)
    {
        InitializeComponent();

        // An unknown value gives IndexOf -1, leaving that picker unselected rather than failing.
        if (!string.IsNullOrEmpty(category))
            CategoryPicker.SelectedIndex = CategoryPicker.Items.IndexOf(category);

        if (!string.IsNullOrEmpty(condition))
            ConditionPicker.SelectedIndex = ConditionPicker.Items.IndexOf(condition);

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
    /// <summary>
    /// Clears selections only; the popup stays open until Apply or Cancel.
    /// </summary>
    private void Reset_Clicked(object sender, EventArgs e)
    {
        CategoryPicker.SelectedIndex = -1;
        ConditionPicker.SelectedIndex = -1;
        StatusPicker.SelectedIndex = -1;
    }
}
