using System.Collections.Generic;
using Newtonsoft.Json;

namespace DrateTo.TeacherStudio.Models.Json
{
    public class Student
    {
        /// <summary>
        /// Attendance, grades and remarks start filled, so callers can add to them without null
        /// checks.
        /// </summary>
        public Student()
        {
            attendances = new Attendance();
            grades = new List<Grade>();
            remarks = new List<Remark>();
        }
        [JsonProperty("name")]
        public string name { get; set; }
        [JsonProperty("attendances")]
        public Attendance attendances { get; set; }
        [JsonProperty("grades")]
        public List<Grade> grades { get; set; }
        [JsonProperty("remarks")]
        public List<Remark> remarks { get; set; }

        /// <summary>
        /// Left null unless set.
        /// </summary>
        [JsonProperty("picture")]
        public string picture { get; set; }
    }
}
