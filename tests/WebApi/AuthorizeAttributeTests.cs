/*
 * Tests the component authorize attribute directly, with no HTTP server, by building a Web API
 * action context by hand and calling OnAuthorization on it. The test saves a user in the seeded
 * database and grants it REVIEWER on application component "7". It then probes the same attribute
 * instance with different identities and route ids. Anonymous callers, other components and users
 * without the role must all be refused.
 */
using System.Net.Http;
using System.Security.Principal;
using System.Web.Http;
using System.Web.Http.Controllers;
using System.Web.Http.Routing;
using SOLLALIO.Galileo.BLL.Security;
using SOLLALIO.Galileo.Data;
using SOLLALIO.Galileo.Data.Security;
using SOLLALIO.Galileo.Tests.Data;
using SOLLALIO.Galileo.WebAPI;
using Xunit;

namespace SOLLALIO.Galileo.Tests.WebApi
{
    /// <summary>
    /// Membership of the seeded-database collection gives this class that collection's shared
    /// fixture, and xUnit does not run it in parallel with other classes in the same collection.
    /// </summary>
    [Collection(SeededDatabase.Collection)]
    public class AuthorizeAttributeTests
    {
        /// <summary>
        /// Supplies only a real controller type and Get method to build the descriptors from. It is
        /// never invoked.
        /// </summary>
        public class ProbeController : ApiController
        {
            public void Get() { }
        }

        /// <summary>
        /// Runs the attribute on a request from the identity whose route holds the id; true when it lets
        /// the request through.
        /// </summary>
        static bool Authorized(AuthorizeAttribute attribute, IIdentity identity, string id)
        {
            var configuration = new HttpConfiguration();
            var request = new HttpRequestMessage();
            // The request is tied to the same HttpConfiguration that the controller descriptor is
            // built from.
            request.SetConfiguration(configuration);
            var controller = new HttpControllerDescriptor(configuration, "Probe", typeof(ProbeController));
            // The route value under "id" matches the route key passed to the attribute. The
            // principal's identity is the caller being checked, and its roles are null.
            var context = new HttpActionContext
            {
                ActionDescriptor = new ReflectedHttpActionDescriptor(controller, typeof(ProbeController).GetMethod("Get")),
                ControllerContext = new HttpControllerContext
                {
                    ControllerDescriptor = controller,
                    Request = request,
                    RequestContext = new HttpRequestContext
                    {
                        Principal = new GenericPrincipal(identity, null),
                        RouteData = new HttpRouteData(new HttpRoute(), new HttpRouteValueDictionary { { "id", id } })
                    }
                }
            };
            attribute.OnAuthorization(context);
            // Web API authorization filters refuse a request by setting context.Response, so a
            // null response means access was granted.
            return context.Response == null;
        }

        [Fact]
        public void An_identified_component_needs_the_requesting_users_role_on_that_component()
        {
            // Both Username and AuthenticationProviderIdentifier hold the same DOMAIN\account
            // string that the owner identity below uses as its name.
            var user = new User
            {
                Username = @"TEST\componentowner", FriendlyName = "Owner", FullName = "Owner", IsActive = true,
                EmailAddress = "owner@example.com", AuthenticationProviderIdentifier = @"TEST\componentowner"
            };
            user.Save();
            var reviewer = new RoleDataRepository(new ApplicationDataContextFactory()).GetByName("REVIEWER");
            // The component id is stored as the string "7", the same text the route value carries
            // in the probes below.
            new UserDataRepository(new ApplicationDataContextFactory()).AddComponentRole(user.Id, reviewer.Id, (int)SecurableComponentType.Application, "7");
            var attribute = new SOLLALIOAppsComponentAuthorizeAttribute(SecurableComponentType.Application, PrivilegeOptions.Read, true, "id");
            var owner = new GenericIdentity(@"TEST\componentowner", "Basic");

            // A GenericIdentity with an empty name reports IsAuthenticated as false, so this probe
            // stands for an anonymous caller.
            Assert.False(Authorized(attribute, new GenericIdentity(string.Empty), "7"));
            Assert.True(Authorized(attribute, owner, "7"));
            // The owner holds the role only on component 7, so component 8 is refused.
            Assert.False(Authorized(attribute, owner, "8"));
            // The same attribute instance serves every request: an anonymous one right after the
            // owner's is not let through as the owner.
            Assert.False(Authorized(attribute, new GenericIdentity(string.Empty), "7"));
            // An authenticated caller without any role on component 7 is refused.
            Assert.False(Authorized(attribute, new GenericIdentity(@"TEST\stranger", "Basic"), "7"));
        }
    }
}
