/*
 * Main menu page: pressing a button briefly shrinks its surrounding Border and releasing restores
 * it, while clicking opens a page chosen by the button's ClassId.
 */
using Microsoft.Maui.Controls;
using System;
using Cars.Pages;

namespace Cars
{
    public partial class MainPage : ContentPage
    {
        public MainPage()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Expects the button to sit two levels inside a Border; with any other layout no animation
        /// runs.
        /// </summary>
        private async void OnPressed(object sender, EventArgs e)
        {
            // покажем фидбэк на кнопке
            if (sender is Button btn && btn.Parent?.Parent is Border border)
            {
                await border.ScaleTo(0.96, 80);
            }
        }

        /// <summary>
        /// Scales the Border back to full size over 80 ms, undoing the shrink from OnPressed.
        /// </summary>
        private async void OnReleased(object sender, EventArgs e)
        {
            if (sender is Button btn && btn.Parent?.Parent is Border border)
            {
                await border.ScaleTo(1.0, 80);
            }
        }

        private async void Button_Clicked(object sender, EventArgs e)
        {
            if (sender is Button btn && !string.IsNullOrEmpty(btn.ClassId))
            {
                
                Page page = null;
                // ClassId "1" to "4" select the cars, parts, sales and location editing pages in
                // that order.
                switch (btn.ClassId)
                {
                    case "1":
                        page = new AllCars(); break;
                    case "2":
                        page = new AllParts(); break;
                    case "3":
                        page = new AllSales(); break;
                    case "4":
                        page = new EditLocationPage(); break;
                }
                // Pushes onto the navigation stack, so going back returns to this menu.
                await Navigation.PushAsync(page);
            }
        }
    }
}
