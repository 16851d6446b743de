using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using SOLLALIO.Framework;
using SOLLALIO.Framework.Data;
using SOLLALIO.Framework.Extensions;
using SOLLALIO.Framework.Validation;
using SOLLALIO.Galileo.BLL.Utility;
using SOLLALIO.Galileo.Config;
using SOLLALIO.Galileo.Data;
using SOLLALIO.Galileo.Data.Security;
using SOLLALIO.Galileo.Entity.Security;
using DADD = System.DirectoryServices.AccountManagement;
using SecurityPrincipal = System.Security.Principal;

namespace SOLLALIO.Galileo.BLL.Security
{
	/// <summary>
	/// Provides business logic capabilities to the User type.
	/// </summary>
	public class User : BusinessObjectBase<Entity.Security.User>
	{
		private UserDataRepository userDataRepository;

		/// <summary>
		/// Initializes a new instance of the User class.
		/// </summary>
		public User()  : this(new UserDataRepository(new ApplicationDataContextFactory())) { }

		/// <summary>
		/// Initializes a new instance of the User class.
		/// </summary>
		public User(UserDataRepository repository) : base(new Entity.Security.User(), repository) 
		{
			userDataRepository = repository;
		}

		#region Public Properties / Attributes
		/// <summary>
		/// Gets or sets the AuthenticationProviderIdentifier property.
		/// </summary>
		public string AuthenticationProviderIdentifier
		{
			get { return _modelBase.AuthenticationProviderIdentifier; }
			set
			{
				if (_modelBase.AuthenticationProviderIdentifier != value)
				{
					_modelBase.AuthenticationProviderIdentifier = value;
					NotifyPropertyChanged("AuthenticationProviderIdentifier");
				}
			}
		}

		/// <summary>
		/// Gets or sets the AuthenticationProviderSecret property.
		/// </summary>
		public string AuthenticationProviderSecret
		{
			get { return _modelBase.AuthenticationProviderSecret; }
			set
			{
				if (_modelBase.AuthenticationProviderSecret != value)
				{
					_modelBase.AuthenticationProviderSecret = value;
					NotifyPropertyChanged("AuthenticationProviderSecret");
				}
			}
		}

		/// <summary>
		/// Gets or sets the AuthenticationProviderType property.
		/// </summary>
		public AuthenticationProviderType AuthenticationProviderType
		{
			get { return (AuthenticationProviderType)_modelBase.AuthenticationProviderType; }
			set
			{
				if (_modelBase.AuthenticationProviderType != (int)value)
				{
					_modelBase.AuthenticationProviderType = (int)value;
					NotifyPropertyChanged("AuthenticationProviderType");
				}
			}
		}

		/// <summary>
		/// Gets or sets the EmailAddress property.
		/// </summary>
		public string EmailAddress
		{
			get { return _modelBase.EmailAddress; }
			set
			{
				if (_modelBase.EmailAddress != value)
				{
					_modelBase.EmailAddress = value;
					NotifyPropertyChanged("EmailAddress");
				}
			}
		}

		/// <summary>
		/// Gets or sets the FirstLoginDate property as UTC.
		/// </summary>
		public System.DateTime FirstLoginDateUTC
		{
			get { return _modelBase.FirstLoginDateUTC.ToSqlServer(); } // SqlDateTime handling
			set
			{
				if (_modelBase.FirstLoginDateUTC != value.FromSqlServer()) // SqlDateTime handling
				{
					_modelBase.FirstLoginDateUTC = value.FromSqlServer();  // SqlDateTime handling
					NotifyPropertyChanged("FirstLoginDate");
				}
			}
		}

		/// <summary>
		/// Gets or sets the FriendlyName property.
		/// </summary>
		public string FriendlyName
		{
			get { return _modelBase.FriendlyName; }
			set
			{
				if (_modelBase.FriendlyName != value)
				{
					_modelBase.FriendlyName = value;
					NotifyPropertyChanged("FriendlyName");
				}
			}
		}

		/// <summary>
		/// Gets or sets the FullName property.
		/// </summary>
		public string FullName
		{
			get { return _modelBase.FullName; }
			set
			{
				if (_modelBase.FullName != value)
				{
					_modelBase.FullName = value;
					NotifyPropertyChanged("FullName");
				}
			}
		}

		/// <summary>
		/// Gets or sets the IsActive property.
		/// </summary>
		public bool IsActive
		{
			get { return _modelBase.IsActive; }
			set
			{
				if (_modelBase.IsActive != value)
				{
					_modelBase.IsActive = value;
					NotifyPropertyChanged("IsActive");
				}
			}
		}

		/// <summary>
		/// Gets or sets the LastLoginDate property as UTC.
		/// </summary>
		public System.DateTime LastLoginDateUTC
		{
			get { return _modelBase.LastLoginDateUTC.ToSqlServer(); } // SqlDateTime handling
			set
			{
				if (_modelBase.LastLoginDateUTC != value.FromSqlServer()) // SqlDateTime handling
				{
					_modelBase.LastLoginDateUTC = value.FromSqlServer();  // SqlDateTime handling
					NotifyPropertyChanged("LastLoginDate");
				}
			}
		}

		/// <summary>
		/// Gets the UserId.
		/// </summary>
		public int UserId
		{
			get { return _modelBase.Id; }
		}

		/// <summary>
		/// Gets or sets the UserName property.
		/// </summary>
		public string Username
		{
			get { return _modelBase.Username; }
			set
			{
				if (_modelBase.Username != value)
				{
					_modelBase.Username = value;
					NotifyPropertyChanged("Username");
				}
			}
		}

		/// <summary>
		/// Gets the model behind the business object.
		/// </summary>
		internal Entity.Security.User ModelBase { get { return _modelBase; } }
    	#endregion Public Properties / Attributes

