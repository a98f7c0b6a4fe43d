using Newtonsoft.Json;

namespace DrateTo.TeacherStudio.Models.Json
{
    /// <summary>
    /// Export display settings; showPrintButton defaults to false.
    /// </summary>
    public class Options
    {
        public Options()
        {
            
        }

        [JsonProperty("showPrintButton")]
        public bool showPrintButton { get; set; }
    }
}
