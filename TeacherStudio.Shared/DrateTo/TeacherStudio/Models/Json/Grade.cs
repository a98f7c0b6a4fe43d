using Newtonsoft.Json;

namespace DrateTo.TeacherStudio.Models.Json
{
    /// <summary>
    /// One exported grade: the criterion title and the grade as display text.
    /// </summary>
    public class Grade
    {
        [JsonProperty("title")]
        public string title { get; set; }
        [JsonProperty("grade")]
        public string grade { get; set; }
    }
}
