using System;
using System.Collections.Generic;
using System.Linq;
using DrateTo.TeacherStudio.Models;
using DrateTo.TeacherStudio.Models.Factories;
using Microsoft.Extensions.DependencyInjection;
using SQLite;
using Microsoft.Extensions;
using DrateTo.TeacherStudio.ServiceInterfaces;
using System.Security.Cryptography;
using Refit;
using System.Runtime.CompilerServices;
using DrateTo.TeacherStudio.Localization;
using System.Net.Http.Json;
using System.Net.Http.Headers;
using WebDav;
using DrateTo.TeacherStudio.ViewModels;

namespace DrateTo.TeacherStudio.Services
{
public partial class DataService : IDataService
{
		/// <summary>
		/// Deletes every contact of the student one at a time. Get throws if the student id does
		/// not exist.
		/// </summary>
		void DeleteContacts(int studentId)
		{
			var student = _connection.Get<Student>(studentId);
			var contacts = GetContacts(student);
			foreach (var contact in contacts)
			{
				DeleteObject(contact);
			}
		}

		void DeleteContact(int contactId)
		{
			var contact = _connection.Get<Contact>(contactId);

			DeleteObject(contact);
		}

        void UpdateLessonPreparations(int appointmentId, string preparations)
        {
            Appointment appointment = _connection.Get<Appointment>(appointmentId);
            appointment.preparations = preparations;
            UpdateObject(appointment);
        }

        void ChangeLessonPlan(int appointmentId, string topic, string description, string oneNotePage)
        {
            Appointment appointment = _connection.Get<Appointment>(appointmentId);
            appointment.descriptionShort = topic;
            appointment.descriptionLong = description;
            appointment.oneNotePage = oneNotePage;
            UpdateObject(appointment);
        }

         /// <summary>
         /// Gets or creates the grading record for each chosen student and returns it together with
         /// the attendance and appointment. Ids that match no stored student are dropped without
         /// notice, so the result can be shorter than studentIds.
         /// </summary>
         List<PrepareBatchGradeStudent> PrepareBatchGrading(int courseId, int gradingCriteriaId, List<int> studentIds)
        {
            List<PrepareBatchGradeStudent> result = new List<PrepareBatchGradeStudent>();

            Course course = _connection.Get<Course>(courseId);
            GradingCriteria gradingCriteria = _connection.Get<GradingCriteria>(gradingCriteriaId);
            var allStudents = _connection.Table<Student>().Where(s => studentIds.Contains(s.id)).ToList();
            foreach (Student student in allStudents)
            {
                DecryptStudent(GetEncryptionState(), student);
                // Starts as null, so CreateGradingRecordOnDemand is always asked to supply the
                // record and reports in Item2 whether it made a new one.
                GradingRecord gradingRecord = null;
                Appointment appointment = GetAppointment(course, student, gradingCriteria);
                Attendance attendance = null; 
                if (appointment != null)
                {
                    attendance = GetAttendance(course, student, appointment);
                }
                CourseMembership courseMembership = GetCourseMembership(course, student);
                var recordResult = CreateGradingRecordOnDemand(gradingCriteria, gradingRecord, courseMembership, attendance, appointment);
                gradingRecord = recordResult.Item1;
                // Only a newly created record is imported; an existing one is passed on unchanged.
                if(recordResult.Item2)
                {
                    Import(gradingRecord);
                }

                // The membership is read again after the possible import instead of reusing
                // courseMembership.
                CourseMembership nextMembership = GetCourseMembership(course, student);
                result.Add(new PrepareBatchGradeStudent(student, attendance, appointment, gradingCriteria, gradingRecord, nextMembership));
            }

            return result;
        }

