using System.Collections.Immutable;

using DrateTo.ServiceInterfaces;
using DrateTo.TeacherStudio.Models;
using DrateTo.TeacherStudio.ServiceInterfaces;

using Newtonsoft.Json;

using SQLite;

using TeacherStudio.Core.Services;

namespace DrateTo.TeacherStudio.Services;

public partial class DataService : IDataService
{
    /// <summary>
    /// Appointments whose appointmentruleFK matches no rule in the list are not migrated. Each rule
    /// is handled once, together with all of its appointments.
    /// </summary>
    private void MigrateAppointmentsFrom15To16(SQLiteConnection connection, IList<AppointmentRuleUntilDataModel15> appointmentRules, IList<AppointmentUntilDataModel15> appointments)
    {
        foreach (var appointmentRule in appointmentRules)
        {
            var relatedAppointments = appointments.Where(appointment => appointment.appointmentruleFK == appointmentRule.id).ToList();
            // A rule with a course is a lesson series; a rule without one is a plain appointment.
            if (appointmentRule.courseFK != null)
            {
                // Lesson
                var start = relatedAppointments.Count > 0 ? relatedAppointments.Min(appointment => appointment.startsAt) : appointmentRule.startsAt;
                // The lesson rule spans from the earliest start to the latest end of its
                // appointments. For example, appointments on 3 Mar 08:00–08:45 and 10 Mar
                // 09:00–09:45 give days 3–10 Mar and times 08:00–09:45. With no appointments, the
                // rule's own start and end are used.
                var end = relatedAppointments.Count > 0 ? relatedAppointments.Max(appointment => appointment.endsAt) : appointmentRule.endsAt;
                var model16AppointmentRule = MigrateLessonRule(connection: connection,
                    oldAppointmentRule: appointmentRule,
                    firstDay: start.Date,
                    lastDay: end.Date,
                    startTime: start.TimeOfDay,
                    endTime: end.TimeOfDay);
                foreach (var appointment in relatedAppointments)
                {
                    MigrateLesson(connection: connection,
                        oldAppointment: appointment,
                        newAppointmentRule: model16AppointmentRule);
                }
            }
            else
            {
                // Appointment
                var model16AppointmentRule = MigrateAppointmentRule(connection: connection, oldAppointmentRule: appointmentRule);
                foreach (var appointment in relatedAppointments)
                {
                    MigrateAppointment(connection: connection,
                        oldAppointment: appointment,
                        newAppointmentRule: model16AppointmentRule);
                }
            }
        }
    }
    /// <summary>
    /// Each model-18 row is read by the same id as the old record. The date is only set when the
    /// record has an attendance, and studentFk always comes through the course membership.
    /// </summary>
    private void MigrateGradesFrom17To18(SQLiteConnection connection, IList<GradingRecordUntilDataModel17> gradingRecords)
    {
        foreach (var gradingRecord in gradingRecords)
        {
            var model18 = connection.Get<GradingRecord>(gradingRecord.id);
            if (gradingRecord.attendanceFK != null)
            {
                // Get throws when a referenced row is missing, so one dangling attendance,
                // appointment, membership or student stops the whole migration.
                var attendance = connection.Get<Attendance>(gradingRecord.attendanceFK.Value);
                var appointment = connection.Get<Appointment>(attendance.appointmentFK);
                // Only the date of the appointment's first day is kept; the time of day is
                // dropped.
                model18.date = appointment.firstDay.Date;
            }
            var courseMembership = connection.Get<CourseMembership>(gradingRecord.coursemembershipFK);
            var student = connection.Get<Student>(courseMembership.studentFK);
            model18.studentFk = student.id;
            connection.Update(model18);
        }
    }

