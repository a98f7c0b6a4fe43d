using Newtonsoft.Json;

namespace DrateTo.TeacherStudio.Models.Json
{
    /// <summary>
    /// Exported counts per attendance kind for one student.
    /// </summary>
    public class Attendance
    {
        [JsonProperty("excuse")]
        public int excuse { get; set; }
        [JsonProperty("noexcuse")]
        public int noexcuse { get; set; }
        [JsonProperty("late")]
        public int late { get; set; }
        [JsonProperty("lateexcuse")]
        public int lateexcuse { get; set; }
        [JsonProperty("homework")]
        public int homework { get; set; }
        [JsonProperty("material")]
        public int material { get; set; }
    }
}
