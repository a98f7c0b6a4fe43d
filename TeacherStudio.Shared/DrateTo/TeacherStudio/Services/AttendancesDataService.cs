using System.Collections.Generic;
using System.Linq;
using DrateTo.TeacherStudio.Models;
using DrateTo.TeacherStudio.ServiceInterfaces;

namespace DrateTo.TeacherStudio.Services
{
    /// <summary>
    /// Builds per-course, per-student attendance summaries from the data service and memoizes them
    /// until Invalidate is called.
    /// </summary>
    public class AttendancesDataService : IAttendancesDataService
    {
        //================
        // Services
        //================
        private readonly IDataService _dataService;
        private readonly DrateTo.ServiceInterfaces.IPlatformService _platformService;


        //===============
        // Private Vars
        //===============
        private List<RemarkStatusIcon> _remarkStatusIcons;
        /// <summary>
        /// Lazily built and shared with callers; Invalidate clears the list in place, so callers
        /// holding it see it emptied.
        /// </summary>
        private List<RemarkStatus> _remarkStatuus;
        /// <summary>
        /// Keyed by course id and student id; see the cache key helpers for how a null course is
        /// keyed.
        /// </summary>
        private Dictionary<string, StudentAttendanceSumAggregate> _cachedStudentAttendanceSumAggregates = new Dictionary<string, StudentAttendanceSumAggregate>();
        private Dictionary<string, StudentLessonsAggregate> _cachedStudentLessonsAggregates = new Dictionary<string, StudentLessonsAggregate>();


        //===============
        // Constructors
        //===============
        public AttendancesDataService(IDataService dataService, DrateTo.ServiceInterfaces.IPlatformService platformService)
        {
            _dataService = dataService;
            _platformService = platformService;
        }


        //=================
        // Private methods
        //=================

        private string GetStudentAttendanceSumAggregatesCacheKey(Course course, Student student)
        {
            // A null course yields a key like "_42", so all course-less lookups for a student
            // share one entry. The student must not be null.
            return course?.id + "_" + student.id;
        }

        private string GetStudentLessonsAggregateCacheKey(Course course, Student student)
        {
            return course?.id + "_" + student.id;
        }


        //===================
        // Interface methods
        //===================

        public List<RemarkStatus> GetVisibleRemarkStatuus()
        {
            // Built once from the data service, keeping only statuses shown in attendance, sorted
            // by title; stays stale until invalidated.
            if (_remarkStatuus == null)
            {
                _remarkStatuus = _dataService.GetRemarkStatuus().Where(remarkStatus => remarkStatus.showInAttendance == true).OrderBy(remarkStatus => remarkStatus.title).ToList();
            }
            return _remarkStatuus;
        }

        public List<StudentLessonAggregate> GetStudentLessonAggregates(Course course, Appointment appointment)
        {
            List<StudentLessonAggregate> result = new List<StudentLessonAggregate>();
            List<Student> students = _dataService.GetStudents(course);
            foreach (Student student in students)
            {
                // Passing true to the data service for each student; the attendance may still be
                // null, which is why the remark is read with "?.".
                Attendance attendance = _dataService.GetAttendance(course, student, appointment, true);
                List<RemarkStatus> remarkStatuus = _dataService.GetRemarkStatuses(attendance);
                StudentLessonAggregate lesson = new StudentLessonAggregate
                {
                    Student = student,
                    Appointment = appointment,
                    Attendance = attendance,
                    Remarks = attendance?.remark,
                    RemarkStatuus = remarkStatuus
                };
                result.Add(lesson);
            }
            return result;
        }

        public void Invalidate()
        {
            _cachedStudentLessonsAggregates.Clear();
            _cachedStudentAttendanceSumAggregates.Clear();
            // Clearing before nulling also empties any list a caller still holds from
            // GetVisibleRemarkStatuus.
            _remarkStatuus?.Clear();
            _remarkStatuus = null;
            _remarkStatusIcons?.Clear();
            _remarkStatusIcons = null;
        }