		#region Custom Events
		/// <summary>
		/// Handles the User - BeforeSave event.
		/// </summary>
		protected override void RecordBeforeSaveHandler(object sender, System.EventArgs e)
		{
			// Configuration is read on every save, so a change to UseSystemAccount applies to the
			// next save.
			var securityConfiguration = new SecurityConfiguration();

			// Always handle standard CRSOR checks with system account rules.
			if (securityConfiguration.UseSystemAccount)
			{
				ModelBaseAuditHelper.HandleModelBaseBeforeSave(this._modelBase);
				return;
			}

			// Determine the current user where we can.
			var currentUser = User.CurrentUser();

			// If we have a current user then pretty much all bets are off - otherwise handle as a user creation event (bit of a hack).
			if (currentUser != null)
			{
				ModelBaseAuditHelper.HandleModelBaseBeforeSave(this._modelBase);
				return;
			}
			else
			{
				// With no resolvable current user, only a record not yet saved (Id zero or below)
				// may be saved here, and it gets fixed audit user ids and one shared UTC
				// timestamp. Saving an existing record this way throws.
				if (this.Id <= 0)
				{
					// Read the clock once so DateCreatedUTC and DateModifiedUTC get the same value
					// on a new record.
					var currentDateTime = System.DateTime.UtcNow;

					// This being a user creation request we'll assume we can save the record.
					_modelBase.CreatedByUserId = ModelBaseAuditHelper.SystemUserId;
					_modelBase.ModifiedByUserId = ModelBaseAuditHelper.SystemUserId;
					_modelBase.DateCreatedUTC = currentDateTime;
					_modelBase.DateModifiedUTC = currentDateTime;
				}
				else
				{
					// Deny access - unregistered or no available user.
					throw new System.Exception("Attempt to save record by an unregistered or undefined user.");
				}
			}
		}

		/// <summary>
		/// Handles the User - AfterSave event.
		/// </summary>
		protected override void RecordSavedHandler(object sender, System.EventArgs e) { }
		#endregion Custom Events

		#region Public CRSOR
		/// <summary>
		/// Create a new User instance from an underlying active directory user record. Also establishes a default set of role permissions.
		/// </summary>
		/// <param name="userPrincipal">The UserPrincipal instance to create the user from.</param>
		/// <returns>A new User instance</returns>
		public static User CreateFromUserPrincipal(DADD.UserPrincipal userPrincipal)
		{
			var securityConfiguration = new SecurityConfiguration();

			// Creation is refused before anything is built or saved when automatic user creation
			// is off.
			if (!securityConfiguration.EnableAutomaticUserCreation)
				throw new System.InvalidOperationException(SecurityMessages.SecurityAutoUserCreationIsDisabled);

			var result = new User();
			var helper = new UserSecurityHelper(result);
			// The directory values are applied before default role permissions, so the helper
			// works on a populated user.
			helper.ApplyUserPrincipal(userPrincipal);
			helper.ApplyDefaultRolePermissions();
			// First and last login dates are set before Save so the new record is written with
			// both dates in a single insert.
			result.FirstLoginDateUTC = System.DateTime.UtcNow;
			result.LastLoginDateUTC = System.DateTime.UtcNow;
			// Saving here goes through RecordBeforeSaveHandler. If nobody is signed in, the
			// new-user path supplies the audit fields, because this record has no Id yet.
			result.Save();

			return result;
		}

		/// <summary>
		/// Create a new User instance from an underlying active directory user record. Also establishes a default set of role permissions.
		/// </summary>
		/// <param name="userPrincipal">The UserPrincipal instance to create the user from.</param>
		/// <returns>A new User instance</returns>
		public static Task<User> CreateFromUserPrincipalAsync(DADD.UserPrincipal userPrincipal)
		{
			return Task<User>.Run(() => { return CreateFromUserPrincipal(userPrincipal); });
		}

		/// <summary>
		/// Obtains an instance of the user object that describes the current user in either a web or application context.
		/// CAUTION: This method may return NULL if a user could not be resolved.
		/// </summary>
		public static User CurrentUser()
		{
            var authenticationHelper = new ActiveDirectoryAuthenticationHelper();
            
			// The identity comes from the Active Directory helper, so web and application contexts
			// resolve the same way.
			var identity = authenticationHelper.GetCurrentUserIdentity();

            // Get username and integrate domain if non-uniform.
            var username = authenticationHelper.GetIdentityDomain(identity) + "\\" + authenticationHelper.GetIdentityAccountName(identity);

			if (string.IsNullOrWhiteSpace(username))
				throw new System.InvalidOperationException(SecurityMessages.SecurityUsernameError);

			var user = new User();

			// A missing record is not treated as an error here. Callers get null and must check
			// for it. Other exceptions from the load still propagate.
			try
			{
				user.LoadByUsername(username);
				return user;
			}
			catch (RecordNotFoundException)
			{
				return null;
			}
		}

		/// <summary>
		/// Runs CurrentUser on a thread-pool thread. The result can still be null when no record
		/// matches.
		/// </summary>
		public static Task<User> CurrentUserAsync()
		{
			return Task<User>.Run(() => { return CurrentUser(); });
		}