    /// <summary>
    /// Returns the name of the backup copy in the temporary folder. It returns an empty string both
    /// when the copy or delete failed and when no database file existed. RestoreFromSyncFolder
    /// treats both cases as "do not import".
    /// </summary>
    public async Task<string> ResetConnection(int dbVersion)
    {
        string dbBackup = string.Empty;
        // The connection has to be closed before the file can be copied and deleted.
        await CloseConnection();
        IStorageFileWrapper dbFile = null;
        try
        {
            IStorageFolderWrapper localFolder = await _storageService.GetLocalFolder();
            dbFile = await localFolder.GetFileAsync(DBName);
            dbFile.ExcludeFromAutomaticBackup();
        }
        catch (FileNotFoundException)
        {
        }

        if (dbFile != null)
        {
            try
            {
                // GetRandomFileName yields an 8.3-style name, so the result is "dbb" plus 12
                // characters, including one dot.
                dbBackup = "dbb" + Path.GetRandomFileName();
                IStorageFolderWrapper tempFolder = await _storageService.GetTemporaryFolder();
                // The copy goes to the temporary folder under a random name, and
                // ReconnectToDBBackup later looks it up there by that name.
                await dbFile.CopyAsync(tempFolder, dbBackup, false);
                // Deleting the file after copying it means the following OpenConnection starts on
                // a new, empty file rather than the old data.
                await dbFile.DeleteAsync();
            }
            catch (Exception e)
            {
                // If copying or deleting fails, the existing database is reopened and no backup
                // name is returned.
                await _messageBoxService.ShowAsync(Localization.Resources.FileInUse + "\n" + e.Message, Localization.Resources.SyncImportFailedCaption);
                dbBackup = string.Empty;
                await OpenConnection();
                return dbBackup;
            }
        }

        // Reopening creates a fresh database at the requested schema version, and the import then
        // fills it.
        await OpenConnection();
        IList<string> lines = await GenerateExecutionLinesFromFile(false, 1, dbVersion);
        await ExecuteLinesAsync(_asyncConnection, lines);

        return dbBackup;
    }
    public async Task ReconnectToDBBackup(string dbFilename)
    {
        await CloseConnection();
        IStorageFileWrapper restoreDbFile;
        try
        {
            IStorageFolderWrapper tempFolder = await _storageService.GetTemporaryFolder();
            restoreDbFile = await tempFolder.GetFileAsync(dbFilename);
        }
        catch (FileNotFoundException)
        {
            // Without the backup file, the current database is reopened unchanged.
            await OpenConnection();
            return;
        }

        IStorageFileWrapper localDbFile;
        try
        {
            IStorageFolderWrapper localFolder = await _storageService.GetLocalFolder();
            localDbFile = await localFolder.GetFileAsync(DBName);
            localDbFile.ExcludeFromAutomaticBackup();
        }
        catch (FileNotFoundException)
        {
            IStorageFolderWrapper localFolder = await _storageService.GetLocalFolder();
            // When the local database is missing, an empty file is created so that
            // CopyAndReplaceAsync has a target to overwrite.
            localDbFile = await localFolder.CreateFileAsync(DBName, CreationCollisionOption.OpenIfExists);
            localDbFile.ExcludeFromAutomaticBackup();
        }
        await restoreDbFile.CopyAndReplaceAsync(localDbFile);
        try
        {
            // The live database is already replaced at this point, so failing to remove the
            // temporary copy is ignored.
            await restoreDbFile.DeleteAsync();
        }
        catch (Exception)
        {
            
        }

        await OpenConnection();
    }
    public async Task InitConnection(Func<string, bool, Task> backupDb)
    {
        bool createDB = false;
        IStorageFileWrapper oldDbFile;
        try
        {
            IStorageFolderWrapper localFolder = await _storageService.GetLocalFolder();
            oldDbFile = await localFolder.GetFileAsync(OldDBName);
            try
            {
                localFolder = await _storageService.GetLocalFolder();
                await localFolder.GetFileAsync(DBName);
            }
            catch (FileNotFoundException)
            {
                // The old file is renamed only when no file under DBName exists. If both exist,
                // the old file is left in place and DBName is used.
                await oldDbFile.Rename(DBName);
            }
        }
        catch (FileNotFoundException)
        {
        }

        try
        {
            IStorageFolderWrapper localFolder = await _storageService.GetLocalFolder();
            oldDbFile = await localFolder.GetFileAsync(DBName);
            oldDbFile.ExcludeFromAutomaticBackup();
            ulong size = await oldDbFile.GetSizeAsync();
            // A zero-byte file cannot be opened as a database, so it is renamed aside (not
            // deleted) and a new database is created.
            if (size == 0)
            {
                // Removing the dot gives a plain 19-character name, for example "zero_db_"
                // followed by 11 characters. It cannot clash with DBName or with an earlier
                // zero-byte file.
                await oldDbFile.Rename("zero_db_" + Path.GetRandomFileName().Replace(".", ""));
                createDB = true;
            }
        }
        catch (FileNotFoundException)
        {
            // No database file at all, including when none was found under the old name, means a
            // new database is created.
            createDB = true;
        }

        if (createDB)
        {
            await CreateDb();
        }
        else
        {
            await InitDb(backupDb);
        }
    }

