using CommunityToolkit.Mvvm.Messaging;
using DrateTo.TeacherStudio.Models;

namespace DrateTo.TeacherStudio.ViewModels;

/// <summary>
/// The detail pane of the students master detail for one student.
/// </summary>
public class StudentDetailViewModel : DetailViewModel
{
    private readonly IRequestScopeFactory _requestScopeFactory;

    public StudentDetailViewModel(IRequestScopeFactory requestScopeFactory)
    {
        _requestScopeFactory = requestScopeFactory;
    }

    public void Init(IMasterDetail masterDetail, StudentCourseAggregate studentCourse)
    {
        Init(masterDetail);
        Header = _requestScopeFactory.CreateStudentDetailHeader(studentCourse);
        // The master detail sends this when its course filter points to another of the student's courses.
        Messenger.Register<StudentDetailSelectedCourseChangedMessage>(this, (r, m) => Header.SelectCourse(m.Course));
    }

    public StudentDetailHeaderViewModel Header { get; private set; }
}
