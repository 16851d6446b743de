/*
 * Seeds the application database with fixed reference data after Entity Framework migrations run.
 * It writes one sample log entry outside production, then permissions and the roles that hold
 * them, one team, three assessments, shared question categories, and each assessment's questions
 * with weighted answers. Seed runs the steps in a fixed order because later steps look up, by
 * name, rows that earlier steps saved: roles read saved permissions, and each question step finds
 * its assessment and categories by Name. Every step that runs upserts with AddOrUpdate on a
 * natural key and saves at its end, so repeated runs update matching rows instead of adding
 * copies.
 */
using SOLLALIO.Framework.Logging;
using SOLLALIO.Galileo.Entity;
using SOLLALIO.Galileo.Entity.Security;
using System.Data.Entity;
using System.Data.Entity.Migrations;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Linq;

namespace SOLLALIO.Galileo.Data.Migrations
{
    /// <summary>
    /// ExcludeFromCodeCoverage leaves the whole class out of coverage totals. Being a
    /// DbMigrationsConfiguration for ApplicationDataContext, it is the class the migration tooling
    /// uses when it applies migrations and then calls Seed.
    /// </summary>
    [ExcludeFromCodeCoverage]
    internal sealed class Configuration : DbMigrationsConfiguration<ApplicationDataContext>
    {
        /// <summary>
        /// Created once per Configuration instance and read only for its SeedDebugEnabled and
        /// EnvironmentIsProduction flags. No other state is shared between the seed steps; they
        /// pass data to one another only through the database, by saving and then querying.
        /// </summary>
        private ApplicationDataConfiguration applicationDataConfiguration = new ApplicationDataConfiguration();

        public Configuration()
        {
            // With automatic migrations off, the schema changes only through explicit migration
            // classes. Applying migrations while the model has changes that no migration covers
            // fails instead of altering tables on its own.
            AutomaticMigrationsEnabled = false;
            // EF stores this key with each migration history row and uses it to pick the rows that
            // belong to this configuration. If the value changes, the stored history no longer
            // matches, and EF treats the database as having no migrations applied for this
            // context. Keep the string exactly as it is.
            ContextKey = "SOLLALIO.ChemApps.Data.ApplicationDataContext";
        }

        /// <summary>
        /// EF calls Seed after every migration update, not only the first, so each step must be
        /// safe to repeat; that is why all of them upsert by a natural key. An exception in any
        /// step stops the steps after it, while the steps before it have already called SaveChanges
        /// themselves.
        /// </summary>
        protected override void Seed(ApplicationDataContext context)
        {
            // SeedDebugEnabled gates the debugger prompt. When it is false, the whole block is
            // skipped and seeding starts at once.
            if (applicationDataConfiguration.SeedDebugEnabled)
            {
                // Launch is called only when nothing is attached yet. A session already debugging
                // the process goes straight on into the seed steps.
                if (Debugger.IsAttached == false)
                {
                    // Debugger.Launch asks for a debugger to attach to the process running the
                    // seed. Execution then continues into the steps below, where breakpoints can
                    // be hit.
                    Debugger.Launch();
                }
            }

            // Depends on no other step. It writes nothing when the environment is production.
            SeedApplicationLogEntries(context);
            // Saves its permissions before building roles, inside the same step, so it needs
            // nothing from an earlier step.
            SeedRolesAndPermissions(context);
            // Must run before the three question steps, which look up each assessment by Name and
            // read its Id. If this call moved after them, those lookups would return null and the
            // .Id access would throw.
            SeedAssessments(context);
            // Nothing else in Seed reads teams, so this call's position among the steps does not
            // change any result.
            SeedTeams(context);
            // Must also run before the question steps, because every question takes its CategoryId
            // from a lookup by category Name.
            SeedCategories(context);
            // The three question steps each read one assessment and their own categories, and none
            // reads another's questions, so their order among themselves does not matter.
            SeedDevOpsAssessmentQuestionsAndAnswers(context);
            // The Scrum assessment is saved with IsEnabled false, yet its questions are still
            // written here on every run.
            SeedScrumAssessmentQuestionsAndAnswers(context);
            // Last step. It reads the Dojo assessment and the nine categories whose Order runs
            // from 0 to 8.
            SeedDojoAssessmentQuestionsAndAnswers(context);
        }

        /// <summary>
        /// Writes or refreshes one marker row in the application log, identified by EventId. On a
        /// fresh non-production database the row is inserted; on later runs the same row is found
        /// and its fields are overwritten with the values below.
        /// </summary>
        private void SeedApplicationLogEntries(ApplicationDataContext context)
        {
            // In production no log row is written or updated. A marker row left by an earlier
            // non-production seed of the same database is not removed either.
            if (applicationDataConfiguration.EnvironmentIsProduction)
            {
                // Returning here skips SaveChanges, so this step leaves no pending changes in the
                // context.
                return;
            }

            // EventId 99999999 is the identity of the seeded row. This lookup, the assignment below
            // and the AddOrUpdate key must use the same value, or reruns add duplicates.
            var existing = context.ApplicationLogEntries.FirstOrDefault(e => e.EventId == 99999999);
            // FirstOrDefault returns null when no row has this EventId yet. A new instance is then
            // made, so the one block of assignments below fills the fields for both the insert
            // case and the update case.
            if (existing == null)
            {
                // The new object is not added to the context here; AddOrUpdate below inserts it
                // because its EventId matches no row.
                existing = new ApplicationLogEntry();
            }

            existing.EventId = 99999999;
            // Refreshed with UtcNow on every run, so after a rerun the row shows the time of the
            // latest seed, not the first one.
            existing.Timestamp = DateTime.UtcNow;
            existing.Source = "Database Seeding";
            // SessionDetails and, below, Exception are set explicitly to empty strings, so every
            // text field of the seeded row has a value.
            existing.SessionDetails = "";
            existing.Message = "This is a seeded application log entry.";
            // Level is stored as the int value of LogLevel.Information, so code that reads this
            // column compares it with the enum's numeric values.
            existing.Level = (int)LogLevel.Information;
            existing.Exception = string.Empty;

            // Matched on EventId rather than the primary key. A fresh object from the null check is
            // inserted, and an existing match is updated in place.
            context.ApplicationLogEntries.AddOrUpdate(e => e.EventId, new ApplicationLogEntry[] {existing});

            // Inserts the new row or saves the changes made to the tracked existing one; in
            // production this line is never reached.
            context.SaveChanges();
        }

