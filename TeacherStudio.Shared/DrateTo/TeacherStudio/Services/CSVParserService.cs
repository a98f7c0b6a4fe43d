using DrateTo.ServiceInterfaces;
using DrateTo.TeacherStudio.Localization;
using DrateTo.TeacherStudio.ServiceInterfaces;

namespace DrateTo.TeacherStudio.Services;

/// <summary>
/// Reads student lists such as the import hint shows them: a first line naming the columns
/// (firstname, lastname, id, birthday, address, email, phone, gender, in the app's language and
/// any case), then one student a line, separated by ',' or, when the first line has none, ';'.
/// Fields may be quoted with '"'. First and last name are mandatory, so a line lacking one is
/// skipped.
/// </summary>
public class CSVParserService : ICSVParserService
{
    public async Task<IList<CsvStudent>> ParseStudents(IStorageFileWrapper file)
    {
        var lines = (await file.ReadLinesAsync()).Where(line => !string.IsNullOrWhiteSpace(line)).ToList();
        if (lines.Count == 0)
        {
            return [];
        }

        char separator = lines[0].Contains(',') || !lines[0].Contains(';') ? ',' : ';';
        var header = Split(lines[0], separator).Select(name => name.ToLowerInvariant()).ToList();
        int Column(params string[] names) => header.FindIndex(names.Select(name => name.ToLowerInvariant()).Contains);
        int firstName = Column(Resources.CSVImportStudentFirstName);
        int lastName = Column(Resources.CSVImportStudentLastName);
        if (firstName < 0 || lastName < 0)
        {
            throw new FormatException(Resources.CSVImportStudentErrorInvalidFormat);
        }
        int studentId = Column(Resources.CSVImportStudentId);
        int birthday = Column(Resources.CSVImportStudentBirthday, Resources.CSVImportStudentBirthdayDate);
        int address = Column(Resources.CSVImportStudentAddress);
        int phone = Column(Resources.CSVImportStudentPhone);
        int email = Column(Resources.CSVImportStudentEmail);
        int gender = Column(Resources.CSVImportStudentGender);

        var students = new List<CsvStudent>();
        foreach (var line in lines.Skip(1))
        {
            var fields = Split(line, separator);
            string Field(int index) => index >= 0 && index < fields.Count ? fields[index] : string.Empty;
            if (string.IsNullOrEmpty(Field(firstName)) || string.IsNullOrEmpty(Field(lastName)))
            {
                continue;
            }
            students.Add(new CsvStudent(Field(firstName), Field(lastName), Field(studentId), Field(birthday), Field(address), Field(phone), Field(email), Field(gender)));
        }
        return students;
    }

    /// <summary>
    /// The trimmed fields of a line; a separator inside quotes belongs to the field, and a
    /// doubled quote stands for one.
    /// </summary>
    private static List<string> Split(string line, char separator)
    {
        var fields = new List<string>();
        var field = new System.Text.StringBuilder();
        bool quoted = false;
        for (int i = 0; i < line.Length; i++)
        {
            char c = line[i];
            if (c == '"' && quoted && i + 1 < line.Length && line[i + 1] == '"')
            {
                field.Append('"');
                i++;
            }
            else if (c == '"')
            {
                quoted = !quoted;
            }
            else if (c == separator && !quoted)
            {
                fields.Add(field.ToString().Trim());
                field.Clear();
            }
            else
            {
                field.Append(c);
            }
        }
        fields.Add(field.ToString().Trim());
        return fields;
    }
}