        /// <summary>
        /// Returns cached results without re-reading data, so callers must call Invalidate after
        /// edits to see changes.
        /// </summary>
        public StudentLessonsAggregate GetNoteworthyStudentLessonsAggregate(Course course, Student student)
        {
            string studentLessonsAggregateCacheKey = GetStudentLessonsAggregateCacheKey(course, student);
            StudentLessonsAggregate cachedValue;
            if (_cachedStudentLessonsAggregates.TryGetValue(studentLessonsAggregateCacheKey, out cachedValue))
            {
                return cachedValue;
            }

            StudentLessonsAggregate studentLessonsAggregate = new StudentLessonsAggregate
            {
                Course = course,
                Student = student
            };
            // With a null course the aggregate has no lessons, and that empty result is still
            // cached.
            if (course != null)
            {
                List<Attendance> noteworthyAttendances = _dataService.GetAttendancesWithRelevantInfo(course, student);
                foreach (Attendance attendance in noteworthyAttendances)
                {
                    Appointment appointment = _dataService.GetAppointment(attendance);
                    List<RemarkStatus> remarkStatuus = _dataService.GetRemarkStatuses(attendance);
                    StudentLessonAggregate lesson = new StudentLessonAggregate()
                    {
                        Student = student,
                        Attendance = attendance,
                        Appointment = appointment,
                        RemarkStatuus = remarkStatuus,
                    };
                    lesson.Remarks = attendance.remark;
                    // Statuses without an icon are shown as text appended to the remark. For
                    // example, the remark "late" with text statuses A and B gives "late | A | B".
                    List<RemarkStatus> remarkStatusesThatHaveOnlyText = remarkStatuus.Where(remarkStatus => !remarkStatus.HasIcon).ToList();
                    // The separator is added only when both the remark and some text statuses
                    // exist, so there is never a leading or dangling " | ".
                    if (!string.IsNullOrEmpty(lesson.Remarks) && remarkStatusesThatHaveOnlyText.Count > 0)
                    {
                        lesson.Remarks += " | ";
                    }
                    for (int i = 0; i < remarkStatusesThatHaveOnlyText.Count; i++)
                    {
                        RemarkStatus remarkStatus = remarkStatusesThatHaveOnlyText[i];
                        lesson.Remarks += remarkStatus.title;
                        if (i < remarkStatusesThatHaveOnlyText.Count - 1)
                        {
                            lesson.Remarks += " | ";
                        }
                    }
                    studentLessonsAggregate.Lessons.Add(lesson);
                }
                // Sorts by appointment time; a null appointment from the data service would throw
                // here.
                studentLessonsAggregate.Lessons = studentLessonsAggregate.Lessons.OrderBy(lesson => lesson.Appointment.FirstDayWithTime).ToList();
            }
            // Add rather than the indexer; the TryGetValue check above keeps keys unique in
            // single-threaded use.
            _cachedStudentLessonsAggregates.Add(studentLessonsAggregateCacheKey, studentLessonsAggregate);
            return studentLessonsAggregate;
        }

        public string GetRemarkStatusIcon(RemarkStatus remarkStatus)
        {
            // SingleOrDefault throws if two icons share an Id, so icon Ids must stay unique; an
            // unknown or null id gives null.
            return GetIcons().SingleOrDefault(icon => icon.Id == remarkStatus.icon)?.Icon;
        }

        public StudentAttendanceSumAggregate GetStudentAttendanceSumAggregate(Course course, StudentCourseAggregate studentCourse)
        {
            Student student = studentCourse.Student;
            string studentAttendanceSumAggregatesCacheKey = GetStudentAttendanceSumAggregatesCacheKey(course, student);
            StudentAttendanceSumAggregate cachedValue;
            if (_cachedStudentAttendanceSumAggregates.TryGetValue(studentAttendanceSumAggregatesCacheKey, out cachedValue))
            {
                return cachedValue;
            }
            // A null course still gets a cached, all-empty aggregate, so repeated calls without a
            // course skip the data service.
            if (course != null)
            {
                List<Attendance> attendances = _dataService.GetAttendances(course, student, false).ToList();
                StudentAttendanceSumAggregate sumAggregate = new StudentAttendanceSumAggregate
                {
                    Course = course,
                    Student = student,
                    MissingCount = _dataService.GetMissingCount(attendances),
                    LateCount = _dataService.GetLateCount(attendances),
                    LateExcusedCount = _dataService.GetLateExcusedCount(attendances),
                    NoHomeworkCount = _dataService.GetNoHomeworkCount(attendances),
                    MissingWithExcuseCount = _dataService.GetMissingWithExcuseCount(attendances),
                    MissingNoExcuseCount = _dataService.GetMissingNoExcuseCount(attendances),
                    NoMaterialCount = _dataService.GetNoMaterialCount(attendances)
                };

                // Uses every remark status, not only the visible ones, so each status gets a sum,
                // including zero.
                IList<RemarkStatus> remarkStatuus = _dataService.GetRemarkStatuus();
                CourseMembership courseMembership = _dataService.GetCourseMembership(course, student);
                foreach (RemarkStatus remarkStatus in remarkStatuus)
                {
                    int sum = _dataService.GetAttendanceRemarksSum(student, courseMembership, remarkStatus);
                    StudentRemarkStatusAggregate studentRemarkStatusAggregate = new StudentRemarkStatusAggregate
                    {
                        RemarkStatus = remarkStatus,
                        HasIcon = !string.IsNullOrEmpty(remarkStatus.icon),
                        Icon = this.GetRemarkStatusIcon(remarkStatus),
                        Sum = sum
                    };
                    sumAggregate.RemarksStatuus.Add(studentRemarkStatusAggregate);
                }

                _cachedStudentAttendanceSumAggregates.Add(studentAttendanceSumAggregatesCacheKey, sumAggregate);
                return sumAggregate;
            }
            else
            {
                StudentAttendanceSumAggregate nullSumAggregate = new StudentAttendanceSumAggregate
                {
                    Course = course, // null
                    Student = student
                };
                _cachedStudentAttendanceSumAggregates.Add(studentAttendanceSumAggregatesCacheKey, nullSumAggregate);
                return nullSumAggregate;
            }
        }

