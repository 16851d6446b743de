/*
 * Fixed message texts for security failures: unauthorized actions, user lookup and registration
 * problems, identity and username errors, and disabled automatic user creation. Because they are
 * const, each string is compiled directly into every place in this assembly that uses it, and
 * internal keeps them visible only inside it.
 */
namespace SOLLALIO.Galileo.BLL.Security
{
    internal static class SecurityMessages
    {
        public const string SecurityAutoUserCreationIsDisabled = "System is not configured to enable automatic user creation.";
        public const string SecurityDefaultRoleMissing = "Attempt to update user component role permissions without providing a default role assignment.";
        public const string SecurityIdentityError = "Specified identity is not valid or does not adequetely describe a user.";
        public const string SecurityMissingUsername = "Attempt to register a new user without providing a username or where the identifier has been set.";
        public const string SecurityRegisterUsernameExists = "Attempt to register a new user with an existing users username.";
        public const string SecurityUnauthorizedMessage = "User does not have sufficient privilege to perform that task.";
        public const string SecurityUserAlreadyExists = "Invalid user specified or the user already exists.";
        public const string SecurityUsernameError = "Could not determine appropriate username for current user.";
        public const string SecurityUserNotFound = "The specified user could not be found.";
    }
}
