using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using DrateTo.TeacherStudio.Localization;

namespace DrateTo.TeacherStudio.Models;

public static class StudentHelper
{
    static StringComparer _stringComparer = StringComparer.CurrentCultureIgnoreCase;

    public static IEnumerable<Student> GetSortedStudents(IEnumerable<Student> students, bool sortByFirstName, bool sortByIdFirst, GenderSortingStrategy genderSortingStrategy)
    {
        // OrderBy is a stable sort, so students the comparer calls equal keep their input order.
        return students.OrderBy((Student student) => { return student; }, new StudentComparer(sortByFirstName, sortByIdFirst, genderSortingStrategy));
    }

    /// <summary>
    /// Order of keys: gender (unless ignored), then studentId if requested, then the chosen name
    /// followed by the other one.
    /// </summary>
    public static int Compare(Student? x, Student? y, bool sortByFirstName, bool sortByIdFirst, GenderSortingStrategy genderSortingStrategy)
    {
        // Gender sorting first
        int result = 0;
        int idResult = 0;

        switch (genderSortingStrategy)
        {
            case GenderSortingStrategy.Ignore:
                result = 0;
                break;
            case GenderSortingStrategy.FemaleFirst:
                // Compares the enum values, so FemaleFirst puts Undefined (0) before Female (1)
                // before Male (2); MaleFirst reverses all three.
                result = x.gender.CompareTo(y.gender);
                break;
            case GenderSortingStrategy.MaleFirst:
                result = y.gender.CompareTo(x.gender);
                break;
            default:
                result = 0;
                break;
        }
        
        if (result == 0)
        {
            // StudentId sorting
            if (sortByIdFirst)
            {
                // A null studentId counts as an empty string and sorts before any set id; this is
                // an ordinal-or-culture comparison of string, not the case-insensitive comparer.
                idResult = (x.studentId ?? string.Empty).CompareTo(y.studentId ?? string.Empty);
            }

            if (idResult == 0)
            {
                if (sortByFirstName)
                {
                    //Sort by FirstName, but if one is contained within the other, put it first
                    if (x.firstName.Contains(y.firstName)){
                        string appendedString1 = x.firstName;
                        string appendedString2 = y.firstName;
                       // Example: "Ann" vs "Anna" pads "Ann" to "Ann " so "Ann "+last is compared
                       // with "Anna"+last.
                       for (int i = 0; i < x.firstName.Length-y.firstName.Length;i++)
                        {
                            appendedString2 += " ";
                        }
                        return _stringComparer.Compare(appendedString1 + x.lastName, appendedString2 + y.lastName);
                    }
                    else if (y.firstName.Contains(x.firstName))
                    {
                        string appendedString1 = x.firstName;
                        string appendedString2 = y.firstName;
                        for (int i = 0; i < y.firstName.Length - x.firstName.Length; i++)
                        {
                            appendedString1 += " ";
                        }
                        return _stringComparer.Compare(appendedString1 + x.lastName, appendedString2 + y.lastName);
                    }
                    else
                    {
                        // With no containment the two names are joined directly with no separator.
                        return _stringComparer.Compare(x.firstName + x.lastName, y.firstName + y.lastName);
                    }
                }
                else
                {
                    //Sort by LastName, but if one is contained within the other, put it first
                    if (x.lastName.Contains(y.lastName))
                    {
                        string appendedString1 = x.lastName;
                        string appendedString2 = y.lastName;
                        for (int i = 0; i < x.lastName.Length - y.lastName.Length; i++)
                        {
                            appendedString2 += " ";
                        }
                        return _stringComparer.Compare(appendedString1+x.firstName, appendedString2+y.firstName);
                    }
                    else if (y.lastName.Contains(x.lastName))
                    {
                        string appendedString1 = x.lastName;
                        string appendedString2 = y.lastName;
                        for (int i = 0; i < y.lastName.Length - x.lastName.Length; i++)
                        {
                            appendedString1 += " ";
                        }
                        return _stringComparer.Compare(appendedString1 + x.firstName, appendedString2 + y.firstName);
                    }
                    else
                    {
                        return _stringComparer.Compare(x.lastName + x.firstName, y.lastName + y.firstName);
                    }
                }
            } else {
                return idResult;
            }
        } else {
            return result;
        }
    }
}
