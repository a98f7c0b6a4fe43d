// Namespaces that CourseViewModel.cs, CourseViewModelBase.cs and CourseViewModels.cs import but
// from which they use no type; declared here so those using directives resolve.

namespace DrateTo.TeacherStudio.Helpers { }

namespace TeacherStudio.ServiceInterfaces2 { }

namespace ServiceInterfaces { }

namespace DrateTo.TeacherStudio.ViewModels.Exchange { }
