using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.DirectoryServices.AccountManagement;
using System.Linq;
using System.Threading.Tasks;
using System.Web.Http;
using Newtonsoft.Json;
using SOLLALIO.Framework;
using SOLLALIO.Framework.Logging;
using SOLLALIO.Galileo.BLL.Security;
using SOLLALIO.Galileo.WebAPI.Filters;
using ModelErrorCollection = System.Web.Http.ModelBinding.ModelErrorCollection;

namespace SOLLALIO.Galileo.WebAPI.Controllers {
	[Authorize]
	[RoutePrefix("api/auth/users")]
	[ExceptionHandler("SOLLALIO.Galileo.WebAPI.Controllers.UsersController", 1000, "Exception occurred in UsersController - [GET] /api/auth/users")]
	public class UsersController : SecurityBaseController {

		private const string _className = "SOLLALIO.Galileo.WebAPI.Controllers.UsersController";
		protected static NLog.Logger nlogLogger = NLog.LogManager.GetCurrentClassLogger();

		/// <summary>
		/// Delete the user identified by the provided identifier.
		/// </summary>
		/// <param name="id">The identifier of the User to remove.</param>
		/// <returns>The resultant of the delete attempt - OK or BadRequest.</returns>
		[HttpDelete()]
		[ExceptionHandler(_className, 1070, "Exception occurred while deleting a user - [DELETE] /api/auth/users")]
		public IHttpActionResult DeleteUser(int id) {
			try {
				if (id <= 0) throw new ArgumentOutOfRangeException("id");

				var user = new SOLLALIO.Galileo.BLL.Security.User();
				user.LoadById(id);

				if (user == null || user.Id <= 0 || user.Equals(null))
					return BadRequest("Error retrieving user. Please try again later or contact your system administrator.");

				user.IsActive = false;
				user.Save();
				return Ok();
			}
			catch (RecordNotFoundException e) {
				LogProvider.Instance.Log(new LogEntry(LogLevel.Error, DateTime.UtcNow, this.GetType().FullName, 1071,
					"Error encountered during deletion of user with id '" + id.ToString() + "'. User does not exist in the collection.", e));
			}
			catch (Exception e) {
				LogProvider.Instance.Log(new LogEntry(LogLevel.Error, DateTime.UtcNow, this.GetType().FullName, 1072,
					"Error encountered during put of user.",
					e));
			}

			return BadRequest("Error deleting user. Please try again later or contact your system administrator.");
		}

		/// <summary>
		/// Delete the user identified by the provided identifier. Executes asynchronously.
		/// </summary>
		/// <param name="id">The identifier of the User to remove.</param>
		/// <returns>The resultant of the delete attempt - OK or BadRequest.</returns>
		[HttpDelete()]
		[Route("PutAsync/{id:int}")]
		[System.Web.Http.Description.ResponseType(typeof(WebSafeUser))]
		[ExceptionHandler(_className, 1070, "Exception occurred while deleting a user - [DELETE] /api/auth/users")]
		public Task<IHttpActionResult> DeleteUserAsync(int id) {
			return Task.Run(() => {
				return DeleteUser(id);
			});
		}

		/// <summary>
		/// Retrieve and return a collection of all Users in the system.
		/// </summary>
		/// <returns>An HttpResponse featuring a collection of the resultant Users retrieved from the system.</returns>
		[HttpGet()]
		[Route("")]
		[System.Web.Http.Description.ResponseType(typeof(IEnumerable<SOLLALIO.Galileo.BLL.Security.WebSafeUser>))]
		[ExceptionHandler(_className, 1010, "Exception occurred during retrieval of all Users - [GET] /api/auth/users")]
		public IHttpActionResult Get() {
			try {
				var users = new SOLLALIO.Galileo.BLL.Security.UserCollection();
				users.Load();
				var safeUsers = new List<WebSafeUser>();
				foreach (SOLLALIO.Galileo.BLL.Security.User user in users) {
					safeUsers.Add(user.ToWebSafeUser());
				}
				return Ok<List<WebSafeUser>>(safeUsers);
			}
			catch (Exception ex) {
				LogProvider.Instance.Log(new LogEntry(LogLevel.Error, DateTime.UtcNow, this.GetType().FullName, 1011,
					"Error encountered during retrieval of users collection.",
					ex));
				return BadRequest("Error retrieving users. Please try again later or contact your system administrator.");
			}
		}

