namespace DrateTo.TeacherStudio.Messages;

// Messages of a lesson's OneNote page.

public record UpdateHeaderMessage;
public record ClearOneNotePreviewMessage;
public record UpdateOneNotePreviewMessage(int AppointmentId);
public record HasOneNoteLinkChangedMessage(int AppointmentId);
