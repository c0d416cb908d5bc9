/*
 * Lets the user filter sales by status, payment method, sum range and date range, returning the
 * popup itself on Apply and null on Cancel. The pickers and entries are read live through
 * properties, but the dates are kept in Begindate and Enddate, which the date pickers' handlers
 * update. The pickers always show a range, by default the last month. The fields stay null until a
 * date is passed in or picked, so an untouched default range does not act as a filter.
 */
using CommunityToolkit.Maui.Views;

namespace Cars.Popups;

public partial class FilterSales : Popup
{
    public DateOnly? Begindate;
    public DateOnly? Enddate;

    public FilterSales(string? status = null, DateOnly? minDate=null,DateOnly? maxDate=null,string? payment = null, int? minsum=null,int? maxsum=null)
    {
        InitializeComponent();

        if (!string.IsNullOrEmpty(status))
            StatusPicker.SelectedIndex = StatusPicker.Items.IndexOf(status);
        if (!string.IsNullOrEmpty(payment))
            PaymentPicker.SelectedIndex = PaymentPicker.Items.IndexOf(payment);
        if (minsum.HasValue) SumMinEntry.Text = minsum.Value.ToString();
        if (maxsum.HasValue) SumMaxEntry.Text = maxsum.Value.ToString();


        if (minDate.HasValue)
        {
            StartDate.Date = minDate.Value.ToDateTime(TimeOnly.MinValue);
            Begindate = minDate;
        }
        else StartDate.Date = DateTime.Today.AddMonths(-1);
        if (maxDate.HasValue)
        {
            StopDate.Date = maxDate.Value.ToDateTime(TimeOnly.MinValue);
            Enddate = maxDate;
        }
        else StopDate.Date = DateTime.Today;
        // Setting the pickers above fires their DateSelected handlers; only the dates passed in count.
        Begindate = minDate;
        Enddate = maxDate;
    }
    public string? Status => StatusPicker.SelectedIndex == -1? null : StatusPicker.Items[StatusPicker.SelectedIndex];
    public string? Payment => PaymentPicker.SelectedIndex == -1? null : PaymentPicker.Items[PaymentPicker.SelectedIndex];
    /// <summary>
    /// Text that does not parse as an int, such as "10.5", gives null.
    /// </summary>
    public int? Minsum => SumMinEntry.Text is not null && int.TryParse(SumMinEntry.Text,out int n) ? n : null;
    public int? Maxsum => SumMaxEntry.Text is not null && int.TryParse(SumMaxEntry.Text,out int n) ? n : null;
    private void Button_Clicked(object sender, EventArgs e)
    {
        Close(this);
    }
    private void Button_Clicked_1(object sender, EventArgs e)
    {
        Close(null);
    }
    private void Button_Clicked_2(object sender, EventArgs e)
    {
        SumMinEntry.Text = string.Empty;
        SumMaxEntry.Text = string.Empty;
        StatusPicker.SelectedIndex = -1;
        PaymentPicker.SelectedIndex = -1;
        // Restores the default displayed range, then nulls the fields so that range does not count
        // as a filter.
        StartDate.Date = DateTime.Today.AddMonths(-1);
        StopDate.Date = DateTime.Today;
        Begindate = null;
        Enddate = null;

    }
    private void StartDate_DateSelected(object sender, DateChangedEventArgs e)
    {
        // Keeps only the date part of the picked value.
        Begindate = DateOnly.FromDateTime(e.NewDate.Value);
    }
    private void StopDate_DateSelected(object sender, DateChangedEventArgs e)
    {
        Enddate = DateOnly.FromDateTime(e.NewDate.Value);
    }
}