		/// <summary>
		/// Retrieve and return a collection of all Users in the system. Executes asynchronously.
		/// </summary>
		/// <returns>An HttpResponse featuring a collection of the resultant Users retrieved from the system.</returns>
		[HttpGet()]
		[Route("GetAsync")]
		[ExceptionHandler(_className, 1010, "Exception occurred during retrieval of all Users - [GET] /api/auth/users")]
		public Task<IHttpActionResult> GetAsync() {
			return Task.Run(() => {
				return Get();
			});
		}

		/// <summary>
		/// Retrieve a user in the system assigned the provided unique identifier.
		/// </summary>
		/// <param name="id">The identifier of the User to retrieve.</param>
		/// <returns>The User retrieved from the system with the provided identifier.</returns>
		[HttpGet()]
		[Route("{id:int}")]
		[System.Web.Http.Description.ResponseType(typeof(SOLLALIO.Galileo.BLL.Security.WebSafeUser))]
		[ExceptionHandler(_className, 1020, "Exception occurred during retrieval of identified User - [GET] /api/auth/users/{id}")]
		public IHttpActionResult GetUserById(int id) {
			try {
				if (id <= 0) throw new ArgumentOutOfRangeException("id");

				var user = new SOLLALIO.Galileo.BLL.Security.User();
				user.LoadById(id);
				return Ok<WebSafeUser>(user.ToWebSafeUser());
			}
			catch (RecordNotFoundException e) {
				LogProvider.Instance.Log(new LogEntry(LogLevel.Error, DateTime.UtcNow, this.GetType().FullName, 1021,
					"Error encountered during retrieval of user with Id '" + id.ToString() + "'. User does not exist in the collection.", e));
			}
			catch (Exception ex) {
				LogProvider.Instance.Log(new LogEntry(LogLevel.Error, DateTime.UtcNow, this.GetType().FullName, 1022,
					"Error encountered during retrieval of user with Id '" + id.ToString() + "'.",
					ex));
			}

			return BadRequest("Error retrieving user. Please try again later or contact your system administrator.");
		}

		/// <summary>
		/// Retrieve a user in the system assigned the provided unique identifier. Executes asynchronously.
		/// </summary>
		/// <param name="id">The identifier of the User to retrieve.</param>
		/// <returns>The User retrieved from the system with the provided identifier.</returns>
		[HttpGet()]
		[Route("GetAsync/{id:int}")]
		[System.Web.Http.Description.ResponseType(typeof(SOLLALIO.Galileo.BLL.Security.WebSafeUser))]
		[ExceptionHandler(_className, 1020, "Exception occurred during retrieval of identified User - [GET] /api/auth/users/{id}")]
		public Task<IHttpActionResult> GetUserByIdAsync(int id) {
			return Task.Run(() => {
				return GetUserById(id);
			});
		}

