/*
 * Enumerates securable component kinds; Application is the only member, value 0.
 */
namespace SOLLALIO.Galileo.BLL.Security
{
    public enum SecurableComponentType
    {
        Application
    }
}
