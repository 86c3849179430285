/*
 * Declares an empty internal class with no fields or methods.
 */
namespace RobotStudio.FleetManagement.Addin.ActionUI.Irc5
{
    class EventLogSupport
    {
    }
}