		/// <summary>
		/// Generates or obtains the rule violations contained within this instance.
		/// </summary>
		/// <returns>Returns an enumeration of RuleViolation parameters.</returns>
		public override IEnumerable<RuleViolation> GetRuleViolations()
		{
			// Rules are yielded lazily, so each check runs only as the caller enumerates. All
			// failing rules are reported, not just the first.
			if (!NonEmptyStringValidator.IsValid(this.Username))
				yield return new RuleViolation(RuleViolationLevel.Critical, "Username is required.", "Username", "A valid and non-blank username is required.");

			if (!NonEmptyStringValidator.IsValid(this.EmailAddress))
				yield return new RuleViolation(RuleViolationLevel.Critical, "EmailAddress is required.", "EmailAddress", "A valid and non-blank email address is required.");

			// This is only a loose format check: any address containing both '@' and '.' passes. A
			// null address is skipped here because the required-field rule above already reports
			// it.
			if (this.EmailAddress != null && (!this.EmailAddress.Contains("@") || !this.EmailAddress.Contains(".")))
				yield return new RuleViolation(RuleViolationLevel.Critical, "EmailAddress is not of correct format.", "EmailAddress", "A valid and non-blank email address is required.");

			// The provider identifier is required because LoadByProviderId and
			// ProviderIdentifierExists look users up by it.
			if (!NonEmptyStringValidator.IsValid(this.AuthenticationProviderIdentifier))
				yield return new RuleViolation(RuleViolationLevel.Critical, "AuthenticationProviderIdentifier is required.", "AuthenticationProviderIdentifier", "A valid and non-blank authentication provider identifier is required.");
		}
		#endregion Public CRSOR

		#region Security Operations
		public bool IsApplicationAdmin()
		{
			// An inactive user is never treated as an admin, whatever roles the user holds.
			if (!this.IsActive) return false;

			// The user is an admin if at least one assigned role has IsAdmin set. No roles gives
			// false.
			return (this.GetRoles().Where(r => r.IsAdmin)).Any();
		}
		#endregion Security Operations

		#region Data Operations
		/// <summary>
		/// Loads the user by the identity of the user.
		/// </summary>
		public void LoadByIdentity(SecurityPrincipal.IIdentity identity)
		{
			// Reject a null identity or one without a name before any directory lookup runs.
			if (identity == null || string.IsNullOrEmpty(identity.Name))
				throw new System.ArgumentException(SecurityMessages.SecurityIdentityError);

            var authenticationHelper = new ActiveDirectoryAuthenticationHelper();

			// The helper produces the domain-qualified name that LoadByUsername matches against
			// stored usernames.
			var username = authenticationHelper.GetIdentityDomainAndUsername(identity);

			LoadByUsername(username);
		}

		/// <summary>
		/// Loads the user by the identity of the user.
		/// </summary>
		public Task LoadByIdentityAsync(SecurityPrincipal.IIdentity identity)
		{
			return Task.Run(() => { LoadByIdentity(identity); });
		}

		/// <summary>
		/// Load a user instance by provider id.
		/// </summary>
		/// <param name="providerId">The provider identifier.</param>
		public void LoadByProviderId(string providerId) 
		{ 
			// This replaces the current model. If no record is found, the model is left null and
			// the exception is thrown, so the instance must not be used after a failed load.
			_modelBase = userDataRepository.GetByProviderIdentifier(providerId);

			if (_modelBase == null)
				throw new RecordNotFoundException(providerId);

			// A freshly loaded record matches the store, so it starts out clean.
			_isDirty = false;
		}

		/// <summary>
		/// Load a user instance by provider id.
		/// </summary>
		/// <param name="providerId">The provider identifier.</param>
		public Task LoadByProviderIdAsync(string providerId)
		{
			return Task.Run(() => { LoadByProviderId(providerId); });
		}

		/// <summary>
		/// Load a user instance by username.
		/// </summary>
		/// <param name="username">The username.</param>
		public void LoadByUsername(string username)
		{
			// As with LoadByProviderId, a miss leaves the model null before throwing
			// RecordNotFoundException.
			_modelBase = userDataRepository.GetByUserName(username);

			if (_modelBase == null)
				throw new RecordNotFoundException(username);

			// A freshly loaded record matches the store, so it starts out clean.
			_isDirty = false;
		}

		/// <summary>
		/// Load a user instance by username.
		/// </summary>
		/// <param name="username">The username.</param>
		public Task LoadByUsernameAsync(string username)
		{
			return Task.Run(() => { LoadByUsername(username); });
		}

		/// <summary>
		/// Convert the user instance to a safe, web friendly version for use in object serialization
		/// or transference to or from a web service.
		/// </summary>
		/// <returns>A new WebSafeUser instance containing select components of the original User instance.</returns>
		public WebSafeUser ToWebSafeUser()
		{
			return new WebSafeUser(this);
		}
    	#endregion Data Operations
		
		#region Role Operations
		/// <summary>
		/// Add a role for this user instance. This action immediately saves the user instance.
		/// </summary>
		/// <param name="role">The role instance to add. Cannot be NULL.</param>
		public void AddRole(Role role)
		{
			if (role == null)
				throw new System.ArgumentNullException("role");

			// The repository changes the membership first. The instance is then marked dirty so
			// the following Save actually writes.
			userDataRepository.AddRole(_modelBase, role.ModelBase);
			_isDirty = true;
			Save();
		}

		/// <summary>
		/// Add a role for this user instance. This action immediately saves the user instance.
		/// </summary>
		/// <param name="roleId">The role identifier.</param>
		public void AddRole(int roleId)
		{
			// This overload works by id only. The user must already have an Id, because
			// _modelBase.Id is passed straight to the repository.
			userDataRepository.AddRole(_modelBase.Id, roleId);
			_isDirty = true;
			Save();
		}

		/// <summary>
		/// Add a role for this user instance. This action immediately saves the user instance.
		/// </summary>
		/// <param name="role">The role instance to add. Cannot be NULL.</param>
		public Task AddRoleAsync(Role role)
		{
			return Task.Run(() => { AddRole(role); });
		}

		/// <summary>
		/// Add a role for this user instance. This action immediately saves the user instance.
		/// </summary>
		/// <param name="roleId">The role identifier.</param>
		public Task AddRoleAsync(int roleId)
		{
			return Task.Run(() => { AddRole(roleId); });
		}

