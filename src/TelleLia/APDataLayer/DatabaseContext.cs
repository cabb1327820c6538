/*
 * Maps the application's entities to database tables through EF Core, applies NOCASE collation to
 * every string property, and sets the two parent-child relations that the services load with
 * Include. Program runs EnsureCreated against this model. That call creates the schema only when
 * the database does not exist yet, so model changes here do not alter an existing database.
 */
using APModels.DatabaseModels;
using APModels.EntityManager;
using APModels.GSTAPIModels;
using Microsoft.EntityFrameworkCore;

namespace APDataLayer
{
    public class DatabaseContext : DbContext
    {
        public DatabaseContext(DbContextOptions<DatabaseContext> options) : base(options)
        {
        }

        public DbSet<Registration> Registration { get; set; }
        public DbSet<UserBankDetail> UserBankDetail { get; set; }
        public DbSet<UserProfessionalDetail> UserProfessionalDetail { get; set; }
        public DbSet<States> States { get; set; }
        public DbSet<City> City { get; set; }
        public DbSet<Industry> Industry { get; set; }
        public DbSet<LegalCategory> LegalCategory { get; set; }
        public DbSet<UserIndustryMapping> UserIndustryMapping { get; set; }
        public DbSet<UserCategoryMapping> UserCategoryMapping { get; set; }
        public DbSet<Contactus> Contactus { get; set; }
        public DbSet<Notification> Notification { get; set; }
        public DbSet<NewsFeeds> NewsFeeds { get; set; }
        public DbSet<CasesManagement> CasesManagement { get; set; }
        public DbSet<Bookmark> Bookmark { get; set; }
        public DbSet<Court> Court { get; set; }
        public DbSet<Judge> Judge { get; set; }
        public DbSet<Party> Party { get; set; }
        public DbSet<Counsel> Counsel { get; set; }
        public DbSet<SearchResult> SearchResult { get; set; }

        /// <summary>Text compares without letter case, as users expect.</summary>
        protected override void ConfigureConventions(ModelConfigurationBuilder configurationBuilder)
        {
            // SQLite's NOCASE folds only ASCII letters, so equality and ordering on text ignore
            // case for A to Z but not for other letters.
            configurationBuilder.Properties<string>().UseCollation("NOCASE");
        }

        protected override void OnModelCreating(ModelBuilder modelBuilder)
        {
            modelBuilder.Entity<States>().HasMany(s => s.Cities).WithOne().HasForeignKey(c => c.StateId);
            // This is a self-relation: a sub-industry's ParentId points to its parent, and a null
            // ParentId marks a top-level industry.
            modelBuilder.Entity<Industry>().HasMany(i => i.SubIndustries).WithOne().HasForeignKey(i => i.ParentId);
        }
    }
}