		/// <summary>
		/// Retrieve a user in the system assigned the provided username.
		/// 
		/// If username is me then it will find the principal user that is logged in.
		/// If the user does not exist yet, one will be created.
		/// </summary>
		/// <param name="username">The username of the User to retrieve.</param>
		/// <returns>The User retrieved from the system with the provided username.</returns>
		[HttpGet()]
		[Route("{username}")]
		[System.Web.Http.Description.ResponseType(typeof(SOLLALIO.Galileo.BLL.Security.WebSafeUser))]
		[ExceptionHandler(_className, 1030, "Exception occurred during retrieval of User by username - [GET] /api/auth/users/{username}")]
		[FilterUnhandledExceptions]
		public IHttpActionResult GetUserByUsername(string username) {
			try {
				if (string.IsNullOrEmpty(username)) throw new ArgumentException("username");

				SOLLALIO.Galileo.BLL.Security.UserCollection users = new SOLLALIO.Galileo.BLL.Security.UserCollection();
				SOLLALIO.Galileo.BLL.Security.User user = null;
				if (username.Equals("me", StringComparison.InvariantCultureIgnoreCase)) {
					user = SOLLALIO.Galileo.BLL.Security.User.CurrentUser();

					if (user == null) {
						nlogLogger.Info("Creating a new user.");
						user = CreateNewUser();
						nlogLogger.Info("Created new user: {0}", JsonConvert.SerializeObject(user));
					}
				}
				else {
					try {
						user = new SOLLALIO.Galileo.BLL.Security.User();
						user.LoadByUsername(username);
					}
					catch (RecordNotFoundException) {
						nlogLogger.Info("Creating a new user.");
						user = CreateNewUser(username);
						nlogLogger.Info("Created new user: {0}", JsonConvert.SerializeObject(user));
					}
				}
				return Ok<WebSafeUser>(user.ToWebSafeUser());
			}
			catch (RecordNotFoundException ex) {
				LogProvider.Instance.Log(new LogEntry(LogLevel.Error, DateTime.UtcNow, this.GetType().FullName, 1031,
					"Error encountered during retrieval of user with username '" + username + "'. User does not exist in the collection.", ex));

				nlogLogger.Error(ex, "Error encountered during retrieval of user with username {0}. User does not exist in the collection", username);
			}
			catch (Exception ex) {
				LogProvider.Instance.Log(new LogEntry(LogLevel.Error, DateTime.UtcNow, this.GetType().FullName, 1032,
					"Error encountered during retrieval of user with Id '" + username + "'.",
					ex));

				nlogLogger.Error(ex, "Error encountered during retrieval of user with Id {0}.", username);
			}

			return BadRequest("Error retrieving user. Please try again later or contact your system administrator.");
		}

		/// <summary>
		/// Attempts to retrieve a user by domain and username. If the user doesn't exist, one will be created.
		/// </summary>
		/// <param name="username">The username of the User we are trying to retrieve. </param>
		/// <param name="domain">The domain of the User we are trying to retrieve.</param>
		/// <returns>The User in WebSafeUser form.</returns>
		[HttpGet()]
		[Route("{domain}/{username}")]
		[System.Web.Http.Description.ResponseType(typeof(SOLLALIO.Galileo.BLL.Security.WebSafeUser))]
		[ExceptionHandler(_className, 1040, "Exception occurred during retrieval of User by username - [GET] /api/auth/users/{domain}/{username}")]
		[FilterUnhandledExceptions]
		public IHttpActionResult GetUserByUsername(string domain, string username) {
			try {
				if (string.IsNullOrEmpty(username)) throw new ArgumentException("username");
				if (string.IsNullOrEmpty(domain)) throw new ArgumentException("domain");

				SOLLALIO.Galileo.BLL.Security.UserCollection users = new SOLLALIO.Galileo.BLL.Security.UserCollection();
				SOLLALIO.Galileo.BLL.Security.User user = null;
				try {
					string lookupUsername = username;

					if (!string.IsNullOrWhiteSpace(domain)) {
						lookupUsername = domain + "\\" + username;
					}
					user = new SOLLALIO.Galileo.BLL.Security.User();
					user.LoadByUsername(lookupUsername);
				}
				catch (RecordNotFoundException) {
					nlogLogger.Info("Creating a new user.");
					user = CreateNewUser(username, domain);
					nlogLogger.Info("Created new user: {0}", JsonConvert.SerializeObject(user));
				}

				return Ok<WebSafeUser>(user.ToWebSafeUser());
			}
			catch (RecordNotFoundException ex) {
				LogProvider.Instance.Log(new LogEntry(LogLevel.Error, DateTime.UtcNow, this.GetType().FullName, 1041,
					"Error encountered during retrieval of user with username '" + username + "'. User does not exist in the collection.", ex));

				nlogLogger.Error(ex, "Error encountered during retrieval of user with username {0}. User does not exist in the collection", username);
			}
			catch (Exception ex) {
				LogProvider.Instance.Log(new LogEntry(LogLevel.Error, DateTime.UtcNow, this.GetType().FullName, 1042,
					"Error encountered during retrieval of user with Id '" + username + "'.",
					ex));
				nlogLogger.Error(ex, "Error encountered during retrieval of user with Id {0}.", username);
			}

			return BadRequest("Error retrieving user. Please try again later or contact your system administrator.");
		}

