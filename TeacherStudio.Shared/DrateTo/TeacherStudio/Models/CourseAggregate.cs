namespace DrateTo.TeacherStudio.Models;

/// <summary>
/// A course with its running term.
/// </summary>
public class CourseAggregate
{
    public Course RunningCourse { get; set; }
}

public class CourseTreeAggregate
{
    public IEnumerable<CourseAggregate> RunningCourses { get; set; }
}

/// <summary>
/// The grading tree of a course, as the grading data service builds it.
/// </summary>
public class CourseGradingTreeAggregate
{
    public Course Course { get; set; }

    /// <summary>
    /// The whole tree, parents before their children, each with its Level.
    /// </summary>
    public List<GradingCriteria> GradingCriterias { get; set; }
}
