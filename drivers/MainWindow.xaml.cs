namespace Cars {
    public partial class MainWindow : System.Windows.Window {
        public MainWindow() {
            InitializeComponent();
            // ToList runs the query once here, in the constructor, so the grid holds a snapshot
            // that later database changes won't refresh.
            DGridDrivers.ItemsSource = System.Linq.Enumerable.ToList(DriversEntities.GetContext().Amogus);
        }

        private void BtnEdit_Click(object sender, System.Windows.RoutedEventArgs e) {
            // Ends the row's cell edits so they reach its entity, then writes them to the database.
            DGridDrivers.CommitEdit(System.Windows.Controls.DataGridEditingUnit.Row, true);
            DriversEntities.GetContext().SaveChanges();
        }
    }
}
