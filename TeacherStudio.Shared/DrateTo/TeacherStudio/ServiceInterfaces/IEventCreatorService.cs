using DrateTo.TeacherStudio.Models;

namespace DrateTo.TeacherStudio.ServiceInterfaces;

public interface IEventCreatorService
{
    /// <summary>
    /// CommandService.Send wraps every V1 command with this before it hands the result to AddEvent.
    /// </summary>
    Event CreateEvent(CommandEvent commandEvent);
    bool IsEvent(Event @event, out CommandEvent content);
}
