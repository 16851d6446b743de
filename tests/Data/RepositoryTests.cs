/*
 * Checks, against the seeded SQLite database, that the generic and role repositories load the
 * seeded assessments and roles. It also checks that several contexts can be made in turn over one
 * open connection.
 */
using System.Configuration;
using System.Data.SQLite;
using System.Linq;
using SOLLALIO.Galileo.Data;
using SOLLALIO.Galileo.Data.Repositories;
using SOLLALIO.Galileo.Data.Security;
using SOLLALIO.Galileo.Entity;
using SOLLALIO.Galileo.Entity.Security;
using Xunit;

namespace SOLLALIO.Galileo.Tests.Data
{
    [Collection(SeededDatabase.Collection)]
    public class RepositoryTests
    {
        [Fact]
        public void Enabled_assessments_come_back_with_questions_answers_and_categories()
        {
            using (var repository = new GenericReadOnlyRepository<ApplicationDataContext, Assessment>(new ApplicationDataContext()))
            {
                // includeProperties takes comma-separated navigation paths. These load each
                // question's answers and category along with the assessments, so they can be read
                // after the query. Ordering by Id fixes the order of the two enabled assessments
                // that are expected.
                var assessments = repository.Get(filter: a => a.IsEnabled, orderBy: q => q.OrderBy(a => a.Id),
                                                 includeProperties: "Questions.Answers,Questions.Category").ToList();

                Assert.Equal(new[] { "Dev Ops Playbook Assessment", "Dojo Maturity Model for IT" }, assessments.Select(a => a.Name));
                Assert.All(assessments, a => Assert.NotEmpty(a.Questions));
                Assert.All(assessments.SelectMany(a => a.Questions), q =>
                {
                    Assert.NotEmpty(q.Answers);
                    Assert.False(string.IsNullOrEmpty(q.Category.Name));
                });
                // Every seeded question must carry the "Not Applicable" answer, which scoring
                // treats as counting nothing.
                Assert.All(assessments.SelectMany(a => a.Questions), q => Assert.Contains(q.Answers,
                                a => a.Type == AnswerType.NOT_APPLICABLE && a.Text == "Not Applicable"));
            }
        }

        [Fact]
        public void Contexts_made_over_a_shared_connection_leave_it_usable_for_the_next()
        {
            // Uses the same connection string as the app configuration, so the test reaches the
            // seeded file.
            using (var connection = new SQLiteConnection(ConfigurationManager.ConnectionStrings["ApplicationContextConnectionString"].ConnectionString))
            {
                var factory = new ApplicationDataContextFactory(connection);
                using (var context = factory.CreateContext())
                    Assert.NotEmpty(context.Assessments.ToList());
                // The second context must still query once the first is disposed. This fails if
                // disposing a context closes or disposes the shared connection.
                using (var context = factory.CreateContext())
                    Assert.NotEmpty(context.Assessments.ToList());
            }
        }

        [Fact]
        public void Seeded_roles_hold_their_permissions()
        {
            var repository = new RoleDataRepository(new ApplicationDataContextFactory());

            // Role names are stored as the Roles enum's names.
            var admin = repository.GetByName(Roles.ADMIN.ToString());
            var reviewer = repository.GetByName(Roles.REVIEWER.ToString());

            Assert.True(admin.IsAdmin);
            var expected = new[] { "ASSESSMENT_DETAILS", "PLAYBOOK_DETAILS", "PLAYBOOK_OWNER" };
            // Names are sorted, so the comparison does not depend on storage order; ADMIN and
            // REVIEWER hold the same three permissions.
            Assert.Equal(expected, repository.GetPermissions(admin).Select(p => p.Name).OrderBy(n => n));
            Assert.Equal(expected, repository.GetPermissions(reviewer).Select(p => p.Name).OrderBy(n => n));
            // REVIEWER's PLAYBOOK_OWNER permission carries exactly the Write privileges.
            Assert.Equal(Permission.ValidPermissions.Write,
                         repository.GetPermissions(reviewer).Single(p => p.Name == "PLAYBOOK_OWNER").Privileges);
        }
    }
}
