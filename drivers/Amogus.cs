namespace Cars {
    /// <summary>
    /// One driver: a row of the Amogus table, mapped by Model.csdl/.ssdl/.msl.
    /// </summary>
    public partial class Amogus {
        public int Id { get; set; }
        public string Name { get; set; }
    }
}
