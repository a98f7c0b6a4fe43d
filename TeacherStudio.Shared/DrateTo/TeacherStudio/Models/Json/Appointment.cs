using System;
using Newtonsoft.Json;

namespace DrateTo.TeacherStudio.Models.Json
{
    public class Appointment
    {
        [JsonProperty("startsat")]
        public DateTime startsat { get; set; }
        [JsonProperty("endsat")]
        public DateTime endsat { get; set; }
        [JsonProperty("descriptionshort")]
        public string descriptionshort { get; set; }
        [JsonProperty("descriptionlong")]
        public string descriptionlong { get; set; }

        /// <summary>
        /// Has no JsonProperty, so it is serialized under its own member name.
        /// </summary>
        public string preparations { get; set; }
    }
}
