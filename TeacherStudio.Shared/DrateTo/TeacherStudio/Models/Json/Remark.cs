using Newtonsoft.Json;

namespace DrateTo.TeacherStudio.Models.Json
{
    /// <summary>
    /// One appointment entry for a student with flags for what was noted and free text.
    /// </summary>
    public class Remark
    {
        [JsonProperty("appointment")]
        public Appointment appointment { get; set; }
        [JsonProperty("late")]
        public bool late { get; set; }
        [JsonProperty("lateexcuse")]
        public bool lateexcuse { get; set; }
        [JsonProperty("excuse")]
        public bool excuse { get; set; }
        [JsonProperty("noexcuse")]
        public bool noexcuse { get; set; }
        [JsonProperty("homework")]
        public bool homework { get; set; }
        [JsonProperty("material")]
        public bool material { get; set; }
        [JsonProperty("remarks")]
        public string remarks { get; set; }
    }
}
