/*
 * Builds the Unity container for the API at application start and installs it as Web API's
 * dependency resolver, so controllers and their services are created from it. One
 * ApplicationDataContext is kept per HTTP request. Several entity repositories are registered
 * under names that the service registrations request through ResolvedParameter; each name must
 * match exactly on both sides, or resolving the dependent service fails.
 */
using System.Data.Entity;
using Unity;
using Unity.Injection;
using System.Diagnostics.CodeAnalysis;
using System.Web.Http;
using SOLLALIO.Galileo.Config;
using SOLLALIO.Galileo.Data;
using SOLLALIO.Galileo.Data.Repositories;
using SOLLALIO.Galileo.Entity;
using SOLLALIO.Galileo.Entity.Security;
using SOLLALIO.Galileo.WebAPI.Helpers;
using SOLLALIO.Galileo.BLL;
using SOLLALIO.Galileo.BLL.Security;
using Unity.WebApi;
using User = SOLLALIO.Galileo.Entity.Security.User;

namespace SOLLALIO.Galileo.WebAPI
{
	[ExcludeFromCodeCoverage]
	public static class UnityConfig
	{
		public static void RegisterComponents()
		{
			var container = new UnityContainer();

			// The context is stored in HttpContext.Items under the manager's key, so it lives for
			// one request; the empty InjectionConstructor selects the parameterless constructor.
			container.RegisterType<ApplicationDataContext>(new PerHttpRequestLifetimeManager(),
																	  new InjectionConstructor());
			// Requests for DbContext are mapped to ApplicationDataContext.
			container.RegisterType<DbContext, ApplicationDataContext>();

			// Generic Repository Support
			container.RegisterType(typeof (IReadOnlyRepository<>), typeof(GenericReadOnlyRepository<,>));
			container.RegisterType(typeof (IRepository<>), typeof(GenericRepository<,>));

		  // These unnamed registrations are what the nameless ResolvedParameter entries for these
		  // two interfaces resolve to.
		  container.RegisterType<ITeamAssessmentRepository, TeamAssessmentRepository>(); 

		  container.RegisterType<IPlaybookRepository, PlaybookRepository>(); 

      // Custom Repository Instances
      container.RegisterType<IReadOnlyRepository<Assessment>, GenericReadOnlyRepository<DbContext, Assessment>>(
				"AssessmentRepository");

      // Team has two named registrations: a read-only one used by AssessmentService and a
      // read-write one used by TeamService.
      container.RegisterType<IReadOnlyRepository<Team>, GenericReadOnlyRepository<DbContext, Team>>(
				"TeamReadOnlyRepository");

			container.RegisterType<IRepository<Team>, GenericRepository<DbContext, Team>>(
				"TeamRepository");

			container.RegisterType<IReadOnlyRepository<Question>, GenericReadOnlyRepository<DbContext, Question>>(
				"QuestionRepository");

			container.RegisterType<IReadOnlyRepository<User>, GenericReadOnlyRepository<DbContext, User>>(
				"UserRepository");

      // Security Related
			container.RegisterType<IUserService, UserService>(
				new InjectionConstructor(new ResolvedParameter<IReadOnlyRepository<User>>("UserRepository"))
				);

      //Sharing Service
      container.RegisterType<ISharingService, SharingService>(
        new InjectionConstructor(
        new ResolvedParameter<ITeamAssessmentRepository>(),
        new ResolvedParameter<IPlaybookRepository>(),
        new ResolvedParameter<IUserService>()));
      // Business Layer Objects
      container.RegisterType<IAssessmentService, AssessmentService>(
      new InjectionConstructor(
        new ResolvedParameter<ITeamAssessmentRepository>(),
        new ResolvedParameter<IReadOnlyRepository<Assessment>>("AssessmentRepository"),
        new ResolvedParameter<IReadOnlyRepository<Team>>("TeamReadOnlyRepository"),
        new ResolvedParameter<IReadOnlyRepository<Question>>("QuestionRepository"),
        new ResolvedParameter<ISharingService>(),
        new ResolvedParameter<IUserService>(),
        new ResolvedParameter<IPlaybookRepository>()
        ));

			container.RegisterType<ITeamService, TeamService>(
				new InjectionConstructor(new ResolvedParameter<IRepository<Team>>("TeamRepository"),
                                         new ResolvedParameter<IUserService>())
				);

			// PlaybookService depends on IAssessmentService and ISharingService, which in turn
			// depend on IUserService, so a single resolve builds that whole chain.
			container.RegisterType<IPlaybookService, PlaybookService>
        
      (new InjectionConstructor(
        new ResolvedParameter<IPlaybookRepository>(),
				new ResolvedParameter<ITeamAssessmentRepository>(),
				new ResolvedParameter<IUserService>(),
        new ResolvedParameter<IAssessmentService>(),
        new ResolvedParameter<ISharingService>()

				));

			// Enable web api to use unity configuration as well
			GlobalConfiguration.Configuration.DependencyResolver = new UnityDependencyResolver(container);
		}
	}
}