		/// <summary>
		/// Clear all user roles. This action immediately saves the user instance.
		/// </summary>
		public void ClearRoles()
		{
			// Removes every plain role. The dirty flag forces the Save below to persist the
			// change.
			userDataRepository.ClearRoles(_modelBase);
			_isDirty = true;
			Save();
		}

		/// <summary>
		/// Clear all user roles. This action immediately saves the user instance.
		/// </summary>
		public Task ClearRolesAsync()
		{
			return Task.Run(() => { ClearRoles(); });
		}

		/// <summary>
		/// Get all roles associated with this instance.
		/// </summary>
		/// <returns>A role collection parameter.</returns>
		public RoleCollection GetRoles()
		{
			// The collection is built from the roles already loaded on the model. It does not
			// query the store again.
			var result = new RoleCollection();
			result.ApplyModels(_modelBase.Roles);
			return result;
		}

		/// <summary>
		/// Get all roles associated with this instance.
		/// </summary>
		/// <returns>A role collection parameter.</returns>
		public Task<RoleCollection> GetRolesAsync()
		{
			return Task<RoleCollection>.Run(() => { return GetRoles(); });
		}

		/// <summary>
		/// Determines if this user instance is a member of the specified role instance.
		/// </summary>
		/// <param name="role">The role instance to examine.</param>
		/// <returns>True if the user is a member of this role, otherwise false.</returns>
		public bool IsRoleMember(Role role)
		{
			// Throws NullReferenceException on a null role, because role.Id is read without a
			// check.
			return IsRoleMember(role.Id);
		}

		/// <summary>
		/// Determines if this user instance is a member of the specified role.
		/// </summary>
		/// <param name="roleId">The identifier of the role to examine.</param>
		/// <returns>True if the user is a member of this role, otherwise false.</returns>
		public bool IsRoleMember(int roleId)
		{
			// Membership is tested by role id against the loaded roles only.
			return (from r in this.GetRoles() where r.Id == roleId select r).Any();
		}

		/// <summary>
		/// Determines if this user instance is a member of the specified role instance.
		/// </summary>
		/// <param name="role">The role instance to examine.</param>
		/// <returns>True if the user is a member of this role, otherwise false.</returns>
		public Task<bool> IsRoleMemberAsync(Role role)
		{
			// role.Id is read on the calling thread before the task starts, so a null role fails
			// at once rather than inside the task.
			return IsRoleMemberAsync(role.Id);
		}

		/// <summary>
		/// Determines if this user instance is a member of the specified role.
		/// </summary>
		/// <param name="roleId">The identifier of the role to examine.</param>
		/// <returns>True if the user is a member of this role, otherwise false.</returns>
		public Task<bool> IsRoleMemberAsync(int roleId)
		{
			return Task<bool>.Run(() => { return IsRoleMember(roleId); });
		}

		/// <summary>
		/// Remove a role from the user instance. This action immediately saves the user instance.
		/// </summary>
		/// <param name="role">The role instance to remove. Cannot be NULL.</param>
		public void RemoveRole(Role role)
		{
			// There is no null guard here. A null role fails when role.ModelBase is read.
			userDataRepository.RemoveRole(_modelBase, role.ModelBase);
			_isDirty = true;
			Save();
		}

		/// <summary>
		/// Remove a role from the user instance. This action immediately saves the user instance.
		/// </summary>
		/// <param name="roleId">The role identifier.</param>
		public void RemoveRole(int roleId)
		{
			// As with AddRole(int), this relies on the user already having an Id.
			userDataRepository.RemoveRole(_modelBase.Id, roleId);
			_isDirty = true;
			Save();
		}

		/// <summary>
		/// Remove a role from the user instance. This action immediately saves the user instance.
		/// </summary>
		/// <param name="role">The role instance to remove. Cannot be NULL.</param>
		public Task RemoveRoleAsync(Role role)
		{
			return Task.Run(() => { RemoveRole(role); });
		}

		/// <summary>
		/// Remove a role from the user instance. This action immediately saves the user instance.
		/// </summary>
		/// <param name="roleId">The role identifier.</param>
		public Task RemoveRoleAsync(int roleId)
		{
			return Task.Run(() => { RemoveRole(roleId); });
		}
		#endregion Role Operations

		#region Component Role Operations
		/// <summary>
		/// Add a component role for this user instance. This action immediately saves the user instance.
		/// </summary>
		/// <param name="role">The role instance to add. Cannot be NULL.</param>
		/// <param name="componentType">The SecurableComponentType value defining the type of securable component to apply this role to.</param>
		/// <param name="componentId">The unique identifier of the component represented by the component type. If the component is not identified by its identifier then use the component code version.</param>
		public void AddComponentRole(Role role, SecurableComponentType componentType, int componentId)
		{
			if (role == null)
				throw new System.ArgumentNullException("role");
			// Id-based component roles need a positive id. Components without one use the
			// componentCode overloads instead.
			if (componentId <= 0)
				throw new System.ArgumentOutOfRangeException("componentId");

			AddComponentRole(role.Id, componentType, componentId);
		}

