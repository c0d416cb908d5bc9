/*
 * Entity Framework context over the Amogus table; a single shared instance, created on first
 * request, lets every caller track and save the same entities.
 */
using System.Data.Entity;
using System.Data.Entity.Infrastructure;

namespace Cars {
    public class DriversEntities : DbContext {
        public DriversEntities() : base("name=DriversEntities") { }

        public virtual DbSet<Amogus> Amogus { get; set; }

        private static DriversEntities _context;
        protected override void OnModelCreating(DbModelBuilder modelBuilder) => throw new UnintentionalCodeFirstException();

        /// <summary>
        /// Creates the context on the first call and returns that same instance afterwards.
        /// </summary>
        public static DriversEntities GetContext() => _context is null ? _context = new DriversEntities() : _context;
    }
}
