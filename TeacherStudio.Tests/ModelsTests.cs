using DrateTo.TeacherStudio.Models;
using Xunit;

namespace TeacherStudio.Tests;

public class ModelsTests
{
    /// <summary>
    /// Gender is stored as its int value.
    /// </summary>
    static Student S(string first, string last, Gender gender = Gender.Undefined, string studentId = null) =>
        new Student { firstName = first, lastName = last, gender = (int)gender, studentId = studentId };

    static string Names(IEnumerable<Student> students) => string.Join(",", students.Select(s => s.firstName + " " + s.lastName));

    [Fact]
    public void StudentHelper_SortsByChosenNameThenTheOther()
    {
        var students = new[] { S("Bea", "Ziegler"), S("Anna", "Meyer"), S("Ann", "Schulz"), S("Carl", "Meyer") };

        // Sorted by last name, with the first name breaking ties: Anna before Carl Meyer.
        Assert.Equal("Anna Meyer,Carl Meyer,Ann Schulz,Bea Ziegler",
            Names(StudentHelper.GetSortedStudents(students, false, false, GenderSortingStrategy.Ignore)));
        // "Ann" is contained in "Anna" and is padded, so Ann comes first.
        Assert.Equal("Ann Schulz,Anna Meyer,Bea Ziegler,Carl Meyer",
            Names(StudentHelper.GetSortedStudents(students, true, false, GenderSortingStrategy.Ignore)));
    }

    [Fact]
    public void StudentComparer_GenderAndIdComeBeforeNames()
    {
        var students = new[] { S("Al", "A", Gender.Male, "2"), S("Bo", "B", Gender.Female, "3"), S("Cy", "C", Gender.Female, "1") };

        // The second flag orders by studentId within a gender: Cy (id 1) comes before Bo (id 3).
        Assert.Equal("Cy C,Bo B,Al A", Names(students.OrderBy(s => s, new StudentComparer(false, true, GenderSortingStrategy.FemaleFirst))));
        Assert.Equal("Al A,Bo B,Cy C", Names(students.OrderBy(s => s, new StudentComparer(false, false, GenderSortingStrategy.MaleFirst))));
        // With gender ignored, the ids 1, 2 and 3 alone give the order.
        Assert.Equal("Cy C,Al A,Bo B", Names(students.OrderBy(s => s, new StudentComparer(false, true, GenderSortingStrategy.Ignore))));
    }
}