		/// <summary>
		/// Add a component role for this user instance. This action immediately saves the user instance.
		/// </summary>
		/// <param name="roleId">The identifier of the role to add associated with this user instance.</param>
		/// <param name="componentType">The SecurableComponentType value defining the type of securable component to apply this role to.</param>
		/// <param name="componentId">The unique identifier of the component represented by the component type. If the component is not identified by its identifier then use the component code version.</param>
		public void AddComponentRole(int roleId, SecurableComponentType componentType, int componentId)
		{
			// Both ids must be positive. Zero is reserved for records keyed by component code.
			if (roleId <= 0)
				throw new System.ArgumentOutOfRangeException("roleId");
			if (componentId <= 0)
				throw new System.ArgumentOutOfRangeException("componentId");

			// Do not save the role if it already applies.
			if (IsComponentRoleMember(roleId, componentType, componentId))
				return;

			// A separate repository is created on the same context factory and disposed after the
			// link is saved.
			using (var dataRepository = new UserComponentRoleDataRepository(userDataRepository.DataContextFactory))
			{
				var userComponentRole = new UserComponentRole(dataRepository);
				userComponentRole.UserId = _modelBase.Id;
				userComponentRole.RoleId = roleId;
				userComponentRole.ComponentType = componentType;
				// Id-keyed entries store an empty code, so they never match a code-keyed lookup.
				userComponentRole.ComponentCode = string.Empty;
				userComponentRole.ComponentId = componentId;
				userComponentRole.Save();
			}

			// The user is saved after the link so the user record's audit data is updated as well.
			_isDirty = true;
			Save();
		}

		/// <summary>
		/// Add a component role for this user instance. This action immediately saves the user instance.
		/// </summary>
		/// <param name="role">The role to associate with this user instance.</param>
		/// <param name="componentType">The SecurableComponentType value defining the type of securable component to apply this role to.</param>
		/// <param name="componentCode">The componentCode string defining the component code portion of the application component.</param>
		public void AddComponentRole(Role role, SecurableComponentType componentType, string componentCode)
		{
			if (role == null)
				throw new System.ArgumentNullException("role");
			// Code-keyed component roles need a non-blank code. The id overloads cover numeric
			// components.
			if (string.IsNullOrWhiteSpace(componentCode))
				throw new System.ArgumentException("ComponentCode cannot be null or blank.");

			AddComponentRole(role.Id, componentType, componentCode);
		}

		/// <summary>
		/// Add a component role for this user instance. This action immediately saves the user instance.
		/// </summary>
		/// <param name="roleId">The id of the role record to associate.</param>
		/// <param name="componentType">The SecurableComponentType value defining the type of securable component to apply this role to.</param>
		/// <param name="componentCode">The componentCode string defining the component code portion of the application component.</param>
		public void AddComponentRole(int roleId, SecurableComponentType componentType, string componentCode)
		{
			if (roleId <= 0)
				throw new System.ArgumentOutOfRangeException("roleId");
			if (string.IsNullOrWhiteSpace(componentCode))
				throw new System.ArgumentException("ComponentCode cannot be null or blank.");

			// Do not save the role if it already applies.
			if (IsComponentRoleMember(roleId, componentType, componentCode))
				return;

			using (var dataRepository = new UserComponentRoleDataRepository(userDataRepository.DataContextFactory))
			{
				var userComponentRole = new UserComponentRole(dataRepository);
				userComponentRole.UserId = _modelBase.Id;
				userComponentRole.RoleId = roleId;
				userComponentRole.ComponentType = componentType;
				userComponentRole.ComponentCode = componentCode;
				// Code-keyed entries store ComponentId 0, which the id overloads reject, so the
				// two kinds never overlap.
				userComponentRole.ComponentId = 0;
				userComponentRole.Save();
			}

			_isDirty = true;
			Save();
		}

		/// <summary>
		/// Add a component role for this user instance. This action immediately saves the user instance.
		/// </summary>
		/// <param name="role">The role instance to add. Cannot be NULL.</param>
		/// <param name="componentType">The SecurableComponentType value defining the type of securable component to apply this role to.</param>
		/// <param name="componentId">The unique identifier of the component represented by the component type. If the component is not identified by its identifier then use the component code version.</param>
		public Task AddComponentRoleAsync(Role role, SecurableComponentType componentType, int componentId)
		{
			return Task.Run(() => { AddComponentRole(role, componentType, componentId); });
		}

		/// <summary>
		/// Add a component role for this user instance. This action immediately saves the user instance.
		/// </summary>
		/// <param name="roleId">The identifier of the role to add associated with this user instance.</param>
		/// <param name="componentType">The SecurableComponentType value defining the type of securable component to apply this role to.</param>
		/// <param name="componentId">The unique identifier of the component represented by the component type. If the component is not identified by its identifier then use the component code version.</param>
		public Task AddComponentRoleAsync(int roleId, SecurableComponentType componentType, int componentId)
		{
			return Task.Run(() => { AddComponentRole(roleId, componentType, componentId); });
		}

		/// <summary>
		/// Add a component role for this user instance. This action immediately saves the user instance.
		/// </summary>
		/// <param name="role">The role to associate with this user instance.</param>
		/// <param name="componentType">The SecurableComponentType value defining the type of securable component to apply this role to.</param>
		/// <param name="componentCode">The componentCode string defining the component code portion of the application component.</param>
		public Task AddComponentRoleAsync(Role role, SecurableComponentType componentType, string componentCode)
		{
			return Task.Run(() => { AddComponentRole(role, componentType, componentCode); });
		}

		/// <summary>
		/// Add a component role for this user instance. This action immediately saves the user instance.
		/// </summary>
		/// <param name="roleId">The id of the role record to associate.</param>
		/// <param name="componentType">The SecurableComponentType value defining the type of securable component to apply this role to.</param>
		/// <param name="componentCode">The componentCode string defining the component code portion of the application component.</param>
		public Task AddComponentRoleAsync(int roleId, SecurableComponentType componentType, string componentCode)
		{
			return Task.Run(() => { AddComponentRole(roleId, componentType, componentCode); });
		}