    private async Task InitDb(Func<string, bool, Task> backupDb)
    {
        _connection = CreateConnection();
        _asyncConnection = await CreateAsyncConnection();

        // Write-ahead logging keeps changes in side files next to the database, but copy and
        // restore only handle the single database file.
        ProtectAgainstWriteAheadLogging(_connection);
        CheckConnection(false);

        // Null until read from Metadata or worked out from the data; UpdateDB receives whichever
        // value results.
        int? schemaVersion = null;
        bool determineVersion;
        try
        {
            _metadata = _connection.Table<Metadata>().ToImmutableList();
            schemaVersion = GetSchemaVersion();
            // A missing version entry, or an unreadable Metadata table, falls back to working out
            // the version from the data itself. That needs the tables loaded into memory first.
            determineVersion = schemaVersion == null;
        }
        catch (Exception)
        {
            determineVersion = true;
        }

        if (determineVersion)
        {
            await LoadInMemory();
            schemaVersion = DetermineDataModelVersion();
        }

        await UpdateDB(backupDb, false, schemaVersion);

        // Reloads the data after the upgrade, so the in-memory state matches the migrated schema.
        await LoadInMemory();

        await UpdateHolidays();

        Initialized?.Invoke(this, new EventArgs());
        // CheckConnection reports CurrentVersion as "Last Version". It is only advanced here,
        // after initialization has succeeded, so a failed start still reports the previous
        // version.
        _settingsService.CurrentVersion = _applicationInfoService.GetApplicationVersion();
    }

    private async Task<Dictionary<IStorageFileWrapper, Type>> GetSortedImports(IStorageFolderWrapper unsyncFolder)
    {
        // The import order comes from each model's GetUpdateOrder, not from file names. Each
        // remaining .json file's DisplayName must name a model type in TeacherStudio.Shared;
        // Type.GetType returns null for an unknown name and Activator.CreateInstance then throws,
        // failing the whole restore. Holiday files are skipped here.
        return (await unsyncFolder.GetFilesAsync(""))
            .Where(file => file.Name.EndsWith(".json") && !file.Name.StartsWith("Holiday"))
            .Select(file => new
            {
                file,
                type = Type.GetType("DrateTo.TeacherStudio.Models." + file.DisplayName + ",TeacherStudio.Shared")
            }).Select(a => new
            {
                a.file,
                a.type,
                instance = (Model)Activator.CreateInstance(a.type)
            }).OrderBy(a => a.instance.GetUpdateOrder()).Select(a => new
            {
                a.file,
                a.type
            }).ToDictionary(element => element.file, element => element.type);
    }