        /// <summary>
        /// Roles take their permission lists from queries against the table, not from the local
        /// list. Any permission row present at that moment, whether seeded here or already there,
        /// can therefore reach the admin role when that role is first inserted.
        /// </summary>
        private void SeedRolesAndPermissions(ApplicationDataContext context)
        {
            // Name, which is the upsert key, comes from each Permissions enum member's ToString.
            // The stored names are exactly the member names.
            List<Permission> permissions = new List<Permission>();
            // Renaming the PLAYBOOK_DETAILS enum member would insert a new permission row on the
            // next seed and leave the old row in place, because Name is the key.
            permissions.Add(new Permission { Name = Permissions.PLAYBOOK_DETAILS.ToString(), Description = "Ability to view completed playbooks created by others.", Privileges = Permission.ValidPermissions.Read });
            // PLAYBOOK_OWNER is the only Write permission here; the other two are Read.
            permissions.Add(new Permission { Name = Permissions.PLAYBOOK_OWNER.ToString(), Description = "Ability to edit playbook ownership created and owned by others.", Privileges = Permission.ValidPermissions.Write });
            permissions.Add(new Permission { Name = Permissions.ASSESSMENT_DETAILS.ToString(), Description = "Ability to view completed assessments created by others.", Privileges = Permission.ValidPermissions.Read });

            // Upsert by Name. For a permission that already exists, Description and Privileges are
            // overwritten with the values above on each run, so edits made to these rows in the
            // database do not survive a reseed.
            context.Permissions.AddOrUpdate(p => p.Name, permissions.ToArray());
            // This save must happen before the roles below read context.Permissions. Without it, a
            // fresh database would give the Administrator role an empty permission list.
            context.SaveChanges();

            // All three seeded names are listed, so on a database holding only these rows Reviewer
            // and Administrator end up with the same three permissions. A name left out of this
            // array is left off Reviewer.
            string[] reviewerPermissions = { Permissions.PLAYBOOK_DETAILS.ToString(), Permissions.PLAYBOOK_OWNER.ToString(), Permissions.ASSESSMENT_DETAILS.ToString() };

            List<Role> roles = new List<Role>();
            // context.Permissions.ToList() loads every permission row, so the admin role is linked
            // to all of them, not just the three above. IsAdmin true is the only flag that
            // separates the two roles here.
            roles.Add(new Role {Name = Roles.ADMIN.ToString(), Description = "Site administrator", IsAdmin = true, Permissions = context.Permissions.ToList()});
            // Contains on a local array becomes an IN list in the SQL query, matched by exact
            // Name. For example, the three names above select the three rows just saved, so
            // Reviewer gets all three.
            roles.Add(new Role { Name = Roles.REVIEWER.ToString(), Description = "Reviews all user inputted data", IsAdmin = false, Permissions = context.Permissions.Where(p => reviewerPermissions.Contains(p.Name)).ToList()});

            // For a role that already exists, AddOrUpdate copies only scalar values such as
            // Description and IsAdmin onto it. The Permissions collection of the new Role object
            // is used only when the role is inserted, so changes to these lists reach a role only
            // on its first seed.
            roles.ForEach(role => { context.Roles.AddOrUpdate(r => r.Name, role);});
            // Saves the roles and, for roles inserted in this run, their links to permissions.
            context.SaveChanges();
        }

        /// <summary>
        /// Seeds one team, keyed by Name. On a rerun the matching row receives the scalar values of
        /// this new object, including defaults for any property not set here.
        /// </summary>
        private void SeedTeams(ApplicationDataContext context)
        {
            List<Team> teams = new List<Team>() { new Team() { Name = "Team ABC" } };

            // Name is the only match key, so renaming the team here would add a second team and
            // leave the first.
            context.Teams.AddOrUpdate(t => t.Name, teams.ToArray());
            // Saved on its own; no later step reads teams.
            context.SaveChanges();
        }

        /// <summary>
        /// Assessment Name is both the AddOrUpdate key and the string the three question steps
        /// search for. A rename here must be copied to those lookups, or the
        /// question seeding throws.
        /// </summary>
        private void SeedAssessments(ApplicationDataContext context)
        {
            // Only the Scrum assessment sets IsEnabled false. The other two keep the property's
            // default, and on a rerun that default is copied over the stored value, as are the
            // Instructions texts. The "\n\n" sequences are stored as newline characters that
            // separate paragraphs.
            List<Assessment> assessments = new List<Assessment>()
            {
               new Assessment() { Name = "Dev Ops Playbook Assessment", Instructions = "The assessments you take will benchmark your team's current DevOps practices. Input and results are categorized into focus areas to highlight where your team excels and where there may be opportunity to implement additional DevOps practices.\n\nWhen you take an assessment, you should be prepared to answer on behalf of your entire team, project or application.  Before you take the assessment, you will be able to provide the name of the group you are representing.\n\nPlease respond to each question in each assessment. Each assessments should take about 15 minutes to complete.", PlaybookInstructions = "Create playbooks to document your team, project, or application commitments to adopting and implementing DevOps and Agile principles and practices."},
               new Assessment() { Name = "Scrum Maturity Assessment", Instructions = "This assessment will measure how mature your Scrum practices are within your team, project or application.", PlaybookInstructions = "Create playbooks to document your team, project, or application commitments to adopting and implementing scrum practices.", IsEnabled = false},
               new Assessment() { Name = "Dojo Maturity Model for IT", Instructions = "This assessment will measure ... something cool! Need more details here.", PlaybookInstructions = "NEED TO UPDATE! Create playbooks to document your team, project, or application commitments to adopting and implementing scrum practices."}
            };

            // Each assessment is matched by Name in its own AddOrUpdate call. An existing row
            // keeps its Id and gets the scalar values of the new object.
            assessments.ForEach(assessment => { context.Assessments.AddOrUpdate(a => a.Name, assessment); });
            // After this save, the three question steps can find the assessment Ids.
            context.SaveChanges();
        }

        /// <summary>
        /// All categories go into one shared table keyed by Name, with no link to an assessment set
        /// here. Order values restart in each group: the DevOps six use 0 to 25 in steps of 5, the
        /// Scrum three use 0, 5 and 10, and the Dojo nine use 0 to 8. "Continous Integration",
        /// "Delivery" and "Teamwork" therefore all have Order 0.
        /// </summary>
        private void SeedCategories(ApplicationDataContext context)
        {
            // Each Name must match, character for character and with the spelling used here, the
            // string that a question step passes to FirstOrDefault. A mismatch makes that lookup
            // return null and the .Id access throw NullReferenceException.
            List<QuestionCategory> categories = new List<QuestionCategory>()
            {
                new QuestionCategory() { Name = "Continous Integration", Order = 0 },
                new QuestionCategory() { Name = "Automated Testing", Order = 5 },
                new QuestionCategory() { Name = "IaC", Order = 10 },
                new QuestionCategory() { Name = "Continous Delivery", Order = 15 },
                new QuestionCategory() { Name = "Continous Deployment", Order = 20 },
                new QuestionCategory() { Name = "Continous Monitoring", Order = 25 },
                new QuestionCategory() { Name = "Delivery", Order = 0 },
                new QuestionCategory() { Name = "Team", Order = 5 },
                new QuestionCategory() { Name = "Communication", Order = 10 },
                new QuestionCategory() { Name = "Teamwork", Order = 0},
                new QuestionCategory() { Name = "Work Management", Order = 1},
                new QuestionCategory() { Name = "Source Management", Order = 2},
                new QuestionCategory() { Name = "Build Management & Continuous Integration", Order = 3},
                new QuestionCategory() { Name = "Environments", Order = 4},
                new QuestionCategory() { Name = "Deployments", Order = 5},
                new QuestionCategory() { Name = "Release Management & Compliance", Order = 6},
                new QuestionCategory() { Name = "Testing", Order = 7},
                new QuestionCategory() { Name = "Data Management", Order = 8}
            };

            // Because Name is the key, a category renamed here is inserted as a new row. The old
            // row stays, along with any questions that point to it.
            categories.ForEach(c => { context.QuestionCategories.AddOrUpdate(a => a.Name, c); });
            // After this save, the question steps can resolve every CategoryId by name.
            context.SaveChanges();
        }

