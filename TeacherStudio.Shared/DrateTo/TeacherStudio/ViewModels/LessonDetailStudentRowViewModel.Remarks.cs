namespace DrateTo.TeacherStudio.ViewModels;

public partial class LessonDetailStudentRowViewModel
{
    public CourseAppointmentAttendancesViewModel Attendances { get; set; }

    /// <summary>
    /// The student's remark in this lesson; a change is written at once.
    /// </summary>
    public string Remark
    {
        get => Lesson.Attendance?.remark;
        set
        {
            if (Remark != value)
                Attendances.ChangeRemark(this, value);
        }
    }
}
