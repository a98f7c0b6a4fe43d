using DrateTo.ServiceInterfaces;

namespace DrateTo.TeacherStudio.ServiceInterfaces;

public interface ICSVParserService
{
    /// <summary>
    /// The students listed in a CSV file whose first line names the columns.
    /// </summary>
    Task<IList<CsvStudent>> ParseStudents(IStorageFileWrapper file);
}

/// <summary>
/// One line of a student list, as ICommandService.ImportStudentFromCsv takes it.
/// </summary>
public record CsvStudent(string FirstName, string LastName, string StudentId, string Birthday, string Address, string Phone, string Email, string Gender);
