using SQLite;

namespace DrateTo.TeacherStudio.Models;

/// <summary>
/// A GradingRecord row or sync record of data model 17 or older, which had no date and studentFk
/// yet; those are taken from its attendance and membership.
/// </summary>
[Table("GradingRecord")]
public class GradingRecordUntilDataModel17 : GradingRecord
{
}

/// <summary>
/// A sync record of data model 16 or older.
/// </summary>
[Table("GradingRecord")]
public class GradingRecordUntilDataModel16 : GradingRecordUntilDataModel17
{
}
