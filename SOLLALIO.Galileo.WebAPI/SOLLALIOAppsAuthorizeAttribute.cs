/*
 * Web API authorization filter that admits a request only if the caller is authenticated and
 * SecurityPolicyEnforcer accepts their domain-qualified username for this attribute's privileges.
 * Any exception during the check, including a denial thrown by Enforce, becomes false, which
 * AuthorizeAttribute treats as unauthorized.
 */
using System;
using System.Net.Http;
using System.Web.Http;
using System.Web.Http.Filters;
using SOLLALIO.Galileo.BLL.Security;

namespace SOLLALIO.Galileo.WebAPI
{
	public sealed class SOLLALIOAppsAuthorizeAttribute : AuthorizeAttribute
	{
		private PrivilegeOptions _privileges;
		private ActiveDirectoryAuthenticationHelper AuthHelper;
		private Config.SecurityConfiguration SecurityConfig;

		public SOLLALIOAppsAuthorizeAttribute(PrivilegeOptions privileges)
		{
			_privileges = privileges;
			SecurityConfig = new Config.SecurityConfiguration();
			AuthHelper = new ActiveDirectoryAuthenticationHelper(SecurityConfig);
		}

		protected override bool IsAuthorized(System.Web.Http.Controllers.HttpActionContext actionContext)
		{
			// The identity is read from this request, not from a field: one attribute instance
			// serves concurrent requests.
			var identity = actionContext.RequestContext.Principal.Identity;
			if (!identity.IsAuthenticated || string.IsNullOrEmpty(identity.Name))
			{
				return false;
			}

			try
			{
				return IsUserAuthorized(actionContext);
			}
			catch (Exception)
			{
				return false;
			}
		}

		private bool IsUserAuthorized(System.Web.Http.Controllers.HttpActionContext actionContext)
		{
			try
			{
				// The username comes from the Active Directory helper's reading of the current
				// user identity, not from actionContext.
				var scrubbedUsername = AuthHelper.GetIdentityDomainAndUsername(AuthHelper.GetCurrentUserIdentity());

				var policyEnforcer = new SecurityPolicyEnforcer();

				policyEnforcer.Enforce(scrubbedUsername, _privileges);

				return true;
			}
			catch (Exception)
			{
				return false;
			}
		}
	}
}