        /// <summary>
        /// Builds 33 DevOps questions whose Order restarts at 0 in each category: Continous
        /// Integration 0 to 6, Automated Testing 0 to 13, IaC 0 to 1, Continous Delivery 0 to 2,
        /// Continous Deployment 0 to 1, Continous Monitoring 0 to 4. Most answer lists have five
        /// options weighted 0, 1, 3, 5, 7. Questions in the Delivery, Deployment and Monitoring
        /// categories have four options weighted 0, 1, 3, 5, so their top weight is 5, not 7.
        /// </summary>
        private void SeedDevOpsAssessmentQuestionsAndAnswers(ApplicationDataContext context)
        {
            // This string must equal the Name given in SeedAssessments. If no row matches,
            // assessment is null and the first assessment.Id below throws NullReferenceException
            // before anything is added.
            Assessment assessment = context.Assessments.FirstOrDefault(x => x.Name.Equals("Dev Ops Playbook Assessment"));

            // Each CategoryId expression queries the database separately. There are 33 questions
            // here, so a rerun issues 33 category lookups.
            List<Question> questions = new List<Question>()
            {
                new Question()
                {
                    // Question Text forms part of the upsert key at the end of this method. Editing
                    // a question's text inserts a new question rather than updating the old one.
                    Text = "Source code management  (SCM) use",
                    CategoryId = context.QuestionCategories.FirstOrDefault(x => x.Name == "Continous Integration").Id,
                    Order = 0,
                    AssessmentId = assessment.Id,
                    Answers = new List<Answer>() { new MultipleChoiceAnswer() { Text = "No SCM", Weight = 0}, new MultipleChoiceAnswer() { Text = "SCM for application code", Weight = 1}, new MultipleChoiceAnswer() { Text = "+ Configuration, configuration", Weight = 3}, new MultipleChoiceAnswer() { Text = "+ Test source code", Weight = 5}, new MultipleChoiceAnswer() { Text = "+ Builds and containers", Weight = 7} }
                }
                ,
                new Question()
                {
                    Text = "CI tool use",
                    CategoryId = context.QuestionCategories.FirstOrDefault(x => x.Name == "Continous Integration").Id,
                    Order = 1,
                    AssessmentId = assessment.Id,
                    Answers = new List<Answer>() { new MultipleChoiceAnswer() { Text = "No CI tool", Weight = 0}, new MultipleChoiceAnswer() { Text = "CI tool with manual build controls", Weight = 1}, new MultipleChoiceAnswer() { Text = "CI tool with scheduled automated builds (tool does not have the knowledge of change in source code branch)", Weight = 3}, new MultipleChoiceAnswer() { Text = "CI tool with automated change detection and automated deployment from development branch ONLY to development environment", Weight = 5}, new MultipleChoiceAnswer() { Text = "CI tool with automated change detection and automated deployment from all branches (development, feature, release) to all environments (Dev, test, QA)", Weight = 7} }
                },
                new Question()
                {
                    Text = "Integration of developer code",
                    CategoryId = context.QuestionCategories.FirstOrDefault(x => x.Name == "Continous Integration").Id,
                    Order = 2,
                    AssessmentId = assessment.Id,
                    Answers = new List<Answer>() { new MultipleChoiceAnswer() { Text = "No check-in, integrate until the whole capability (e.g., module or feature) is complete", Weight = 0}, new MultipleChoiceAnswer() { Text = "Integrate daily (no unit test runs before commit)", Weight = 1}, new MultipleChoiceAnswer() { Text = "No check-in, integrate until the whole capability (e.g., module or feature) is complete", Weight = 3}, new MultipleChoiceAnswer() { Text = "Integrate daily after running all unit tests, if unit tests pass; otherwise, STOP", Weight = 5}, new MultipleChoiceAnswer() { Text = "Integrate as methods (smallest executable code) are complete after running all unit tests, if unit tests pass; otherwise, STOP", Weight = 7} }
                },
                new Question()
                {
                    Text = "Alerts/ notifications and actions during CI",
                    CategoryId = context.QuestionCategories.FirstOrDefault(x => x.Name == "Continous Integration").Id,
                    Order = 3,
                    AssessmentId = assessment.Id,
                    Answers = new List<Answer>() { new MultipleChoiceAnswer() { Text = "No ACTION is taken for results of CI activities", Weight = 0}, new MultipleChoiceAnswer() { Text = "If the build breaks due to a check-in, ACTION = STOP", Weight = 1}, new MultipleChoiceAnswer() { Text = "When build does not break with check-in, but unit test fails, ACTION = REVERT back to the file, but other developers can continue to check their code", Weight = 3}, new MultipleChoiceAnswer() { Text = "When there is an action, have mechanisms in place to communicate to a configurable set of team members (e.g., for a defect, notify developer and technical lead)", Weight = 5}, new MultipleChoiceAnswer() { Text = "Automatically stop the build process until all automated tests pass and there are no build errors", Weight = 7} }
                },
                new Question()
                {
                    Text = "Source-code branching",
                    CategoryId = context.QuestionCategories.FirstOrDefault(x => x.Name == "Continous Integration").Id,
                    Order = 4,
                    AssessmentId = assessment.Id,
                    Answers = new List<Answer>() { new MultipleChoiceAnswer() { Text = "No branching", Weight = 0}, new MultipleChoiceAnswer() { Text = "Multiple repositories (copies of source code) used instead of branching", Weight = 1}, new MultipleChoiceAnswer() { Text = "Centralized workflow (single point of entry for all changes)", Weight = 3}, new MultipleChoiceAnswer() { Text = "Feature branch workflow (dedicated branch for each feature versus using a centralized single location)", Weight = 5}, new MultipleChoiceAnswer() { Text = "Gitflow workflow (structured branching policy that accounts for features, hotfixes, and releases)", Weight = 7} }
                },
                new Question()
                {
                    Text = "CI prerequisites",
                    CategoryId = context.QuestionCategories.FirstOrDefault(x => x.Name == "Continous Integration").Id,
                    Order = 5,
                    AssessmentId = assessment.Id,
                    Answers = new List<Answer>() { new MultipleChoiceAnswer() { Text = "Not ready for CI", Weight = 0}, new MultipleChoiceAnswer() { Text = "Regular developer check- in to development branch", Weight = 1}, new MultipleChoiceAnswer() { Text = "Comprehensive automated test harness exists", Weight = 3}, new MultipleChoiceAnswer() { Text = "Developer environment (local) has access to refreshable test data, application build scripts, standardized environment (app and database)", Weight = 5}, new MultipleChoiceAnswer() { Text = "Automated build scripts and short test process exist AND developer runs for each check- in", Weight = 7} }
                },
                new Question()
                {
                    Text = "Automation controlled by CI tool",
                    CategoryId = context.QuestionCategories.FirstOrDefault(x => x.Name == "Continous Integration").Id,
                    Order = 6,
                    AssessmentId = assessment.Id,
                    Answers = new List<Answer>() { new MultipleChoiceAnswer() { Text = "Only build automation to development", Weight = 0}, new MultipleChoiceAnswer() { Text = "+ Build automation to all of the environments (test, QA, and others)", Weight = 1}, new MultipleChoiceAnswer() { Text = "+ Unit test for all layers of the application", Weight = 3}, new MultipleChoiceAnswer() { Text = "+ Security tests", Weight = 5}, new MultipleChoiceAnswer() { Text = "+ Performance tests", Weight = 7} }
                },
                new Question()
                {
                    Text = "Automated testing",
                    CategoryId = context.QuestionCategories.FirstOrDefault(x => x.Name == "Automated Testing").Id,
                    Order = 0,
                    AssessmentId = assessment.Id,
                    Answers = new List<Answer>() { new MultipleChoiceAnswer() { Text = "No automated tests", Weight = 0}, new MultipleChoiceAnswer() { Text = "Unit tests", Weight = 1}, new MultipleChoiceAnswer() { Text = "+ Functional Scenario Tests", Weight = 3}, new MultipleChoiceAnswer() { Text = "+ Security Tests", Weight = 5}, new MultipleChoiceAnswer() { Text = "+ Performance Tests", Weight = 7} }
                },
                new Question()
                {
                    Text = "Static analysis",
                    CategoryId = context.QuestionCategories.FirstOrDefault(x => x.Name == "Automated Testing").Id,
                    Order = 1,
                    AssessmentId = assessment.Id,
                    Answers = new List<Answer>() { new MultipleChoiceAnswer() { Text = "No static analysis tool used", Weight = 0}, new MultipleChoiceAnswer() { Text = "Heavy-duty static analysis tool (e.g., IBM AppScan) used at project level", Weight = 1}, new MultipleChoiceAnswer() { Text = "Developers use static analysis tool (suitable for the technical stack) for each file commit", Weight = 3}, new MultipleChoiceAnswer() { Text = "CI initiates the tool developers use at every code deployment", Weight = 5}, new MultipleChoiceAnswer() { Text = "CI initiates the developer code at every deployment for the code base and the project tool for defined frequency (e.g., every sprint, release)", Weight = 7} }
                },
                new Question()
                {
                    Text = "Actions for automated test results",
                    CategoryId = context.QuestionCategories.FirstOrDefault(x => x.Name == "Automated Testing").Id,
                    Order = 2,
                    AssessmentId = assessment.Id,
                    Answers = new List<Answer>() { new MultipleChoiceAnswer() { Text = "No action taken", Weight = 0}, new MultipleChoiceAnswer() { Text = "Actions are documented and it is left up to developers to fix the problems", Weight = 1}, new MultipleChoiceAnswer() { Text = "Actions are taken for each sprint", Weight = 3}, new MultipleChoiceAnswer() { Text = "Problems are reviewed by development team and actions planned into the sprint plans", Weight = 5}, new MultipleChoiceAnswer() { Text = "When any automated test fails, team stops to triage the problem", Weight = 7} }
                },
                new Question()
                {
                    Text = "Automated code quality review frequency",
                    CategoryId = context.QuestionCategories.FirstOrDefault(x => x.Name == "Automated Testing").Id,
                    Order = 3,
                    AssessmentId = assessment.Id,
                    Answers = new List<Answer>() { new MultipleChoiceAnswer() { Text = "No automated code quality scanning", Weight = 0}, new MultipleChoiceAnswer() { Text = "Performed by technical lead at random code reviews", Weight = 1}, new MultipleChoiceAnswer() { Text = "For every release by the development team", Weight = 3}, new MultipleChoiceAnswer() { Text = "For every sprint, by the development team", Weight = 5}, new MultipleChoiceAnswer() { Text = "For every checked in file, by the CI tool", Weight = 7} }
                },
                new Question()
                {
                    Text = "Unit tests",
                    CategoryId = context.QuestionCategories.FirstOrDefault(x => x.Name == "Automated Testing").Id,
                    Order = 4,
                    AssessmentId = assessment.Id,
                    Answers = new List<Answer>() { new MultipleChoiceAnswer() { Text = "No unit tests", Weight = 0}, new MultipleChoiceAnswer() { Text = "Few simple tests", Weight = 1}, new MultipleChoiceAnswer() { Text = "Design for testability", Weight = 3}, new MultipleChoiceAnswer() { Text = "Test-driven development for both UIs and APIs", Weight = 5}, new MultipleChoiceAnswer() { Text = "Code coverage", Weight = 7} }
                },
                new Question()
                {
                    Text = "Unit test coverage",
                    CategoryId = context.QuestionCategories.FirstOrDefault(x => x.Name == "Automated Testing").Id,
                    Order = 5,
                    AssessmentId = assessment.Id,
                    Answers = new List<Answer>() { new MultipleChoiceAnswer() { Text = "No unit test coverage tool used", Weight = 0}, new MultipleChoiceAnswer() { Text = "Coverage <25%", Weight = 1}, new MultipleChoiceAnswer() { Text = "Coverage >25% to <50%", Weight = 3}, new MultipleChoiceAnswer() { Text = "Coverage >50% to <75%", Weight = 5}, new MultipleChoiceAnswer() { Text = "Coverage >75%", Weight = 7} }
                },
                new Question()
                {
                    Text = "Unit test frequency",
                    CategoryId = context.QuestionCategories.FirstOrDefault(x => x.Name == "Automated Testing").Id,
                    Order = 6,
                    AssessmentId = assessment.Id,
                    Answers = new List<Answer>() { new MultipleChoiceAnswer() { Text = "No unit test", Weight = 0}, new MultipleChoiceAnswer() { Text = "Developers run their own tests in ad hoc fashion", Weight = 1}, new MultipleChoiceAnswer() { Text = "Developers run the entire harness at commit", Weight = 3}, new MultipleChoiceAnswer() { Text = "CI tool runs the harness for development environment and builds for the entire build", Weight = 5}, new MultipleChoiceAnswer() { Text = "CI tool runs the harness for every build on every environment", Weight = 7} }
                },
                new Question()
                {
                    Text = "Scenario (functional or story) test coverage",
                    CategoryId = context.QuestionCategories.FirstOrDefault(x => x.Name == "Automated Testing").Id,
                    Order = 7,
                    AssessmentId = assessment.Id,
                    Answers = new List<Answer>() { new MultipleChoiceAnswer() { Text = "No automated scenario test", Weight = 0}, new MultipleChoiceAnswer() { Text = "User story coverage <25%", Weight = 1}, new MultipleChoiceAnswer() { Text = "User story coverage >25% to <50%", Weight = 3}, new MultipleChoiceAnswer() { Text = "User story coverage >50% to <75%", Weight = 5}, new MultipleChoiceAnswer() { Text = "User story coverage >75%", Weight = 7} }
                },
                new Question()
                {
                    Text = "Penetration Testing Frequency",
                    CategoryId = context.QuestionCategories.FirstOrDefault(x => x.Name == "Automated Testing").Id,
                    Order = 8,
                    AssessmentId = assessment.Id,
                    Answers = new List<Answer>() { new MultipleChoiceAnswer() { Text = "No penetration scanning", Weight = 0}, new MultipleChoiceAnswer() { Text = "Performed by another team at the time of a security accreditation", Weight = 1}, new MultipleChoiceAnswer() { Text = "Performed by another team for every release", Weight = 3}, new MultipleChoiceAnswer() { Text = "Performed by another team for every sprint", Weight = 5}, new MultipleChoiceAnswer() { Text = "For every checked in file, by the CI tool", Weight = 7} }
                },
                new Question()
                {
                    Text = "Performance tests",
                    CategoryId = context.QuestionCategories.FirstOrDefault(x => x.Name == "Automated Testing").Id,
                    Order = 9,
                    AssessmentId = assessment.Id,
                    Answers = new List<Answer>() { new MultipleChoiceAnswer() { Text = "No performance test", Weight = 0}, new MultipleChoiceAnswer() { Text = "Performance test selected functionality", Weight = 1}, new MultipleChoiceAnswer() { Text = "Performance test everything", Weight = 3}, new MultipleChoiceAnswer() { Text = "Performance test with SLAs (transaction SLA, page load SLA)", Weight = 5}, new MultipleChoiceAnswer() { Text = "Performance measurement and tests in production", Weight = 7} }
                },
                new Question()
                {
                    Text = "Performance test frequency",
                    CategoryId = context.QuestionCategories.FirstOrDefault(x => x.Name == "Automated Testing").Id,
                    Order = 10,
                    AssessmentId = assessment.Id,
                    Answers = new List<Answer>() { new MultipleChoiceAnswer() { Text = "No performance test", Weight = 0}, new MultipleChoiceAnswer() { Text = "Ad hoc", Weight = 1}, new MultipleChoiceAnswer() { Text = "For every release", Weight = 3}, new MultipleChoiceAnswer() { Text = "For every sprint", Weight = 5}, new MultipleChoiceAnswer() { Text = "Continuously", Weight = 7} }
                },
                new Question()
                {
                    Text = "Performance test types",
                    CategoryId = context.QuestionCategories.FirstOrDefault(x => x.Name == "Automated Testing").Id,
                    Order = 11,
                    AssessmentId = assessment.Id,
                    Answers = new List<Answer>() { new MultipleChoiceAnswer() { Text = "No performance tests", Weight = 0}, new MultipleChoiceAnswer() { Text = "Performance test", Weight = 1}, new MultipleChoiceAnswer() { Text = "+ Load test", Weight = 3}, new MultipleChoiceAnswer() { Text = "+ Soak test (application might work well for a period of time under load, and then fail)", Weight = 5}, new MultipleChoiceAnswer() { Text = "+ Stress test (test application’s limits)", Weight = 7} }
                },
                new Question()
                {
                    Text = "Security test types",
                    CategoryId = context.QuestionCategories.FirstOrDefault(x => x.Name == "Automated Testing").Id,
                    Order = 12,
                    AssessmentId = assessment.Id,
                    Answers = new List<Answer>() { new MultipleChoiceAnswer() { Text = "No security tests", Weight = 0}, new MultipleChoiceAnswer() { Text = "Vulnerability scanning", Weight = 1}, new MultipleChoiceAnswer() { Text = "+ Automated code review", Weight = 3}, new MultipleChoiceAnswer() { Text = "+ Static code analysis", Weight = 5}, new MultipleChoiceAnswer() { Text = "+ Penetration testing", Weight = 7} }
                },
                new Question()
                {
                    Text = "Vulnerability scanning frequency",
                    CategoryId = context.QuestionCategories.FirstOrDefault(x => x.Name == "Automated Testing").Id,
                    Order = 13,
                    AssessmentId = assessment.Id,
                    Answers = new List<Answer>() { new MultipleChoiceAnswer() { Text = "No vulnerability scanning", Weight = 0}, new MultipleChoiceAnswer() { Text = "Performed by another team after the release is ready", Weight = 1}, new MultipleChoiceAnswer() { Text = "For every release by the development team", Weight = 3}, new MultipleChoiceAnswer() { Text = "For every sprint, by the development team", Weight = 5}, new MultipleChoiceAnswer() { Text = "For every checked-in file, by the CI tool", Weight = 7} }
                },
                new Question()
                {
                    Text = "Automated infrastructure provisioning",
                    CategoryId = context.QuestionCategories.FirstOrDefault(x => x.Name == "IaC").Id,
                    Order = 0,
                    AssessmentId = assessment.Id,
                    Answers = new List<Answer>() { new MultipleChoiceAnswer() { Text = "No automated infrastructure provisioning", Weight = 0}, new MultipleChoiceAnswer() { Text = "Data center set up, physical servers virtualized, and allocated to applications manually", Weight = 1}, new MultipleChoiceAnswer() { Text = "IaaS is used; on demand infrastructure resources creation when manually requested", Weight = 3}, new MultipleChoiceAnswer() { Text = "Infrastructure provisioning automated by APIs, but not tied to application scalability", Weight = 5}, new MultipleChoiceAnswer() { Text = "Infrastructure is provisioned dynamically as the use increases and decreases", Weight = 7} }
                },
                new Question()
                {
                    Text = "Containerization use",
                    CategoryId = context.QuestionCategories.FirstOrDefault(x => x.Name == "IaC").Id,
                    Order = 1,
                    AssessmentId = assessment.Id,
                    Answers = new List<Answer>() { new MultipleChoiceAnswer() { Text = "No containerization", Weight = 0}, new MultipleChoiceAnswer() { Text = "Containerized monolithic application deployment", Weight = 1}, new MultipleChoiceAnswer() { Text = "Containerized modules and independent provisioning of the containerized modules", Weight = 3}, new MultipleChoiceAnswer() { Text = "Containerized microservices and auto scale of microservices on existing ready–to-use infrastructure", Weight = 5}, new MultipleChoiceAnswer() { Text = "Containerized microservices and integrated auto scale of containers and underlying infrastructure", Weight = 7} }
                },
                new Question()
                {
                    Text = "Automated acceptance tests",
                    CategoryId = context.QuestionCategories.FirstOrDefault(x => x.Name == "Continous Delivery").Id,
                    Order = 0,
                    AssessmentId = assessment.Id,
                    Answers = new List<Answer>() { new MultipleChoiceAnswer() { Text = "No automated acceptance test suite There is human interaction and gate reviews", Weight = 0}, new MultipleChoiceAnswer() { Text = "100% coverage with automated acceptance tests used as the “definition of done” for the development team", Weight = 1}, new MultipleChoiceAnswer() { Text = "Product owner uses the results, but performs manual tests as well before go-live decision", Weight = 3}, new MultipleChoiceAnswer() { Text = "Product owner relies on automated acceptance tests completely to go live with the build", Weight = 5} }
                },
                new Question()
                {
                    Text = "Contract constraints",
                    CategoryId = context.QuestionCategories.FirstOrDefault(x => x.Name == "Continous Delivery").Id,
                    Order = 1,
                    AssessmentId = assessment.Id,
                    Answers = new List<Answer>() { new MultipleChoiceAnswer() { Text = "Contract does not allow results of automated tests to be used for delivery", Weight = 0}, new MultipleChoiceAnswer() { Text = "Builds tested and delivered to development and test environments without manual intervention (fully automated)", Weight = 1}, new MultipleChoiceAnswer() { Text = "Builds to QA and UAT environments pass through manual testing gate", Weight = 3}, new MultipleChoiceAnswer() { Text = "Builds delivered to QA and UAT environments without any manual intervention (i.e., data, configuration, networking)", Weight = 5} }
                },
                new Question()
                {
                    Text = "Deployment pipeline",
                    CategoryId = context.QuestionCategories.FirstOrDefault(x => x.Name == "Continous Delivery").Id,
                    Order = 2,
                    AssessmentId = assessment.Id,
                    Answers = new List<Answer>() { new MultipleChoiceAnswer() { Text = "No automated deployment pipeline", Weight = 0}, new MultipleChoiceAnswer() { Text = "Deployment pipeline allows CI and deployment to QA and test environments", Weight = 1}, new MultipleChoiceAnswer() { Text = "Deployment pipeline is configurable to enable full automation from development to production deployment, but cannot be used due to contractual gates", Weight = 3}, new MultipleChoiceAnswer() { Text = "Fully automated deployment pipeline exists It’s possible to insert a manual approval step, which is used with or without a manual check for production deployment", Weight = 5} }
                },
                new Question()
                {
                    Text = "Deployment to production",
                    CategoryId = context.QuestionCategories.FirstOrDefault(x => x.Name == "Continous Deployment").Id,
                    Order = 0,
                    AssessmentId = assessment.Id,
                    Answers = new List<Answer>() { new MultipleChoiceAnswer() { Text = "System is taken offline. All conducted manually using standard operating procedures and step - by - step installation guide", Weight = 0}, new MultipleChoiceAnswer() { Text = "System is taken offline Step-by-step installation, but ALL steps include automated configurations", Weight = 1}, new MultipleChoiceAnswer() { Text = "System is taken offline. One-click deployment is performed and tested before go live", Weight = 3}, new MultipleChoiceAnswer() { Text = "Zero downtime release System is upgraded with the build without taking the system down", Weight = 5} }
                },
                new Question()
                {
                    Text = "Deployment capabilities",
                    CategoryId = context.QuestionCategories.FirstOrDefault(x => x.Name == "Continous Deployment").Id,
                    Order = 1,
                    AssessmentId = assessment.Id,
                    Answers = new List<Answer>() { new MultipleChoiceAnswer() { Text = "No automated deployment", Weight = 0}, new MultipleChoiceAnswer() { Text = "Canary releasing; build deployed to canary environment first  After testing the canary in production build, the system is taken down and the upgrade is performed", Weight = 1}, new MultipleChoiceAnswer() { Text = "First deploy to canary and then upgrade servers one at a time until the deployment is complete. No downtime", Weight = 3}, new MultipleChoiceAnswer() { Text = "Blue/green deployment No downtime (two identical versions of production: blue and green; one is upgraded and replaced with the other at the DNS level)", Weight = 5} }
                },
                new Question()
                {
                    Text = "Monitoring solution",
                    CategoryId = context.QuestionCategories.FirstOrDefault(x => x.Name == "Continous Monitoring").Id,
                    Order = 0,
                    AssessmentId = assessment.Id,
                    Answers = new List<Answer>() { new MultipleChoiceAnswer() { Text = "Limited used of monitoring tools by the operations team", Weight = 0}, new MultipleChoiceAnswer() { Text = "Monitoring types: Application performance monitoring, log monitoring and analysis, security monitoring", Weight = 1}, new MultipleChoiceAnswer() { Text = "Three monitoring types: Application performance monitoring, log monitoring and analysis, security monitoring", Weight = 3}, new MultipleChoiceAnswer() { Text = "All of these monitoring types: Application performance monitoring, log monitoring and analysis, security monitoring", Weight = 5} }
                },
                new Question()
                {
                    Text = "Alerting solution",
                    CategoryId = context.QuestionCategories.FirstOrDefault(x => x.Name == "Continous Monitoring").Id,
                    Order = 1,
                    AssessmentId = assessment.Id,
                    Answers = new List<Answer>() { new MultipleChoiceAnswer() { Text = "Responsible parties are alerted by team monitoring logs, application, and security", Weight = 0}, new MultipleChoiceAnswer() { Text = "Alerts provide detailed information about the nature of monitoring trigger", Weight = 1}, new MultipleChoiceAnswer() { Text = "Alerting solution provides historic list of previous events, including event details", Weight = 3}, new MultipleChoiceAnswer() { Text = "Alerting thresholds are modifiable", Weight = 5} }
                },
                new Question()
                {
                    Text = "Application performance monitoring",
                    CategoryId = context.QuestionCategories.FirstOrDefault(x => x.Name == "Continous Monitoring").Id,
                    Order = 2,
                    AssessmentId = assessment.Id,
                    Answers = new List<Answer>() { new MultipleChoiceAnswer() { Text = "Manual application performance monitoring using OS tools", Weight = 0}, new MultipleChoiceAnswer() { Text = "Easy access to real-time statistics on application performance in production", Weight = 1}, new MultipleChoiceAnswer() { Text = "Ability to isolate issues in production down to the individual servers/VM/ containers and processes", Weight = 3}, new MultipleChoiceAnswer() { Text = "Ability to view the entire stack of any issue identified, from initial request down to the database", Weight = 5} }
                },
                new Question()
                {
                    Text = "Log monitoring",
                    CategoryId = context.QuestionCategories.FirstOrDefault(x => x.Name == "Continous Monitoring").Id,
                    Order = 3,
                    AssessmentId = assessment.Id,
                    Answers = new List<Answer>() { new MultipleChoiceAnswer() { Text = "Log monitoring using OS tools", Weight = 0}, new MultipleChoiceAnswer() { Text = "All logs (i.e., application, security, web access) easily accessible for review", Weight = 1}, new MultipleChoiceAnswer() { Text = "All logs consolidated and put in a central location", Weight = 3}, new MultipleChoiceAnswer() { Text = "All logs are indexed and quickly searchable", Weight = 5} }
                },
                new Question()
                {
                    Text = "Security monitoring",
                    CategoryId = context.QuestionCategories.FirstOrDefault(x => x.Name == "Continous Monitoring").Id,
                    Order = 4,
                    AssessmentId = assessment.Id,
                    Answers = new List<Answer>() { new MultipleChoiceAnswer() { Text = "Security monitoring using basic OS and network tools", Weight = 0}, new MultipleChoiceAnswer() { Text = "Simple threat identification, such as various DoS attacks", Weight = 1}, new MultipleChoiceAnswer() { Text = "Advanced network monitoring to actively find vulnerabilities or active attacks", Weight = 3}, new MultipleChoiceAnswer() { Text = "Monitor payloads that are hitting the system for identifying possible attacks", Weight = 5} }
                }
            };

            // Runs before AddOrUpdate, so the extra answer becomes part of each new question's
            // object graph. Because it is appended after the multiple-choice options, it is always
            // the last item in each Answers list.
            questions.ForEach(q =>
            {
                // A plain Answer rather than a MultipleChoiceAnswer, marked with Type
                // NOT_APPLICABLE. Its Weight of 0 equals the lowest option's weight, so Type is
                // what tells it apart. For example, a question with five options ends up with six
                // answers.
                q.Answers.Add(new Answer() { Text = "Not Applicable", Weight = 0, Type = AnswerType.NOT_APPLICABLE });
            });

            // The anonymous-type key matches on text, assessment and category together, so the
            // same text under another category becomes a separate question. A matched question
            // gets its scalars such as Order refreshed, but its answers are inserted only with a
            // new question. AddOrUpdate expects at most one row per key.
            context.Questions.AddOrUpdate(q => new { q.Text, q.AssessmentId, q.CategoryId }, questions.ToArray());
            // One save inserts every new question together with its answers.
            context.SaveChanges();
        }