		/// <summary>
		/// Retrieve a user in the system assigned the provided username. Executes asynchronously.
		/// </summary>
		/// <param name="username">The username of the User to retrieve.</param>
		/// <returns>The User retrieved from the system with the provided username.</returns>
		[HttpGet()]
		[Route("GetAsync/{username}")]
		[System.Web.Http.Description.ResponseType(typeof(SOLLALIO.Galileo.BLL.Security.WebSafeUser))]
		[ExceptionHandler(_className, 1040, "Exception occurred during retrieval of User by username - [GET] /api/auth/users/{domain}/{username}")]
		public Task<IHttpActionResult> GetUserByUsernameAsync(string username) {
			return Task.Run(() => {
				return GetUserByUsername(username);
			});
		}

		/// <summary>
		/// Retrieve and return a collection of all User Detail Groups in the system for the specified user.
		/// </summary>
		/// <param name="id">The identifier of the user to whom we should be returning user detail groups.</param>
		/// <returns>An HttpResponse featuring a collection of the resultant User Detail Groups retrieved from the system.</returns>
		[HttpGet()]
		[Route("UserDetailGroups/{id:int}")]
		[ExceptionHandler(_className, 1070, "Exception occurred while retrieving user detail groups - [GET] /api/auth/UserDetailGroups")]
		public IHttpActionResult GetUserDetailGroups(int id) {
			try {
				if (id <= 0) throw new ArgumentOutOfRangeException("id");

				var user = new SOLLALIO.Galileo.BLL.Security.User();
				user.LoadById(id);

				if (user == null || user.Id <= 0 || user.Equals(null))
					return BadRequest("Error retrieving user. Please try again later or contact your system administrator.");

				var roleCollection = new SOLLALIO.Galileo.BLL.Security.RoleCollection();
				roleCollection.Load();

				if (roleCollection == null || roleCollection.Count <= 0)
					return BadRequest("Error retrieving roles. Please try again later or contact your system administrator.");

				var userDetailGroups = new List<UserRoleDetail>();
				foreach (SOLLALIO.Galileo.BLL.Security.Role role in roleCollection) {
					var userRoleDetail = new UserRoleDetail(user, role, false);
					lock (userDetailGroups) {
						userDetailGroups.Add(userRoleDetail);
					}
				}
				return Ok<List<UserRoleDetail>>(userDetailGroups);
			}
			catch (RecordNotFoundException ex) {
				LogProvider.Instance.Log(new LogEntry(LogLevel.Error, DateTime.UtcNow, this.GetType().FullName, 1071,
					"Error retrieving user detail groups of user with id '" + id.ToString() + "'. User does not exist in the collection.", ex));
			}
			catch (Exception ex) {
				LogProvider.Instance.Log(new LogEntry(LogLevel.Error, DateTime.UtcNow, this.GetType().FullName, 1072,
					"Error encountered during retrieval of user detail groups.",
					ex));
			}

			return BadRequest("Error retrieving user detail groups. Please try again later or contact your system administrator.");
		}

		/// <summary>
		/// Add a new user to the store. Not supported; always answers BadRequest.
		/// </summary>
		/// <param name="userData">The User to add to the store.</param>
		/// <returns>BadRequest.</returns>
		[HttpPost()]
		[ExceptionHandler(_className, 1050, "Exception occurred while adding a user - [POST] /api/auth/users")]
		[System.Web.Http.Description.ResponseType(typeof(SOLLALIO.Galileo.BLL.Security.WebSafeUser))]
		public IHttpActionResult PostUser(WebSafeUser userData) {
			return BadRequest("This request is not supported. If you wish to register a user, please use the authorize service's RegisterUser end point.");
		}


