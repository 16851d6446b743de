/*
 * Names the authentication provider kinds; None is the zero default.
 */
namespace SOLLALIO.Galileo.BLL.Security
{
    public enum AuthenticationProviderType
    {
        None = 0,
        ActiveDirectory = 1
    }
}
