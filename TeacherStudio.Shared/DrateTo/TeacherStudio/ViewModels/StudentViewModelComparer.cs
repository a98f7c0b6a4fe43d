using DrateTo.TeacherStudio.Models;

namespace DrateTo.TeacherStudio.ViewModels;

/// <summary>
/// Orders student view models as StudentComparer orders their students.
/// </summary>
public class StudentViewModelComparer(bool sortByFirstName, bool sortByIdFirst, int genderSortingStrategy) : IComparer<StudentViewModel>
{
    public int Compare(StudentViewModel? x, StudentViewModel? y) =>
        StudentHelper.Compare(x?.Student, y?.Student, sortByFirstName, sortByIdFirst, (GenderSortingStrategy)genderSortingStrategy);
}