    public async Task<bool> RestoreFromSyncFolder(IStorageFolderWrapper folder, MetaData metadata)
    {
        string dbBackup = await ResetConnection(metadata.datamodelVersion);
        try
        {
            if (string.IsNullOrEmpty(dbBackup))
            {
                // The reset either failed or found no database to back up. Nothing has been
                // imported yet, so there is nothing to roll back.
                return false;
            }

            StartImport();

            var sortedImports = await GetSortedImports(folder);

            if (!await PerformImport(sortedImports, dbBackup, metadata))
            {
                return false;
            }

            InvalidateMetadata();

            FinishImport();

            // The database was created at metadata.datamodelVersion in ResetConnection, so the
            // upgrade starts from the version the sync data was written in.
            await UpdateDB(null, true, metadata.datamodelVersion);
            await LoadInMemory();
        }
        catch (Exception e)
        {
            // Any failure during the import restores the pre-import database from its backup copy.
            await ReconnectToDBBackup(dbBackup);
            _loggingService.LogException("Sync - Import", e);
            await LogException();
            await _messageBoxService.ShowAsync(e.Message, Localization.Resources.SyncImportFailedCaption);
            return false;
        }

        return true;
    }

    /// <summary>
    /// Each platform's store uses its own product id for the unlimited license. Any other platform
    /// throws, which aborts database creation.
    /// </summary>
    private string GetLicenseId()
    {
        if (_platformService.IsApple)
        {
            return "UNLIMITEDCOURSES";
        }
        if (_platformService.IsAndroid)
        {
            return "full_unlimited_license";
        }
        if (_platformService.IsUWP)
        {
            return "UnlimitedCourses";
        }

        throw new NotSupportedException("LicenseId unknown");
    }

    private async Task LogException()
    {
        await _loggingService.SaveLog();
    }

    /// <summary>
    /// Serialization is lazy: each item is converted only when the sequence is enumerated, one JSON
    /// string per item.
    /// </summary>
    private IEnumerable<string> GetJsonEnumerator<T>(IList<T> items)
    {
        foreach (var item in items)
        {
            yield return JsonConvert.SerializeObject(item, BackupSerializerSettings.GetJsonSerializerSettings());
        }
    }

    public async Task<IStorageFolderWrapper> CreateSyncFiles(bool anonymize)
    {
        IStorageFolderWrapper syncFolder;
        using (var temporaryFolder = await _storageService.GetTemporaryFolder())
        {
            syncFolder = await temporaryFolder.CreateFolderAsync("syncFolder" + Path.GetRandomFileName());

            // File creation runs on a worker thread. The write order here does not set the import
            // order, which GetSortedImports derives from the models.
            await Task.Run(async () => 
                {
                    await CreateSyncFile(syncFolder, GetMetadataFromDb(), anonymize);

                    var students = GetStudentsFromDb();

                    // Anonymizing changes the objects returned by the Get methods before they are
                    // written.
                    if (anonymize)
                    {
                        // Personal fields are replaced with the row index, so rows stay distinct.
                        // For example, the third student becomes "2" "2".
                        for (var i = 0; i < students.Count; i++)
                        {
                            var student = students[i];
                            student.firstName = i.ToString();
                            student.lastName = i.ToString();
                            student.picture = null;
                            student.address = i.ToString();
                            student.birthday = null;
                        }
                    }

                    await CreateSyncFile(syncFolder, students, anonymize);

                    var contacts = GetContactsFromDb();

                    if (anonymize)
                    {
                        for (var i = 0; i < contacts.Count; i++)
                        {
                            var contact = contacts[i];
                            contact.contactName = i.ToString();
                            contact.contactContent = i.ToString();
                        }
                    }

                    await CreateSyncFile(syncFolder, contacts, anonymize);
                    await CreateSyncFile(syncFolder, GetCoursesFromDb(true), anonymize);
                    await CreateSyncFile(syncFolder, GetCourseAncestriesFromDb(), anonymize);
                    await CreateSyncFile(syncFolder, GetCourseMembershipsFromDb(), anonymize);
                    await CreateSyncFile(syncFolder, GetAppointmentRulesFromDb(), anonymize);
                    await CreateSyncFile(syncFolder, GetAppointmentsFromDb(), anonymize);

                    var attendances = GetAttendancesFromDb();

                    if (anonymize)
                    {
                        for (var i = 0; i < attendances.Count; i++)
                        {
                            // Attendance remarks are dropped entirely when anonymizing.
                            attendances[i].remark = null;
                        }
                    }

                    await CreateSyncFile(syncFolder, attendances, anonymize);
                    await CreateSyncFile(syncFolder, GetGradingCriteriasFromDb(), anonymize);

                    var gradingRecords = GetGradingRecordsFromDb();

                    if (anonymize)
                    {
                        for (var i = 0; i < gradingRecords.Count; i++)
                        {
                            gradingRecords[i].remark = null;
                        }
                    }

                    await CreateSyncFile(syncFolder, gradingRecords, anonymize);
                    await CreateSyncFile(syncFolder, GetChecklistsFromDb(), anonymize);

                    var entries = GetChecklistEntriesFromDb();

                    if (anonymize)
                    {
                        for (var i = 0; i < entries.Count; i++)
                        {
                            var element = entries[i];
                            if (!string.IsNullOrEmpty(element.remark))
                            {
                                // Remarks starting with "{" are kept; all other non-empty remarks
                                // are removed.
                                if (!element.remark.StartsWith("{"))
                                {
                                    element.remark = null;
                                }
                            }
                        }
                    }
                    await CreateSyncFile(syncFolder, entries, anonymize);

                    await CreateSyncFile(syncFolder, GetRemarkStatuusFromDb(), anonymize);
                    await CreateSyncFile(syncFolder, GetAttendanceRemarksFromDb(), anonymize);
                    await CreateSyncFile(syncFolder, GetGradingKeysFromDb(), anonymize);
                });
        }

        return syncFolder;
    }

