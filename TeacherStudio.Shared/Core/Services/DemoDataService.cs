using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using DrateTo.TeacherStudio.Models;
using DrateTo.TeacherStudio.ServiceInterfaces;
using DrateTo.TeacherStudio.ViewModels;

namespace Core.Services
{
    public class DemoDataService : IDemoDataService
    {
        private readonly ICommandService _commandService;

        string[] _courseTitles = { "Deutsch 6.1", "Deutsch 6.3", "Geschichte 6.3", "Geschichte 10.2", "LK Deutsch", "Wirtschaft" };
        CourseColor[] _courseColors = { CourseColor.Light_Green, CourseColor.Dark_Green, CourseColor.Brown, CourseColor.Purple, CourseColor.Light_Blue, CourseColor.Orange };
        string[] _firstNames = { "Hannes", "Jasmin", "Mark", "Leon", "Pauline", "Anton", "Christopher", "Juli", "Evelin", "Frederike", "Lena", "Filipe", "Kim", "Khulan", "Sophie", "Julian", "Frank", "Peter"};
        string[] _lastNames = { "Demold", "Turek", "Marienburg", "Süßkind", "Sachtleben", "Mertin", "Park", "Wasser", "Robbe", "Bahrensen", "Künzel", "Kontreres", "Laurel", "Migar", "Müller", "Nenashev", "Nowak", "Ross" };

        public DemoDataService(ICommandService commandService)
        {
            _commandService = commandService;
        }
        
        async Task AddStudent(Course course, string firstName, string lastName) 
        {
            await _commandService.AddNewStudentToCourse(firstName, lastName, course);
        }

        async Task<List<Student>> AddNewStudents(Course course)
        {

            List<Student> result = new List<Student>();
            // Indexes both name arrays by the first-name count, so _lastNames must be at least as
            // long as _firstNames.
            for (int i = 0; i < _firstNames.Length; i++)
            {
                var newStudent = await _commandService.AddNewStudentToCourse(_firstNames[i], _lastNames[i], course);
                result.Add(newStudent);
            }
            return result;
        }

        /// <summary>
        /// Creates one course per title, each graded on the German scheme with pluses and minuses.
        /// </summary>
        public async Task CreateDemoData()
        {
            var students = new List<Student>();
            var rand = new Random();

            // _courseColors is indexed in step with _courseTitles, so both arrays must keep the
            // same length.
            for (int i = 0; i < _courseTitles.Length; i++)
            {
                var course = await _commandService.AddCourse(_courseTitles[i], _courseColors[i].ColorString(), GradingSystemEnum.Germany1To6Tendency);
                
                // Only the first course creates the shared students; every later course enrolls
                // those same ids.
                if(i == 0)
                {
                    students = await AddNewStudents(course);
                }
                else
                {
                    await _commandService.AddStudentsToCourse(course.id, students.Select(x => x.id).ToList());

                    // Random.Next's upper bound is exclusive, so each later course gets 0 to 4
                    // extra students.
                    int additionalStudents = rand.Next(0, 5);

                    for (int j = 0; j < additionalStudents; j++)
                    {
                        // Indexes j run 0..3, so extra students reuse the first names from the
                        // shared pool, as new students with duplicate names.
                        var newStudent = await _commandService.AddNewStudentToCourse(_firstNames[j], _lastNames[j], course);
                        await _commandService.AddStudentsToCourse(course.id, new List<int> { newStudent.id });
                    }
                }
            }
        }
    }
}
