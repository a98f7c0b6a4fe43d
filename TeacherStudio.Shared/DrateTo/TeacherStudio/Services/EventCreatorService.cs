using System;
using DrateTo.ServiceInterfaces;
using DrateTo.TeacherStudio.Licensing;
using DrateTo.TeacherStudio.Models;
using DrateTo.TeacherStudio.ServiceInterfaces;
using Newtonsoft.Json;

namespace DrateTo.TeacherStudio.Services
{
    /// <summary>
    ///     This service serves the creation of event objects
    /// </summary>
    public class EventCreatorService : IEventCreatorService
    {
        /// <summary>
        ///     Creates a event object and sets the necessary properties
        /// </summary>
        public Event CreateEvent(CommandEvent commandEvent)
        {
            var result = new Event
            {
                guid = Guid.NewGuid().ToString(),
                type = commandEvent.GetType().FullName,
                content = JsonConvert.SerializeObject(commandEvent),
                createdAt = DateTime.UtcNow
            };

            // The hash is computed after guid, type, content and createdAt are set, since all four
            // go into it.
            result.hash = GetHash(result);

            return result;
        }

        private string GetHash(Event @event)
        {
            // createdAt is formatted with the current culture's default DateTime format, so the
            // same event can hash differently under another culture.
            return HashHelper.GetMD5Hash($"{@event.guid}{@event.type}{@event.content}{@event.createdAt}");
        }

        public bool IsEvent(Event @event, out CommandEvent content)
        {
            // The type name is resolved only within the TeacherStudio.Shared assembly; Type.GetType
            // returns null when it is not found there.
            var type = Type.GetType($"{@event.type}, TeacherStudio.Shared");

            if (type != null && type.IsSubclassOf(typeof(CommandEvent)))
            {
                content = JsonConvert.DeserializeObject(@event.content, type) as CommandEvent;
                return true;
            }

            content = null;
            return false;
        }
    }
}
