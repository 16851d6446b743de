/*
 * Authorization filter for a securable component type, optionally narrowed to one component
 * instance whose id is read from a named route value. After the authenticated-identity check, it
 * loads the User matching the request principal and has SecurityPolicyEnforcer check the
 * privileges for that username and component. Any exception, whether a policy denial or a missing
 * route value, yields false. IsUserAuthorized is virtual and the fields are protected, so
 * subclasses can change the check.
 */
using System;
using System.Net.Http;
using System.Web.Http;
using System.Web.Http.Controllers;
using SOLLALIO.Galileo.BLL.Security;

namespace SOLLALIO.Galileo.WebAPI
{
	public class SOLLALIOAppsComponentAuthorizeAttribute : AuthorizeAttribute
	{
		protected SecurableComponentType _componentType;
		protected string _identifier;
		protected bool _isIdentified;
		protected PrivilegeOptions _privileges;
		protected ActiveDirectoryAuthenticationHelper AuthHelper;
		protected Config.SecurityConfiguration SecurityConfig;

		public SOLLALIOAppsComponentAuthorizeAttribute(SecurableComponentType componentType, PrivilegeOptions privileges)
			: this(componentType, privileges, false, string.Empty)
		{
		}

		public SOLLALIOAppsComponentAuthorizeAttribute(SecurableComponentType componentType, PrivilegeOptions privileges,
		                                          bool isIdentified, string identifierName)
		{
			// An identified attribute needs a route value name to look up, so this fails when the
			// attribute is constructed rather than on each request.
			if (isIdentified && string.IsNullOrEmpty(identifierName))
			{
				throw new ArgumentException(
					"Attempting to instantiate an identified authorization attribute without specifying the identifier name.");
			}

			_componentType = componentType;
			_privileges = privileges;
			_isIdentified = isIdentified;
			_identifier = identifierName;
			SecurityConfig = new Config.SecurityConfiguration();
			AuthHelper = new ActiveDirectoryAuthenticationHelper(SecurityConfig);
		}

		protected string GetIdentifiedValue(System.Web.Http.Controllers.HttpActionContext actionContext)
		{
			string result = string.Empty;

			if (actionContext.ControllerContext == null || actionContext.ControllerContext.RouteData == null ||
			    actionContext.ControllerContext.RouteData.Values == null ||
			    actionContext.ControllerContext.RouteData.Values.Count == 0 ||
			    !actionContext.ControllerContext.RouteData.Values.ContainsKey(_identifier))
			{
				throw new InvalidOperationException(
					"Unable to determine appropriate component identifier from action context. Please verify the identifier setting.");
			}

			// Example: with identifierName "teamId", route api/teams/{teamId} and request
			// api/teams/42, the result is "42".
			result = actionContext.ControllerContext.RouteData.Values[_identifier].ToString();

			// A route value that is present but converts to an empty string is rejected in the
			// same way as a missing one.
			if (string.IsNullOrEmpty(result))
			{
				throw new InvalidOperationException(
					"Unable to determine appropriate component identifier from action context. Please verify the identifier setting.");
			}

			return result;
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

		protected virtual bool IsUserAuthorized(System.Web.Http.Controllers.HttpActionContext actionContext)
		{
			try
			{
				var user = new User();
				user.LoadByIdentity(actionContext.RequestContext.Principal.Identity);

				var policyEnforcer = new SecurityPolicyEnforcer();
				// Without an identifier, the check covers the component type as a whole; otherwise
				// it is limited to the instance named in the route.
				if (!_isIdentified)
				{
					policyEnforcer.Enforce(user.Username, _privileges, _componentType);
				}
				else
				{
					policyEnforcer.Enforce(user.Username, _privileges, _componentType, GetIdentifiedValue(actionContext));
				}
				return true;
			}
			catch (Exception)
			{
				return false;
			}
		}
	}
}
