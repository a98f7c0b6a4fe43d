using DrateTo.ServiceInterfaces;
using DrateTo.TeacherStudio.ServiceInterfaces;

namespace DrateTo.TeacherStudio.ViewModels;

/// <summary>
/// A phone row of a student's contact details. Registered in IoC; no code or view creates it yet, so
/// it keeps the base members.
/// </summary>
public class PhoneContactInfoViewModel(IContentDialogService contentDialogService, IDataService dataService, IRequestScopeFactory requestScopeFactory, ICommandService commandService)
    : ContactInfoViewModel(contentDialogService, dataService, requestScopeFactory, commandService)
{
}