        /// <summary>
        /// With no importCourseId, the course gets the default grading tree. With one, students and
        /// the grading tree can be copied from that course one by one, and the default tree is used
        /// when the tree is not copied.
        /// </summary>
        Course AddCourse(string title, string color, int? importCourseId, GradingSystemEnum gradingSystemEnum, bool importStudents, bool importGradingTree)
        {
            Course course = new Course()
            {
                title = title,
                courseColor = color
            };       
            // The course is inserted first so that course.id is set before any membership or
            // grading criteria points to it.
            InsertObject(course); 
            if (importCourseId.HasValue == false)
            {
                CreateDefaultGradingTree(course, gradingSystemEnum);
            }
            else
            {
                if (importStudents)
                {
                    List<Student> students = GetStudents(importCourseId.Value);
                    foreach (var student in students)
                    {
                        AddStudentToCourse(course.id, student.id);
                    }
                }
                if (importGradingTree)
                {
                    Course importCourse = GetCourse(importCourseId.Value);
                    CopyGradingTree(importCourse, course);
                    CopyGradingKeys(importCourse, course);
                }
                else
                {
                    CreateDefaultGradingTree(course, gradingSystemEnum);
                }
            }

            return course;
        }

        /// <summary>
        /// Builds this default tree under a root that takes the final score. Participation holds
        /// tests, homework, oral participation and presentations, and written exams sit beside
        /// participation. Each parent is inserted before its children so that its id exists for
        /// their foreign key.
        /// </summary>
        void CreateDefaultGradingTree(Course course, GradingSystemEnum gradingSystemEnum)
        {
            string gradingSystemFk = gradingSystemEnum.GetDBId();
            var finalScoreCriteria = _modelFactory.CreateRootGradingCriteria(course.id, gradingSystemFk);
            finalScoreCriteria.title = Resources.FinalScore;
            InsertObject(finalScoreCriteria);
            var participation = _modelFactory.CreateChildGradingCriteria(gradingSystemFk, finalScoreCriteria.id, true);
            participation.title = Resources.Participation;
            InsertObject(participation);
            var tests = _modelFactory.CreateChildGradingCriteria(gradingSystemFk, participation.id, true);
            tests.title = Resources.Tests;
            InsertObject(tests);
            var homeWork = _modelFactory.CreateChildGradingCriteria(gradingSystemFk, participation.id, true);
            homeWork.title = Resources.Homework;
            InsertObject(homeWork);
            var oralParticipation = _modelFactory.CreateChildGradingCriteria(gradingSystemFk, participation.id, true);
            oralParticipation.title = Resources.OralParticipation;
            InsertObject(oralParticipation);
            var presentions = _modelFactory.CreateChildGradingCriteria(gradingSystemFk, participation.id, true);
            presentions.title = Resources.Presentations;
            InsertObject(presentions);
            var writtenExams = _modelFactory.CreateChildGradingCriteria(gradingSystemFk, finalScoreCriteria.id, true);
            writtenExams.title = Resources.WrittenExams;
            InsertObject(writtenExams);
        }

        Student AddNewStudentToCourse(string firstName, string lastName, int courseId)
        {
            Student addStudent = new Student()
            {
                firstName = firstName,
                lastName = lastName
            };   
            InsertObject(addStudent);
            AddStudentToCourse(courseId, addStudent.id);

            return addStudent;
        }

		/// <summary>
		/// An empty content with isNew false deletes the contact. An empty content with isNew true
		/// saves nothing. In both cases the contact that was loaded is returned.
		/// </summary>
		Contact UpdateContact(int contactId, string content, bool isNew, string name,  string type, int studentId)
		{
			Contact contact = _connection.Get<Contact>(contactId);
			// The contact is decrypted before its fields are set, so the stored fields and the new
			// values are handled in the same state.
			DecryptContact(GetEncryptionState(), contact);
			if (string.IsNullOrEmpty(content))
			{
				if(isNew == false) // delete
				{
					DeleteObject(contact);
				}
				return contact;
			}

            // update / insert
			contact.contactName = name;
			contact.contactContent = content;
			contact.contactType = type;
            contact.studentFK = studentId;
            if (isNew)
			{
                InsertObject(contact);
            }
			else
			{
                UpdateObject(contact);
            }

			return contact;
		}