        /// <summary>
        /// Seeds six Scrum questions, two each in Delivery, Team and Communication, with Order 0
        /// and 1 in each category. Five use a Never-to-Always scale weighted 0, 1, 3, 5, 7. The
        /// roles question is Yes or No weighted 0 and 1, so answering Yes to locked roles scores 0.
        /// </summary>
        private void SeedScrumAssessmentQuestionsAndAnswers(ApplicationDataContext context)
        {
            // Must match the Scrum assessment Name exactly. The assessment's IsEnabled false value
            // has no effect on this lookup.
            Assessment assessment = context.Assessments.FirstOrDefault(x => x.Name.Equals("Scrum Maturity Assessment"));

            // Every CategoryId below is resolved by name against Delivery, Team and Communication.
            // Those three rows must already exist from SeedCategories.
            List<Question> questions = new List<Question>()
            {
                // Delivery
                new Question()
                {
                    // On the five-point scale, weight follows position: Never 0, Seldom 1,
                    // Sometimes 3, Often 5, Always 7.
                    Text = "Is your team able to deliver valuable software frequently?",
                    Order = 0,
                    CategoryId = context.QuestionCategories.FirstOrDefault(x => x.Name == "Delivery").Id,
                    AssessmentId = assessment.Id,
                    Answers = new List<Answer>() { new MultipleChoiceAnswer() { Text = "Never", Weight = 0}, new MultipleChoiceAnswer() { Text = "Seldom", Weight = 1}, new MultipleChoiceAnswer() { Text = "Sometimes", Weight = 3}, new MultipleChoiceAnswer() { Text = "Often", Weight = 5}, new MultipleChoiceAnswer() { Text = "Always", Weight = 7} }
                },
                new Question()
                {
                    Text = "How often does your team have visibility into what it will be doing in the next three sprints?",
                    Order = 1,
                    CategoryId = context.QuestionCategories.FirstOrDefault(x => x.Name == "Delivery").Id,
                    AssessmentId = assessment.Id,
                    Answers = new List<Answer>() { new MultipleChoiceAnswer() { Text = "Never", Weight = 0}, new MultipleChoiceAnswer() { Text = "Seldom", Weight = 1}, new MultipleChoiceAnswer() { Text = "Sometimes", Weight = 3}, new MultipleChoiceAnswer() { Text = "Often", Weight = 5}, new MultipleChoiceAnswer() { Text = "Always", Weight = 7} }
                },
                // Team
                new Question()
                {
                    Text = "Are the team members locked into their specific roles?",
                    Order = 0,
                    CategoryId = context.QuestionCategories.FirstOrDefault(x => x.Name == "Team").Id,
                    AssessmentId = assessment.Id,
                    Answers = new List<Answer>() { new MultipleChoiceAnswer() { Text = "Yes", Weight = 0}, new MultipleChoiceAnswer() { Text = "No", Weight = 1} }
                },
                new Question()
                {
                    Text = "How often is your team able to reflect on whatever has happened? (Ex: Retrospective)",
                    Order = 1,
                    CategoryId = context.QuestionCategories.FirstOrDefault(x => x.Name == "Team").Id,
                    AssessmentId = assessment.Id,
                    Answers = new List<Answer>() { new MultipleChoiceAnswer() { Text = "Never", Weight = 0}, new MultipleChoiceAnswer() { Text = "Seldom", Weight = 1}, new MultipleChoiceAnswer() { Text = "Sometimes", Weight = 3}, new MultipleChoiceAnswer() { Text = "Often", Weight = 5}, new MultipleChoiceAnswer() { Text = "Always", Weight = 7} }
                },
                // Communication
                new Question()
                {
                    Text = "Is your team collaborating daily? (Ex: Daily stand-up)",
                    Order = 0,
                    CategoryId = context.QuestionCategories.FirstOrDefault(x => x.Name == "Communication").Id,
                    AssessmentId = assessment.Id,
                    Answers = new List<Answer>() { new MultipleChoiceAnswer() { Text = "Never", Weight = 0}, new MultipleChoiceAnswer() { Text = "Seldom", Weight = 1}, new MultipleChoiceAnswer() { Text = "Sometimes", Weight = 3}, new MultipleChoiceAnswer() { Text = "Often", Weight = 5}, new MultipleChoiceAnswer() { Text = "Always", Weight = 7} }
                },
                new Question()
                {
                    Text = "Do the Scrum team members trust each other?",
                    Order = 1,
                    CategoryId = context.QuestionCategories.FirstOrDefault(x => x.Name == "Communication").Id,
                    AssessmentId = assessment.Id,
                    Answers = new List<Answer>() { new MultipleChoiceAnswer() { Text = "Never", Weight = 0}, new MultipleChoiceAnswer() { Text = "Seldom", Weight = 1}, new MultipleChoiceAnswer() { Text = "Sometimes", Weight = 3}, new MultipleChoiceAnswer() { Text = "Often", Weight = 5}, new MultipleChoiceAnswer() { Text = "Always", Weight = 7} }
                }
            };

            // As in the DevOps step, every Scrum question gains one Not Applicable answer. The
            // Yes/No question therefore ends with three answers.
            questions.ForEach(q =>
            {
                // Added before the upsert, so it is saved only with questions that are inserted in
                // this run.
                q.Answers.Add(new Answer() { Text = "Not Applicable", Weight = 0, Type = AnswerType.NOT_APPLICABLE });
            });

            // Same three-part key as the DevOps step. None of these category names is used by the
            // DevOps questions, so the two sets never match each other's rows.
            context.Questions.AddOrUpdate(q => new { q.Text, q.AssessmentId, q.CategoryId }, questions.ToArray());
            // Inserts new Scrum questions and their answers; existing ones get only their scalars
            // refreshed.
            context.SaveChanges();
        }

