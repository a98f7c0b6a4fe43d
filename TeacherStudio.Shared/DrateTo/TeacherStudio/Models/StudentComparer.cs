using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

namespace DrateTo.TeacherStudio.Models;
/// <summary>
/// Orders students through StudentHelper.Compare using the options fixed at construction, so one
/// instance always gives the same ordering.
/// </summary>
public class StudentComparer : IComparer<Student>
{
    private bool _sortByFirstName;
    private bool _sortByIdFirst;
    private GenderSortingStrategy _genderSortingStrategy;

    public StudentComparer(bool sortByFirstName, bool sortByIdFirst, GenderSortingStrategy genderSortingStrategy)
    {
        this._sortByFirstName = sortByFirstName;
        this._sortByIdFirst = sortByIdFirst;
        this._genderSortingStrategy = genderSortingStrategy;
    }
    public int Compare(Student? x, Student? y)
    {
        return StudentHelper.Compare(x, y, _sortByFirstName, _sortByIdFirst, _genderSortingStrategy);
    }
}