    private async Task CreateDb()
    {
        _connection = CreateConnection();
        _asyncConnection = await CreateAsyncConnection();

        // Both the creation script and the seeding below run against an empty new file; every
        // table is cleared and then filled with its default values.
        IList<string> lines = await GenerateExecutionLinesFromFile(!_settingsService.DatabaseHasBeenDeleted, 1);
        try
        {
            await ExecuteLinesAsync(_asyncConnection, lines);
        }
        catch (Exception)
        {
            throw;
        }

        // Clearing and seeding run in one transaction, so an exception, such as GetLicenseId on an
        // unsupported platform, leaves no half-seeded tables.
        await _asyncConnection.RunInTransactionAsync(connection =>
            {
                foreach (var model in ModelExtensions.GetModelTypes()) 
                {
                    connection.DeleteAll(connection.GetMapping(model));
                }

                var types = ModelExtensions.GetModelTypes();

                foreach (var type in types)
                {
                    // Checklists and their entries get no default rows.
                    if (type.Name is ("ChecklistEntry" or "Checklist"))
                    {
                        continue;
                    }

                    if (typeof(IValueEntity).IsAssignableFrom(type)) {
                        // Values is read through the interface property on a fresh instance of
                        // each type. The default rows come from the model class, not from the
                        // creation script.
                        dynamic[] results = typeof(IValueEntity).GetProperty(nameof(IValueEntity.Values))?.GetValue(Activator.CreateInstance(type)) as dynamic[];
                        connection.InsertAll(results, type);
                    }
                }

                // The license row is inserted last. Its id depends on the platform.
                connection.Insert(new License(GetLicenseId(), Licensed.Licenses.Unlimited));
            }
        );

        // A freshly created database already uses data model 18, so no migration runs afterwards.
        _settingsService.DataModelVersion = 18;
            
        // Only on iOS is the new file excluded from device backup after creation. Existing files
        // are excluded when they are opened.
        if (_platformService.IsiOs)
        {
            try
            {
                IStorageFolderWrapper localFolder = await _storageService.GetLocalFolder();
                IStorageFileWrapper dbFile = await localFolder.GetFileAsync(DBName);
                dbFile.ExcludeFromAutomaticBackup();
            }
            catch (FileNotFoundException)
            {
            }
        }

        ProtectAgainstWriteAheadLogging(_connection);
        CheckConnection(true);

        await LoadInMemory();

        await UpdateHolidays();

        Initialized?.Invoke(this, new EventArgs());
        // As in InitDb, the version is recorded only after the database is created, seeded and
        // loaded.
        _settingsService.CurrentVersion = _applicationInfoService.GetApplicationVersion();
    }

