using SQLite;

namespace DrateTo.TeacherStudio.Models;

/// <summary>
/// Sync records of older data models, read where a file's metadata names such a version.
/// </summary>
[Table("Course")]
public class CourseUntilDataModel10 : Course
{
}

[Table("Student")]
public class StudentUntilDataModel12 : Student
{
}

[Table("Student")]
public class StudentUntilDataModel6 : Student
{
}

[Table("GradingCriteria")]
public class GradingCriteriaUntilDataModel16 : GradingCriteria
{
}