		/// <summary>
		/// Clear all user component roles. This action immediately saves the user instance.
		/// </summary>
		public void ClearComponentRoles()
		{
			// Clears every component role for this user id, across all component types.
			userDataRepository.ClearComponentRoles(_modelBase.Id);
			_isDirty = true;
			Save();
		}

		/// <summary>
		/// Clear all user component roles. This action immediately saves the user instance.
		/// </summary>
		public Task ClearComponentRolesAsync()
		{
			return Task.Run(() => { ClearComponentRoles(); });
		}

		/// <summary>
		/// Get all component roles associated with this instance.
		/// </summary>
		/// <returns>A user component role collection parameter.</returns>
		public UserComponentRoleCollection GetComponentRoles()
		{
			var result = new UserComponentRoleCollection();
			// Built from the component roles already loaded on the model. It does not query the
			// store again.
			result.ApplyModels(_modelBase.ComponentRoles);
			return result;
		}

		/// <summary>
		/// Get all component roles associated with this instance.
		/// </summary>
		/// <returns>A user component role collection parameter.</returns>
		public UserComponentRoleCollection GetComponentRoles(SecurableComponentType componentType)
		{
			var result = new UserComponentRoleCollection();
			// The enum is compared as an int because the model stores ComponentType as an integer.
			var componentRoles = _modelBase.ComponentRoles.Where(ucr => ucr.ComponentType == (int)componentType).ToList();
			result.ApplyModels(componentRoles);
			return result;
		}

		/// <summary>
		/// Get all component roles associated with this instance.
		/// </summary>
		/// <returns>A user component role collection parameter.</returns>
		public Task<UserComponentRoleCollection> GetComponentRolesAsync()
		{
			return Task<UserComponentRoleCollection>.Run(() => { return GetComponentRoles(); });
		}

		/// <summary>
		/// Get all component roles associated with this instance.
		/// </summary>
		/// <returns>A user component role collection parameter.</returns>
		public Task<UserComponentRoleCollection> GetComponentRolesAsync(SecurableComponentType componentType)
		{
			return Task<UserComponentRoleCollection>.Run(() => { return GetComponentRoles(componentType); });
		}

		/// <summary>
		/// Determines if this user instance is a member of the specified component role instance.
		/// </summary>
		/// <param name="roleId">The identifier of the role to use in determining if the user instance is a member.</param>
		/// <param name="componentType">The SecurableComponentType value defining the type of securable component containing the requested component id.</param>
		/// <param name="componentId">The unique identifier of the component represented by the component type. If the component is not identified by its identifier then use the component code version.</param>
		/// <returns>True if the user is a member of this component role, otherwise false.</returns>
		public bool IsComponentRoleMember(int roleId, SecurableComponentType componentType, int componentId)
		{
			// Zero or a negative id throws here instead of returning false, because zero marks
			// code-keyed entries.
			if (componentId <= 0)
				throw new System.ArgumentOutOfRangeException("componentId");

			// Checks only the component roles already loaded on the model.
			return _modelBase.ComponentRoles.Where(c => c.RoleId == roleId && c.ComponentType == (int)componentType && c.ComponentId == componentId).Any();
		}

		/// <summary>
		/// Determines if this user instance is a member of the specified component role instance.
		/// </summary>
		/// <param name="role">The role to examine.</param>
		/// <param name="componentType">The SecurableComponentType value defining the type of securable component containing the requested component id.</param>
		/// <param name="componentId">The unique identifier of the component represented by the component type. If the component is not identified by its identifier then use the component code version.</param>
		/// <returns>True if the user is a member of this component role, otherwise false.</returns>
		public bool IsComponentRoleMember(Role role, SecurableComponentType componentType, int componentId)
		{
			if (role == null)
				throw new System.ArgumentNullException("role");

			return IsComponentRoleMember(role.Id, componentType, componentId);
		}

		/// <summary>
		/// Determines if this user instance is a member of the specified component role instance.
		/// </summary>
		/// <param name="componentRole">The component role instance to examine.</param>
		/// <returns>True if the user is a member of this component role, otherwise false.</returns>
		public bool IsComponentRoleMember(UserComponentRole componentRole)
		{
			if (componentRole == null)
				throw new System.ArgumentNullException("componentRole");

			// Matches on the component role record's own Id only. Role, type and component are not
			// compared.
			return _modelBase.ComponentRoles.Where(c => c.Id == componentRole.Id).Any();
		}

		/// <summary>
		/// Determines if this user instance is a member of the specified component role instance.
		/// </summary>
		/// <param name="roleId">The identifier for the role instance to examine.</param>
		/// <param name="componentType">The SecurableComponentType value defining the type of securable component containing the requested component id.</param>
		/// <param name="componentCode">The string identifying the code portion of the component identifier.</param>
		/// <returns>True if the user is a member of this component role, otherwise false.</returns>
		public bool IsComponentRoleMember(int roleId, SecurableComponentType componentType, string componentCode)
		{
			// The comparison is ordinal and case-sensitive. A null code matches no stored entry,
			// since stored codes are never null.
			return _modelBase.ComponentRoles.Where(c => c.RoleId == roleId && c.ComponentType == (int)componentType && c.ComponentCode == componentCode).Any();
		}

		/// <summary>
		/// Determines if this user instance is a member of the specified component role instance.
		/// </summary>
		/// <param name="role">The role instance to examine.</param>
		/// <param name="componentType">The SecurableComponentType value defining the type of securable component containing the requested component id.</param>
		/// <param name="componentCode">The string identifying the code portion of the component identifier.</param>
		/// <returns>True if the user is a member of this component role, otherwise false.</returns>
		public bool IsComponentRoleMember(Role role, SecurableComponentType componentType, string componentCode)
		{
			if (role == null)
				throw new System.ArgumentNullException("role");

			return IsComponentRoleMember(role.Id, componentType, componentCode);
		}

