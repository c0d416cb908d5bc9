using Cars.Models;
using System.Net.Http;

namespace Cars.Pages;

public partial class OneSale : ContentPage
{
    /// <summary>
    /// The id parameter is accepted but not stored or used yet.
    /// </summary>
    public OneSale(long id)
    {
        InitializeComponent();
        // Hiding the Shell back button leaves no built-in way back, so leaving this page must be
        // handled elsewhere.
        Shell.SetBackButtonBehavior(this, new BackButtonBehavior { IsVisible = false });
    }

}