        /// <summary>
        /// Maps an icon id to a glyph character; unknown ids give an empty string.
        /// </summary>
        public string GetRemarkStatusIconText(string remarkStatusId)
        {
            switch (remarkStatusId)
            {
                case "star": return "\ue1ce";
                case "check": return "\ue081";
                case "plus": return "\ue109";
                case "minus": return "\ue108";
                case "plusminus": return "\ue94e";
                case "question": return "\ue11b";
                case "exclamation": return "\ue171";
                case "smiley": return "\ue170";
                case "marker": return "\ue193";
                case "like": return "\ue19f";
                case "unlike": return "\ue19e";
                case "likeunlike": return "\ue19d";
                case "persongo": return "\ue805";
                case "info": return "\ue783";
                case "warning": return "\ue7ba";
                case "talking": return "\ueFA9";
                case "cellphone": return "\ue8ea";
                case "sport": return "\ue916";
                case "music": return "\ue189";
                case "art": return "\ue2b1";
                default: return string.Empty;
            }
        }
        
        /// <summary>
        /// The "info" id has a glyph above but no entry here, so GetRemarkStatusIcon returns null
        /// for it.
        /// </summary>
        public List<RemarkStatusIcon> GetIcons()
        {
            if (_remarkStatusIcons == null)
            {
                _remarkStatusIcons = new List<RemarkStatusIcon> {
                    new RemarkStatusIcon {
                        Id = "star",
                        Icon = GetRemarkStatusIconText("star")
                    },
                    new RemarkStatusIcon {
                        Id = "check",
                        Icon = GetRemarkStatusIconText("check")
                    },
                    new RemarkStatusIcon {
                        Id = "plus",
                        Icon = GetRemarkStatusIconText("plus")
                    },
                    new RemarkStatusIcon {
                        Id = "minus",
                        Icon = GetRemarkStatusIconText("minus")
                    },
                   new RemarkStatusIcon {
                        Id = "plusminus",
                        Icon = GetRemarkStatusIconText("plusminus")
                    },
                    new RemarkStatusIcon {
                        Id = "question",
                        Icon = GetRemarkStatusIconText("question")
                    },
                    new RemarkStatusIcon {
                        Id = "exclamation",
                        Icon = GetRemarkStatusIconText("exclamation")
                    },
                    new RemarkStatusIcon {
                        Id = "smiley",
                        Icon = GetRemarkStatusIconText("smiley")
                    },
                   new RemarkStatusIcon {
                        Id = "marker",
                        Icon = GetRemarkStatusIconText("marker")
                    },
                   new RemarkStatusIcon {
                        Id = "like",
                        Icon = GetRemarkStatusIconText("like")
                    },
                   new RemarkStatusIcon {
                        Id = "unlike",
                        Icon = GetRemarkStatusIconText("unlike")
                    },
                  new RemarkStatusIcon {
                        Id = "likeunlike",
                        Icon = GetRemarkStatusIconText("likeunlike")
                    },
                  new RemarkStatusIcon {
                        Id = "persongo",
                        Icon = GetRemarkStatusIconText("persongo")
                    },
                  new RemarkStatusIcon {
                        Id = "warning",
                        Icon = GetRemarkStatusIconText("warning")
                    },
                   new RemarkStatusIcon {
                        Id = "talking",
                        Icon = GetRemarkStatusIconText("talking")
                    },
                  new RemarkStatusIcon {
                        Id = "cellphone",
                        Icon = GetRemarkStatusIconText("cellphone")
                    },
                   new RemarkStatusIcon {
                        Id = "sport",
                        Icon = GetRemarkStatusIconText("sport")
                    },
                   new RemarkStatusIcon {
                        Id = "music",
                        Icon = GetRemarkStatusIconText("music")
                    },
                   new RemarkStatusIcon {
                        Id = "art",
                        Icon = GetRemarkStatusIconText("art")
                    }
                };
            }
            return _remarkStatusIcons;
        }

        /// <summary>
        /// Resets only the visible-status cache; the summary caches stay until Invalidate.
        /// </summary>
        public void InvalidateVisibleRemarkStatuus()
        {
            _remarkStatuus?.Clear();
            _remarkStatuus = null;
        }
    }
}