		/// <summary>
		/// Determines if this user instance is a member of the specified component role instance.
		/// </summary>
		/// <param name="roleId">The identifier of the role to use in determining if the user instance is a member.</param>
		/// <param name="componentType">The SecurableComponentType value defining the type of securable component containing the requested component id.</param>
		/// <param name="componentId">The unique identifier of the component represented by the component type. If the component is not identified by its identifier then use the component code version.</param>
		/// <returns>True if the user is a member of this component role, otherwise false.</returns>
		public Task<bool> IsComponentRoleMemberAsync(int roleId, SecurableComponentType componentType, int componentId)
		{
			return Task<bool>.Run(() => { return IsComponentRoleMember(roleId, componentType, componentId); });
		}

		/// <summary>
		/// Determines if this user instance is a member of the specified component role instance.
		/// </summary>
		/// <param name="role">The role to examine.</param>
		/// <param name="componentType">The SecurableComponentType value defining the type of securable component containing the requested component id.</param>
		/// <param name="componentId">The unique identifier of the component represented by the component type. If the component is not identified by its identifier then use the component code version.</param>
		/// <returns>True if the user is a member of this component role, otherwise false.</returns>
		public Task<bool> IsComponentRoleMemberAsync(Role role, SecurableComponentType componentType, int componentId)
		{
			return Task<bool>.Run(() => { return IsComponentRoleMember(role, componentType, componentId); });
		}

		/// <summary>
		/// Determines if this user instance is a member of the specified component role instance.
		/// </summary>
		/// <param name="componentRole">The component role instance to examine.</param>
		/// <returns>True if the user is a member of this component role, otherwise false.</returns>
		public Task<bool> IsComponentRoleMemberAsync(UserComponentRole componentRole)
		{
			return Task<bool>.Run(() => { return IsComponentRoleMember(componentRole); });
		}

		/// <summary>
		/// Determines if this user instance is a member of the specified component role instance.
		/// </summary>
		/// <param name="roleId">The identifier for the role instance to examine.</param>
		/// <param name="componentType">The SecurableComponentType value defining the type of securable component containing the requested component id.</param>
		/// <param name="componentCode">The string identifying the code portion of the component identifier.</param>
		/// <returns>True if the user is a member of this component role, otherwise false.</returns>
		public Task<bool> IsComponentRoleMemberAsync(int roleId, SecurableComponentType componentType, string componentCode)
		{
			return Task<bool>.Run(() => { return IsComponentRoleMember(roleId, componentType, componentCode); });
		}

		/// <summary>
		/// Determines if this user instance is a member of the specified component role instance.
		/// </summary>
		/// <param name="role">The role instance to examine.</param>
		/// <param name="componentType">The SecurableComponentType value defining the type of securable component containing the requested component id.</param>
		/// <param name="componentCode">The string identifying the code portion of the component identifier.</param>
		/// <returns>True if the user is a member of this component role, otherwise false.</returns>
		public Task<bool> IsComponentRoleMemberAsync(Role role, SecurableComponentType componentType, string componentCode)
		{
			// role.Id is read inside the task, so a null role faults the returned task instead of
			// throwing synchronously.
			return Task<bool>.Run(() => { return IsComponentRoleMember(role.Id, componentType, componentCode); });
		}

		/// <summary>
		/// Remove a component role from the user instance. This action immediately saves the user instance.
		/// </summary>
		/// <param name="role">The role instance to remove. Cannot be NULL.</param>
		/// <param name="componentType">The SecurableComponentType value defining the type of securable component to apply this role to.</param>
		/// <param name="componentId">The unique identifier of the component represented by the component type. If the component is not identified by its identifier then use the component code version.</param>
		public void RemoveComponentRole(Role role, SecurableComponentType componentType, int componentId)
		{
			if (role == null)
				throw new System.ArgumentNullException("role");
			// The id is validated here as well as in the overload it calls, so the error is raised
			// before role.Id is used.
			if (componentId <= 0)
				throw new System.ArgumentOutOfRangeException("componentId");

			RemoveComponentRole(role.Id, componentType, componentId);
		}

		/// <summary>
		/// Remove a component role from the user instance. This action immediately saves the user instance.
		/// </summary>
		/// <param name="role">The role instance to remove. Cannot be NULL.</param>
		/// <param name="componentType">The SecurableComponentType value defining the type of securable component to apply this role to.</param>
		/// <param name="componentCode">The string identifying the code portion of the component identifier.</param>
		public void RemoveComponentRole(Role role, SecurableComponentType componentType, string componentCode)
		{
			if (role == null)
				throw new System.ArgumentNullException("role");
			if (string.IsNullOrWhiteSpace(componentCode))
				throw new System.ArgumentException("ComponentCode cannot be null or blank.");

			RemoveComponentRole(role.Id, componentType, componentCode);
		}

		/// <summary>
		/// Remove a component role from the user instance. This action immediately saves the user instance.
		/// </summary>
		/// <param name="roleId">The identifier of the role to remove.</param>
		/// <param name="componentType">The SecurableComponentType value defining the type of securable component to apply this role to.</param>
		/// <param name="componentId">The unique identifier of the component represented by the component type. If the component is not identified by its identifier then use the component code version.</param>
		public void RemoveComponentRole(int roleId, SecurableComponentType componentType, int componentId)
		{
			if (roleId <= 0)
				throw new System.ArgumentOutOfRangeException("roleId");
			if (componentId <= 0)
				throw new System.ArgumentOutOfRangeException("componentId");

			// The enum is passed as an int, matching how ComponentType is stored.
			userDataRepository.RemoveComponentRole(_modelBase.Id, roleId, (int)componentType, componentId);
			_isDirty = true;
			Save();
		}