        Course EditCourse(int courseId, string title, string id, string color)
        {
            var course = _connection.Table<Course>().Where(c => c.id == courseId).Single();
            course.title = title;
            course.courseId = id;
            course.courseColor = color;
            // Every course returned by GetTerms gets the new title and colour. Only the course's
            // own record gets the new course id.
            foreach(var otherCourse in GetTerms(course))
            {
                if (otherCourse.courseColor != color)
                {
                    otherCourse.courseColor = color;
                }
                if (otherCourse.title != title)
                {
                    otherCourse.title = title;
                }
                // Each related course is saved even when nothing on it changed.
                UpdateObject(otherCourse);
            }          
            UpdateObject(course);

            return course;
        }

        GradingCriteria AddGrade(GradingSystemEnum gradingSystem, int gradingCategoryId, string title, string description, int weight)
        {
            GradingCriteria gradingCategory = _connection.Get<GradingCriteria>(gradingCategoryId);
            var result = _modelFactory.CreateChildGradingCriteria(gradingSystem.GetDBId(), gradingCategory.id, false, weight);
            result.title = title;
            result.description = description;
            InsertObject(result);

            return result;
        }

        GradingCriteria AddChildGradingCategory(string title, int weight, string description, int parentGradingCriteriaId, int courseId)
        {
            Course course = _connection.Get<Course>(courseId);
            GradingCriteria parentGradingCriteria = _connection.Get<GradingCriteria>(parentGradingCriteriaId);
            GradingCriteria newGradingCriteria = new GradingCriteria()
            {
                title = title,
                weight = weight,
                isCategory = true,
                description = description,
                gradingcriteriaFK = parentGradingCriteria.id,
                gradingsystemFK = parentGradingCriteria.gradingsystemFK,
                courseFK = course.id
            };

            InsertObject(newGradingCriteria);

            return newGradingCriteria;
        }

        /// <summary>
        /// The comparison ignores case. Only "m", "w" and "f" are recognised; null, an empty string
        /// or any other text gives Unspecified.
        /// </summary>
        Gender ToGender(string gender)
        {
            if (gender == null)
            {
                return Gender.Undefined;
            }
            gender = gender.ToLowerInvariant();
            if (!string.IsNullOrEmpty(gender))
            {
                if (gender == @"m")
                {
                    return Gender.Male;
                }
                else if (gender == @"w" || gender == @"f")
                {
                    return Gender.Female;
                }
            }
            return Gender.Undefined;
        }

        /// <summary>
        /// Phone and email each become their own contact only when they are not empty. The student
        /// is added to the course after the contacts are written.
        /// </summary>
        Student ImportStudentFromCsv(int courseId, string firstName, string lastName, string studentId, string birthday, string address, string phone, string email, string gender)
        {
            Course course = _connection.Get<Course>(courseId);
            Student student = new Student()
            {
                firstName = firstName,
                lastName = lastName,
                studentId = studentId,
                birthday = birthday,
                address = address,
                gender = (int)ToGender(gender)
            };
            InsertObject(student);
            if (!string.IsNullOrEmpty(phone))
            {
                var contact = new Contact()
                {
                    studentFK = student.id,
                    contactName = Resources.ContactPresetStudent,
                    contactType = "phone",
                    contactContent = phone
                };
                InsertObject(contact);
            }
            if (!string.IsNullOrEmpty(email))
            {
                var contact = new Contact()
                {
                    studentFK = student.id,
                    contactName = Resources.ContactPresetStudent,
                    contactType = "mail",
                    contactContent = email
                };
                InsertObject(contact);
            }
            if (course != null)
            {
                AddStudentToCourse(course.id, student.id);
            }

            return student;
        }

        bool ContinueGrade(int continueGradingCriteriaId, int appointmentId, IList<int> studentIds, int courseId, bool gradeMissingStudents)
        {
            var continueGradingCriteria = _connection.Get<GradingCriteria>(continueGradingCriteriaId);
            Course course = _connection.Get<Course>(courseId);
            var students = _connection.Table<Student>().Where(s => studentIds.Contains(s.id)).ToList();
            var appointment = _connection.Get<Appointment>(appointmentId);
            return AddGrade(continueGradingCriteria, appointment, students, course, gradeMissingStudents);
        }

