// Stand-in for the host program's dnData library.
using System.Data.Entity;
using System.Data.SqlClient;
using dnEntity.Models.Mention;

namespace dnData.MentionDbContext
{
    /// <summary>
    /// The EF context over the tables of stubs/schema.sql. The database is given: EF neither
    /// creates nor checks it.
    /// </summary>
    public class Db : DbContext
    {
        static Db()
        {
            Database.SetInitializer<Db>(null);
        }

        public Db(string connectionString, bool contextOwnsConnection)
            : base(new SqlConnection(connectionString), contextOwnsConnection)
        {
        }

        public DbSet<Kunde> Kunden { get; set; }

        public DbSet<KundenRating> KundenRatings { get; set; }

        public DbSet<Rechnung> Rechnungen { get; set; }

        protected override void OnModelCreating(DbModelBuilder modelBuilder)
        {
            // Kunde uses the table and columns that the rating UPDATE writes.
            modelBuilder.Entity<Kunde>().ToTable("kunden");
            modelBuilder.Entity<Kunde>().Property(kunde => kunde.KundenNr).HasColumnName("kdnummer");
            modelBuilder.Entity<Kunde>().Property(kunde => kunde.MandantenNr).HasColumnName("kdmankey");
            modelBuilder.Entity<KundenRating>().ToTable("kundenrating");
            modelBuilder.Entity<Rechnung>().ToTable("rechnungen");
        }
    }
}