    private void ProtectAgainstWriteAheadLogging(SQLiteConnection connection)
    {
        string journalMode = connection.ExecuteScalar<string>("PRAGMA journal_mode;");
        if (journalMode.ToUpperInvariant() == "WAL")
        {
            connection.ExecuteScalar<string>("PRAGMA journal_mode=DELETE;");
        }
    }

    /// <summary>
    /// createDB only changes the error message. Both connections must exist before any query runs.
    /// </summary>
    private void CheckConnection(bool createDB)
    {
        if (_connection == null)
        {
            _loggingService.LogMessage("DataService: _connection", LoggingLevel.Error);
            throw new NotSupportedException("No Sync DB-Connection created -> " + createDB + " Last Version: " + _settingsService.CurrentVersion + " Current Version: " + _applicationInfoService.GetApplicationVersion());
        }

        if (_asyncConnection == null)
        {
            _loggingService.LogMessage("DataService: _asyncConnection", LoggingLevel.Error);
            throw new NotSupportedException("No Async DB-Connection created -> " + createDB);
        }
    }

    private async Task UpdateHolidays()
    {
        // Holiday data is refreshed at most once for each HolidayUpdateTime value, and only when a
        // holiday setting is present; the marker is advanced even when no holiday is set.
        if (_settingsService.LastHolidayUpdate < ViewModels.DataConstants.HolidayUpdateTime)
        {
            if (!string.IsNullOrEmpty(_settingsService.Holiday))
            {
                await AddEvent(_eventCreatorService.CreateEvent(new ServiceInterfaces.V1.HolidaysChanged(_settingsService.Holiday)));
            }

            _settingsService.LastHolidayUpdate = ViewModels.DataConstants.HolidayUpdateTime;
        }
    }

    private void InvalidateNecessaryTables()
    {
        // The pending types are copied to a list first, so clearing the set afterwards does not
        // affect the invalidation.
        Invalidate(_transactionUpdateTypes.ToList());
        // Clearing the list after invalidation means the next transaction starts with no pending
        // types.
        _transactionUpdateTypes.Clear();
    }

    public async Task LoadInMemory()
    {
        await _asyncConnection.RunInTransactionAsync(connection =>
        {
            // All tables are reloaded inside one transaction, so the in-memory state is read from
            // a single consistent snapshot.
            InvalidateAll(connection);
        });
    }

    /// <summary>
    /// False when either the attendance or its appointment cannot be found.
    /// </summary>
    private bool IsDoubleLessonByAttendance(int attendanceId)
    {
        var attendance = GetAttendance(attendanceId);
        if (attendance != null)
        {
            var appointment = GetAppointment(attendance);
            if (appointment != null)
            {
                return IsDoubleLesson(appointment);
            }
        }

        return false;
    }

    private bool IsDoubleLessonByAppointment(int appointmentId)
    {
        var appointment = GetAppointment(appointmentId);
        return appointment != null && IsDoubleLesson(appointment);
    }

    /// <summary>
    /// A value set on the appointment overrides its rule. When it is null, the rule decides, and a
    /// missing rule counts as not double.
    /// </summary>
    public bool IsDoubleLesson(Appointment appointment)
    {
        if (appointment.isDouble != null)
        {
            return appointment.isDouble.Value;
        }

        var appointmentRule = GetAppointmentRule(appointment);

        return appointmentRule != null && appointmentRule.isDouble;
    }

    /// <summary>
    /// Same precedence as IsDoubleLesson: the appointment's own cancelsLessons value wins, and
    /// otherwise the rule decides. A missing rule gives false.
    /// </summary>
    public bool IsBlockingLessons(Appointment appointment)
    {
        if (appointment.cancelsLessons != null)
        {
            return appointment.cancelsLessons.Value;
        }

        var appointmentRule = GetAppointmentRule(appointment);

        return appointmentRule != null && appointmentRule.cancelsLessons;
    }
}