		/// <summary>
		/// Add a new user to the store. Not supported; always answers BadRequest. Executes asynchronously.
		/// </summary>
		/// <param name="userData">The User to add to the store.</param>
		/// <returns>BadRequest.</returns>
		[HttpPost()]
		[System.Web.Http.Description.ResponseType(typeof(SOLLALIO.Galileo.BLL.Security.WebSafeUser))]
		[Route("PostAsync")]
		[ExceptionHandler(_className, 1050, "Exception occurred while adding a user - [POST] /api/auth/users")]
		public Task<IHttpActionResult> PostUserAsync(WebSafeUser userData) {
			return Task.Run(() => {
				return PostUser(userData);
			});
		}

		/// <summary>
		/// Save an existing user to the store.
		/// </summary>
		/// <param name="id">The identifier of the User to save.</param>
		/// <param name="userData">The User to save to the store.</param>
		/// <returns>The resultant of the put attempt - OK or BadRequest.</returns>
		[HttpPut()]
		[System.Web.Http.Description.ResponseType(typeof(WebSafeUser))]
		[ExceptionHandler(_className, 1060, "Exception occurred while updating a user - [POST] /api/auth/users")]
		public IHttpActionResult PutUser(int id, [FromBody]WebSafeUser userData) {
			if (userData == null ||
				userData.Id != id) {
				LogProvider.Instance.Log(new LogEntry(LogLevel.Warn, DateTime.UtcNow, this.GetType().FullName, 1061,
					"Attempt to update a User with invalid or inconsistent user data."));
				return BadRequest();
			}

			if (!ModelState.IsValid) {
				LogProvider.Instance.Log(new LogEntry(LogLevel.Warn, DateTime.UtcNow, this.GetType().FullName, 1061,
					"Attempt to save a User with an invalid model state."));
				return BadRequest(ModelState);
			}

			try {
				SOLLALIO.Galileo.BLL.Security.User user = new SOLLALIO.Galileo.BLL.Security.User();
				user.LoadById(id);

				//resolve the selected user principle in Active Directory 
				using (UserPrincipal principal = AuthHelper.GetUserPrincipal(user.Username)) {
					UserSecurityHelper helper = new UserSecurityHelper(user);
					if (SecurityConfig.ForceUserPrincipalResolution) {
						helper.ApplyUserPrincipal(principal);
						user.Save();
					}
					else {
						user.Username = userData.Username;
						user.FriendlyName = userData.FriendlyName;
						user.EmailAddress = userData.EmailAddress;
						user.LastLoginDateUTC = DateTime.UtcNow;
						user.IsActive = userData.IsActive;
						user.AuthenticationProviderType = AuthenticationProviderType.ActiveDirectory;
						user.AuthenticationProviderIdentifier = principal.SamAccountName;
						user.Save();
					}
				}

				return Ok<WebSafeUser>(user.ToWebSafeUser());
			}
			catch (Exception ex) {
				LogProvider.Instance.Log(new LogEntry(LogLevel.Error, DateTime.UtcNow, this.GetType().FullName, 1062,
					"Error encountered during put of user.",
					ex));
				return BadRequest("Error saving user. Please try again later or contact your system administrator.");
			}
		}

		/// <summary>
		/// Save an existing user to the store. Executes asynchronously.
		/// </summary>
		/// <param name="id">The identifier of the User to save.</param>
		/// <param name="userData">The User to save to the store.</param>
		/// <returns>The resultant of the put attempt - OK or BadRequest.</returns>
		[HttpPut()]
		[Route("PutAsync/{id:int}")]
		[System.Web.Http.Description.ResponseType(typeof(SOLLALIO.Galileo.BLL.Security.WebSafeUser))]
		[ExceptionHandler(_className, 1060, "Exception occurred while updating a user - [POST] /api/auth/users")]
		public Task<IHttpActionResult> PutUserAsync(int id, [FromBody]WebSafeUser userData) {
			return Task.Run(() => {
				return PutUser(id, userData);
			});
		}
	}
}