        /// <summary>
        /// Creates a new grade under the parent category and grades it at once. An empty title is
        /// replaced by a name built from the category's title. A gradingKeyId of -1 means no key,
        /// and a maxPoints of -1 means the key's maximum is used.
        /// </summary>
        public AddNewGradeResult AddNewGrade(int parentGradingCategoryId, string title, int appointmentId, IList<int> studentIds, int courseId, bool gradeMissingStudents, int gradingKeyId = -1, int maxPoints = -1, int weight = 1)
        {
            var gradingCategory = _connection.Get<GradingCriteria>(parentGradingCategoryId);
            Course course = _connection.Get<Course>(courseId);
            var appointment = _connection.Get<Appointment>(appointmentId);
            var gradingKey = gradingKeyId == -1 ? null : _connection.Get<GradingKey>(gradingKeyId);
            var students = _connection.Table<Student>().Where(s => studentIds.Contains(s.id)).ToList();
            var gradingCriteria = _modelFactory.CreateChildGradingCriteria(gradingCategory.gradingsystemFK, gradingCategory.id, false);
            gradingCriteria.title = string.IsNullOrEmpty(title) ? string.Format(Resources.NewGradeName, gradingCategory.title) : title;
            gradingCriteria.weight = weight;
            if (gradingKey != null)
            {
                gradingCriteria.gradingKeyFk = gradingKey.id;
                if (maxPoints > -1)
                {
                    // A missing maximum on the key counts as 0 here, so maxPoints 0 against a key
                    // with no maximum is not stored, while 20 against a key maximum of 20 is not
                    // stored either.
                    if (maxPoints != gradingKey.maxPoints.GetValueOrDefault()) // only set maximum points if different from grading key
                        gradingCriteria.gradingKeyMaxPoints = maxPoints;
                }
            }

            InsertObject(gradingCriteria);

            return new AddNewGradeResult(gradingCriteria, AddGrade(gradingCriteria, appointment, students, course, gradeMissingStudents));
        }

        /// <summary>
        /// Records one grade per student for a single appointment and returns whether at least one
        /// record was written. An empty student list means the whole course is graded. A student
        /// with no attendance for the appointment is still graded, and gets an attendance row
        /// first. Excused or unexcused students are skipped only when gradeMissingStudents is
        /// false.
        /// </summary>
        bool AddGrade(GradingCriteria gradingCriteria, Appointment appointment, IList<Student> students, Course course, bool gradeMissingStudents)
        {
            var attendances = GetAttendances(appointment);
            // An empty list stands for "everyone", so a caller cannot use it to grade nobody.
            IList<Student> studentsToUse = students.Count > 0 ? students : GetStudents(course);
            bool doGrading = false;
            foreach (Student student in studentsToUse)
            {
                CourseMembership courseMembership = GetCourseMembership(course, student);
                var gradingRecord = _modelFactory.CreateGradingRecord(gradingCriteria.id, courseMembership.id, courseMembership.studentFK);
                gradingRecord.date = appointment.firstDay.Date;
                // Attendances are loaded once before the loop, so finding one here reuses the
                // stored row and avoids another query per student.
                var existingAttendance = attendances.Where(attendance_ => attendance_.coursemembershipFK == courseMembership.id).FirstOrDefault();
                if (existingAttendance == null)
                {
                    existingAttendance = GetAttendance(courseMembership, appointment);
                    // The grading record stores the attendance id, so a new attendance has to be
                    // inserted first so that it has an id.
                    if (existingAttendance.IsNew)
                    {
                        InsertObject(existingAttendance);
                    }
                }
                else if (gradeMissingStudents == false && (existingAttendance.attendancestatusFK.GetAttendanceStatus() == AttendanceStatusEnum.Missing || existingAttendance.attendancestatusFK.GetAttendanceStatus() == AttendanceStatusEnum.Excused))
                {
                    continue;
                }

                doGrading = true;
                // The attendance has an id by this point, because it was either loaded or inserted
                // in the step above.
                gradingRecord.attendanceFK = existingAttendance.id;
                InsertObject(gradingRecord);
            }

            return doGrading;
        }

