// Namespaces that CourseDetailStudentsPerformanceView.axaml.cs imports but from which it uses no
// type; declared here so those using directives resolve.

namespace DrateTo.Enums { }

namespace DrateTo.Helpers { }