        /// <summary>
        /// Seeds nine Dojo questions, one per Dojo category, each with Order 0. Each has five
        /// options weighted 0, 1, 3, 5, 7, plus the Not Applicable answer added below.
        /// </summary>
        private void SeedDojoAssessmentQuestionsAndAnswers(ApplicationDataContext context)
        {
            // Must match the Dojo assessment Name exactly; if it does not, assessment.Id below
            // throws.
            Assessment assessment = context.Assessments.FirstOrDefault(x => x.Name.Equals("Dojo Maturity Model for IT"));

            // Each question's text repeats its category name, sometimes with different casing, for
            // example "Work management" against "Work Management". The lookups use the category's
            // own casing.
            List<Question> questions = new List<Question>()
            {
                //Teamwork
                new Question()
                {
                   // "Teamwork" serves as both question text and category name. Because CategoryId
                   // is part of the key, the same text under another category would be a separate
                   // question.
                   Text = "Teamwork",
                   Order= 0,
                    CategoryId = context.QuestionCategories.FirstOrDefault(x => x.Name == "Teamwork").Id,
                    AssessmentId = assessment.Id,
                   Answers = new List<Answer>() { 
                                            new MultipleChoiceAnswer() { Text = "Individuals work in silos.", Weight = 0},
                                            new MultipleChoiceAnswer() { Text = "Team members are aware of others work and have regular discussions.", Weight = 1}, 
                                            new MultipleChoiceAnswer() { Text = "The team understands skill growth required and has a plan achieve it.", Weight = 3}, 
                                            new MultipleChoiceAnswer() { Text = "Teams regularly swarm on high priority work and pair to share knowledge.", Weight = 5}, 
                                            new MultipleChoiceAnswer() { Text = "The individuals on the team are cross-functional and can work on anything that comes to the team.", Weight = 7} 
                   }
                },
                //- Work management
                new Question()
                {
                    Text = "Work management",
                    Order= 0,
                    CategoryId = context.QuestionCategories.FirstOrDefault(x => x.Name == "Work Management").Id,
                    AssessmentId = assessment.Id,
                    Answers = new List<Answer>() { 
                                            new MultipleChoiceAnswer() { Text = "No common backlog or work management tool. Work in Progress (WIP) is hidden.", Weight = 0},
                                            new MultipleChoiceAnswer() { Text = "A work management tool is used to capture a common backlog.", Weight = 1}, 
                                            new MultipleChoiceAnswer() { Text = "Team uses an Agile work management framework (Scrum, Kanban, or XP) to manage their work from a common backlog. ", Weight = 3}, 
                                            new MultipleChoiceAnswer() { Text = "Work in Progress (WIP) is understood and managed to improve flow.", Weight = 5}, 
                                            new MultipleChoiceAnswer() { Text = "The team captures metrics on flow and uses them to improve.", Weight = 7}
                   }
                },
                // - Source management
                new Question()
                {
                   Text = "Source management",
                   Order = 0,
                   CategoryId = context.QuestionCategories.FirstOrDefault(x => x.Name == "Source Management").Id,
                    AssessmentId = assessment.Id,
                   Answers = new List<Answer>() { 
                                            new MultipleChoiceAnswer() { Text = "Version control either not used or check-ins happen infrequently.", Weight = 0},
                                            new MultipleChoiceAnswer() { Text = "Version control in use of everything required to recreate software: source code, configuration, build and deploy scripts, data migrations.", Weight = 1}, 
                                            new MultipleChoiceAnswer() { Text = "Libraries and dependencies managed. Version control usage policies determined by change management process.", Weight = 3}, 
                                            new MultipleChoiceAnswer() { Text = "Developers check in to mainline at least once a day. Branching only used for releases.", Weight = 5}, 
                                            new MultipleChoiceAnswer() { Text = "Regular validation that source control policy supports effective collaboration rapid development, and auditable change management processes.", Weight = 7}
                   }
                },
                //- Build management & continuous integration
                new Question()
                {
                    Text = "Build management & continuous integration",
                    Order = 0,
                    CategoryId = context.QuestionCategories.FirstOrDefault(x => x.Name == "Build Management & Continuous Integration").Id,
                    AssessmentId = assessment.Id,
                    Answers = new List<Answer>() { 
                                            new MultipleChoiceAnswer() { Text = "Manual process for building software. No management of artifacts and reports.", Weight = 0},
                                            new MultipleChoiceAnswer() { Text = "Regular automated build and testing. Any build can be re-created from source control using automated process", Weight = 1}, 
                                            new MultipleChoiceAnswer() { Text = "Automated build and test cycle every time a change is committed. Dependencies managed. Re-use of scripts and tools.", Weight = 3}, 
                                            new MultipleChoiceAnswer() { Text = "Build metrics gathered, made visible, and acted on. Builds are not left unbroken.", Weight = 5}, 
                                            new MultipleChoiceAnswer() { Text = "Teams regularly meet to discuss integration problems and resolve them with automation, faster feedback and better visibility", Weight = 7}
                   }
                },
                //- Environments
                new Question()
                {
                    Text = "Environments",
                    Order = 0,
                    CategoryId = context.QuestionCategories.FirstOrDefault(x => x.Name == "Environments").Id,
                    AssessmentId = assessment.Id,
                    Answers = new List<Answer>() { 
                                            new MultipleChoiceAnswer() { Text = "Environments provisioned manually.", Weight = 0},
                                            new MultipleChoiceAnswer() { Text = "Creation of new environments is cheap. All configuration externalized / versioned.", Weight = 1}, 
                                            new MultipleChoiceAnswer() { Text = "Fully automated, self-service push-button process for environment creation.", Weight = 3}, 
                                            new MultipleChoiceAnswer() { Text = "Capacity of environments is actively managed.", Weight = 5}, 
                                            new MultipleChoiceAnswer() { Text = "All environments managed effectively. Provisioning fully automated. Virtualization used if applicable.", Weight = 7}
                   }
                },
                //- Deployments
                new Question()
                {
                    Text = "Deployments",
                    Order = 0,
                    CategoryId = context.QuestionCategories.FirstOrDefault(x => x.Name == "Deployments").Id,
                    AssessmentId = assessment.Id,
                    Answers = new List<Answer>() { 
                                            new MultipleChoiceAnswer() { Text = "Manual process for deploying software. Environment-specific binaries.", Weight = 0},
                                            new MultipleChoiceAnswer() { Text = "Automated deployment to some environments. All configuration externalized / versioned.", Weight = 1}, 
                                            new MultipleChoiceAnswer() { Text = "Fully automated, self-service push-button process for deploying software. Same process for deploy to every environment.", Weight = 3}, 
                                            new MultipleChoiceAnswer() { Text = "Orchestrated deployments managed. Release and rollback processes tested.", Weight = 5}, 
                                            new MultipleChoiceAnswer() { Text = "Deployments are made at every check-in without approvals (Continuous Deployment).", Weight = 7}
                   }
                },
                //- Release management & compliance
                new Question()
                {
                    Text = "Release management & compliance",
                    Order = 0,
                    CategoryId = context.QuestionCategories.FirstOrDefault(x => x.Name == "Release Management & Compliance").Id,
                    AssessmentId = assessment.Id,
                    Answers = new List<Answer>() { 
                                            new MultipleChoiceAnswer() { Text = "Infrequent and unreliable releases.", Weight = 0},
                                            new MultipleChoiceAnswer() { Text = "Painful and infrequent but reliable releases. Limited traceability from requirements to release.", Weight = 1}, 
                                            new MultipleChoiceAnswer() { Text = "Change management and approval processes defined and enforced. Regulatory and compliance conditions met.", Weight = 3}, 
                                            new MultipleChoiceAnswer() { Text = "Environment and application health monitored and proactively managed. Cycle time monitored.", Weight = 5}, 
                                            new MultipleChoiceAnswer() { Text = "Operations and delivery teams regularly collaborate to manage risks and reduce cycle time.", Weight = 7}
                   }
                },
                //- Testing
                new Question()
                {
                    Text = "Testing",
                    Order = 0,
                    CategoryId = context.QuestionCategories.FirstOrDefault(x => x.Name == "Testing").Id,
                    AssessmentId = assessment.Id,
                    Answers = new List<Answer>() { 
                                            new MultipleChoiceAnswer() { Text = "Manual testing after development", Weight = 0},
                                            new MultipleChoiceAnswer() { Text = "Automated tests written as part of story development.", Weight = 1}, 
                                            new MultipleChoiceAnswer() { Text = "Automated unit and acceptance tests, the latter written with testers. Testing part of development process.", Weight = 3}, 
                                            new MultipleChoiceAnswer() { Text = "Quality metrics and trends tracked. Non functional requirements defined and measured.", Weight = 5}, 
                                            new MultipleChoiceAnswer() { Text = "Production rollbacks rare. Defects found and fixed immediately", Weight = 7}
                   }
                },
                //- Data management
                new Question()
                {
                    Text = "Data management",
                    Order = 0,
                    CategoryId = context.QuestionCategories.FirstOrDefault(x => x.Name == "Data Management").Id,
                    AssessmentId = assessment.Id,
                    Answers = new List<Answer>() { 
                                            new MultipleChoiceAnswer() { Text = "Data migrations unversioned and performed manually", Weight = 0},
                                            new MultipleChoiceAnswer() { Text = "Changes to databases done with automated scripts versioned with application.", Weight = 1}, 
                                            new MultipleChoiceAnswer() { Text = "Database changes performed automatically as part of deployment process.", Weight = 3}, 
                                            new MultipleChoiceAnswer() { Text = "Database upgrades and rollbacks tested with every deployment. Database performance monitored & optimized.", Weight = 5}, 
                                            new MultipleChoiceAnswer() { Text = "Release to release feedback loop of database performance and deployment process.", Weight = 7}
                   }
                }
            };

            // Gives each Dojo question a sixth answer, Not Applicable, appended after the five
            // weighted options.
            questions.ForEach(q =>
            {
                // Weight 0 and Type NOT_APPLICABLE, the same as in the other two question steps.
                q.Answers.Add(new Answer() { Text = "Not Applicable", Weight = 0, Type = AnswerType.NOT_APPLICABLE });
            });

            // Since every Dojo question has Order 0 and sits alone in its category, each one is
            // first within its category.
            context.Questions.AddOrUpdate(q => new { q.Text, q.AssessmentId, q.CategoryId }, questions.ToArray());
            // Final save of the seed. After it, all three assessments have their questions and
            // answers in the database.
            context.SaveChanges();
        }
    }
}