        /// <summary>
        /// Gives every student in the course a record on the given date. No attendance is linked
        /// and absence is not checked.
        /// </summary>
        void AddGradeAtDate(GradingCriteria gradingCriteria, Course course, DateTime date)
        {
            foreach (Student student in GetStudents(course))
            {
                CourseMembership courseMembership = GetCourseMembership(course, student);
                var gradingRecord = _modelFactory.CreateGradingRecord(gradingCriteria.id, courseMembership.id, courseMembership.studentFK);
                gradingRecord.date = date;
                InsertObject(gradingRecord);
            }
        }

        /// <summary>
        /// Works like AddNewGrade but ties the grade to a date instead of an appointment, and
        /// grades the whole course.
        /// </summary>
        GradingCriteria AddNewGradeAtDate(int parentGradingCategoryId, string title, int courseId, DateTime date, int gradingKeyId = -1, int maxPoints = -1, int weight = 1)
        {
            var gradingCategory = _connection.Get<GradingCriteria>(parentGradingCategoryId);
            Course course = _connection.Get<Course>(courseId);
            var gradingKey = gradingKeyId == -1 ? null : _connection.Get<GradingKey>(gradingKeyId);
            var gradingCriteria = _modelFactory.CreateChildGradingCriteria(gradingCategory.gradingsystemFK, gradingCategory.id, false);
            gradingCriteria.title = string.IsNullOrEmpty(title) ? string.Format(Resources.NewGradeName, gradingCategory.title) : title;
            gradingCriteria.weight = weight;
            if (gradingKey != null)
            {
                gradingCriteria.gradingKeyFk = gradingKey.id;
                if (maxPoints > -1)
                {
                    if (maxPoints != gradingKey.maxPoints.GetValueOrDefault()) // only set maximum points if different from grading key
                        gradingCriteria.gradingKeyMaxPoints = maxPoints;
                }
            }
            InsertObject(gradingCriteria);
            AddGradeAtDate(gradingCriteria, course, date);

            return gradingCriteria;
        }

        /// <summary>
        /// Adds records only for students who have not yet been examined on this criteria, so
        /// calling this again does not create duplicates.
        /// </summary>
        public void GradeAdditionalStudents(List<int> studentIds, List<int> attendanceIds, int courseId, int gradingCriteriaId, int appointmentId, double? preallocatedGrade)
        {
            var students = _connection.Table<Student>().Where(s => studentIds.Contains(s.id)).ToList();
            var appointment = _connection.Get<Appointment>(appointmentId);
            var course = _connection.Get<Course>(courseId);
            var gradingCriteria = _connection.Get<GradingCriteria>(gradingCriteriaId);
            for (int i = 0; i < students.Count; i++)
            {
                var student = students[i];
                var attendance = GetAttendance(course, student, appointment);
                var courseMembership = GetCourseMembership(course, student);
                if (HasBeenExamined(gradingCriteria, courseMembership) == false)
                {
                    var gradingRecord = _modelFactory.CreateGradingRecord(gradingCriteria.id, courseMembership.id, student.id);
                    if (attendance.IsNew)
                    {
                        InsertObject(attendance);
                    }
                    gradingRecord.attendanceFK = attendance.id;
                    if (preallocatedGrade.HasValue)
                    {
                        // Convert.ToInt32 rounds to the nearest even number at halves, so 2.5
                        // becomes 2 and 3.5 becomes 4.
                        gradingRecord.grade = Convert.ToInt32(preallocatedGrade.Value);
                    }
                    InsertObject(gradingRecord);
                }
            }
        }

    }
}
