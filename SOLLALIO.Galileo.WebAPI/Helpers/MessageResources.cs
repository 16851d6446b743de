/*
 * Holds the fixed message texts used for logging and error reporting. Entries containing {0} are
 * String.Format templates; the others are used as they are.
 */
namespace SOLLALIO.Galileo.WebAPI.Helpers
{
    /// <summary>
    /// Constant values used to format logging messages.
    /// </summary>
    public class MessageResources
    {
        public const string ConfigurationPropertyNotFound = "Error retrieving property {0} from application or web configuration.";

        /// <summary>
        /// For example, String.Format(DefaultError, "login") gives "Error encountered during
        /// login."
        /// </summary>
        public const string DefaultError = "Error encountered during {0}.";

        /// <summary>
        /// Begins with a space so it can be appended straight after another message, such as a
        /// formatted DefaultError.
        /// </summary>
        public const string DefaultTryAgainLater = " Please try again later or contact your system administrator.";

        public const string SecurityDefaultRoleMissing =
            "Attempt to update user component role permissions without providing a default role assignment.";

        public const string SecurityMissingUsername =
            "Attempt to register a new user without providing a username or where the identifier has been set.";

        public const string SecurityRegisterUsernameExists =
            "Attempt to register a new user with an existing users username.";

        public const string SecurityUnauthorizedMessage =
            "User does not have sufficient privilege to perform that task.";

        public const string SecurityUserAlreadyExists = "Invalid user specified or the user already exists.";

        public const string SecurityUserNotFound = "The specified user could not be found.";

    }
}
