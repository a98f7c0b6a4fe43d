using System.Collections.Generic;
using Newtonsoft.Json;

namespace DrateTo.TeacherStudio.Models.Json
{
    public class Course
    {
        /// <summary>
        /// Lists start empty rather than null, so an exported course always writes arrays.
        /// </summary>
        public Course()
        {
            students = new List<Student>();
            appointments = new List<Appointment>();
        }
        [JsonProperty("title")]
        public string title { get; set; }
        [JsonProperty("students")]
        public List<Student> students { get; set; }
        [JsonProperty("appointments")]
        public List<Appointment> appointments { get; set; }
    }
}
