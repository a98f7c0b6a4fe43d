using System.Collections.Generic;

namespace DrateTo.TeacherStudio.XamarinForms.Services
{
    /// <summary>
    /// StateProperties is never null after construction, because both constructors create an empty
    /// dictionary.
    /// </summary>
    public class PageState
    {
        public PageState()
        {
            StateProperties = new Dictionary<string, string>();
        }

        /// <summary>
        /// Chains to this() so StateProperties exists before Name and Parameter are set.
        /// </summary>
        public PageState(string name, string parameter)
            : this()
        {
            Name = name;
            Parameter = parameter;
        }

        public string Name { get; set; }

        public string Parameter { get; set; }

        public Dictionary<string, string> StateProperties { get; set; }
    }
}
