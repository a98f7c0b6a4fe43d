namespace DrateTo.TeacherStudio.ViewModels;

/// <summary>
/// A snapshot of the values edited in EditStudentViewModel.
/// </summary>
public class StudentViewModelState(int studentId, bool isModified, string firstName, string lastName, DateTime? birthday, string id, string address, string image)
{
    public int StudentId { get; } = studentId;
    public bool IsModified { get; } = isModified;
    public string FirstName { get; } = firstName;
    public string LastName { get; } = lastName;
    public DateTime? Birthday { get; } = birthday;
    public string Id { get; } = id;
    public string Address { get; } = address;
    public string Image { get; } = image;
    /// <summary>
    /// The contact lists start empty and are filled after construction; the constructor takes no
    /// contacts.
    /// </summary>
    public List<ContactViewModelState> PhoneContacts { get; } = new();
    public List<ContactViewModelState> EmailContacts { get; } = new();
}

/// <summary>
/// A record, so two states with equal Name and ContactContent compare equal.
/// </summary>
public record ContactViewModelState(string Name, string ContactContent);