		/// <summary>
		/// Remove a component role from the user instance. This action immediately saves the user instance.
		/// </summary>
		/// <param name="roleId">The identifier of the role to remove.</param>
		/// <param name="componentType">The SecurableComponentType value defining the type of securable component to apply this role to.</param>
		/// <param name="componentCode">The string identifying the code portion of the component identifier.</param>
		public void RemoveComponentRole(int roleId, SecurableComponentType componentType, string componentCode)
		{
			if (roleId <= 0)
				throw new System.ArgumentOutOfRangeException("roleId");
			if (string.IsNullOrWhiteSpace(componentCode))
				throw new System.ArgumentException("ComponentCode cannot be null or blank.");

			// Removes only code-keyed entries with this exact code. Id-keyed entries for the same
			// role are untouched.
			userDataRepository.RemoveComponentRole(_modelBase.Id, roleId, (int)componentType, componentCode);
			_isDirty = true;
			Save();
		}

		/// <summary>
		/// Remove a component role from the user instance. This action immediately saves the user instance.
		/// </summary>
		/// <param name="role">The role instance to remove. Cannot be NULL.</param>
		/// <param name="componentType">The SecurableComponentType value defining the type of securable component to apply this role to.</param>
		/// <param name="componentId">The unique identifier of the component represented by the component type. If the component is not identified by its identifier then use the component code version.</param>
		public Task RemoveComponentRoleAsync(Role role, SecurableComponentType componentType, int componentId)
		{
			return Task.Run(() => { RemoveComponentRole(role, componentType, componentId); });
		}

		/// <summary>
		/// Remove a component role from the user instance. This action immediately saves the user instance.
		/// </summary>
		/// <param name="role">The role instance to remove. Cannot be NULL.</param>
		/// <param name="componentType">The SecurableComponentType value defining the type of securable component to apply this role to.</param>
		/// <param name="componentCode">The string identifying the code portion of the component identifier.</param>
		public Task RemoveComponentRoleAsync(Role role, SecurableComponentType componentType, string componentCode)
		{
			return Task.Run(() => { RemoveComponentRole(role, componentType, componentCode); });
		}

		/// <summary>
		/// Remove a component role from the user instance. This action immediately saves the user instance.
		/// </summary>
		/// <param name="roleId">The identifier of the role to remove.</param>
		/// <param name="componentType">The SecurableComponentType value defining the type of securable component to apply this role to.</param>
		/// <param name="componentId">The unique identifier of the component represented by the component type. If the component is not identified by its identifier then use the component code version.</param>
		public Task RemoveComponentRoleAsync(int roleId, SecurableComponentType componentType, int componentId)
		{
			return Task.Run(() => { RemoveComponentRole(roleId, componentType, componentId); });
		}

		/// <summary>
		/// Remove a component role from the user instance. This action immediately saves the user instance.
		/// </summary>
		/// <param name="roleId">The identifier of the role to remove.</param>
		/// <param name="componentType">The SecurableComponentType value defining the type of securable component to apply this role to.</param>
		/// <param name="componentCode">The string identifying the code portion of the component identifier.</param>
		public Task RemoveComponentRoleAsync(int roleId, SecurableComponentType componentType, string componentCode)
		{
			return Task.Run(() => { RemoveComponentRole(roleId, componentType, componentCode); });
		}
		#endregion Component Role Operations

		/// <summary>
		/// Used by collections to wrap an already-loaded model. The model is marked clean because
		/// it came from the store.
		/// </summary>
		internal void ApplyModel(Entity.Security.User model)
		{
			_modelBase = model;
			_isDirty = false;
		}
	}

	/// <summary>
	/// Provides a collection of user instances.
	/// </summary>
	public class UserCollection : BusinessObjectCollectionBase<User, Entity.Security.User>
	{
		private UserDataRepository userRepository;

		/// <summary>
		/// Initializes a new instance of the UserCollection class.
		/// </summary>
		public UserCollection() : this(new UserDataRepository(ApplicationDataContextFactoryProvider.GetFactory())) { }

		/// <summary>
		/// Initializes a new instance of the UserCollection class.
		/// </summary>
		public UserCollection(UserDataRepository repository) : base(repository) 
		{
			userRepository = repository;
		}

		/// <summary>
		/// Returns True if the specified provider identifier already exists.
		/// </summary>
		public bool ProviderIdentifierExists(string providerIdentifier) 
		{
			var record = userRepository.GetByProviderIdentifier(providerIdentifier);

			// A record with Id 0 counts as absent, so an unsaved model returned by the repository
			// is not reported as existing.
			if (record != null && record.Id != 0)
				return true;
			else
				return false;
		}

		/// <summary>
		/// Returns True if the specified provider identifier already exists.
		/// </summary>
		public Task<bool> ProviderIdentifierExistsAsync(string providerIdentifier)
		{
			return Task<bool>.Run(() => { return ProviderIdentifierExists(providerIdentifier); });
		}

		/// <summary>
		/// Returns True if the specified username already exists.
		/// </summary>
		public bool UsernameExists(string username) 
		{
			var record = userRepository.GetByUserName(username);

			// A record with Id 0 counts as absent, for the same reason as
			// ProviderIdentifierExists.
			if (record != null && record.Id != 0)
				return true; 
			else 
				return false; 
		}

		/// <summary>
		/// Returns True if the specified username already exists.
		/// </summary>
		public Task<bool> UsernameExistsAsync(string username)
		{
			return Task<bool>.Run(() => { return UsernameExists(username); });
		}

		/// <summary>
		/// Wraps each model in a User through the base class's ProcessResults.
		/// </summary>
		internal void ApplyModels(System.Collections.Generic.ICollection<Entity.Security.User> models)
		{
			ProcessResults(models);
		}
	}
}
