using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using CommunityToolkit.Mvvm.ComponentModel;
using DrateTo.ServiceInterfaces;
using DrateTo.TeacherStudio.Licensing;
using DrateTo.TeacherStudio.Localization;
using DrateTo.TeacherStudio.Models;
using DrateTo.TeacherStudio.ServiceInterfaces;
using Newtonsoft.Json;
using SQLite;

namespace DrateTo.TeacherStudio.Services
{
    public partial class DataService : IDataService
    {
        /// <summary>
        /// Moves demo data into the week containing the current date, so only root courses (those
        /// never named as a parent in CourseAncestry) get their appointment rules shifted, and
        /// every checklist with a due date is moved.
        /// </summary>
        private void UpdateSynchronicity(SQLiteConnection connection)
        {
            var now = DateTime.Now;

            var courses = connection.Table<Course>().ToList();
            var courseAncestries = connection.Table<CourseAncestry>().ToList();

            // A course counts as a root here only when no CourseAncestry row lists it as parentId;
            // courses with children are skipped.
            foreach (var course in courses.Where(course_ => !courseAncestries.Any(courseAncestry => courseAncestry.parentId == course_.id)))
            {
                // This query reads from the _connection field rather than the connection parameter
                // passed in.
                var recurringAppointments =
                    from appointmentRule in _connection.Table<AppointmentRule>()
                    where appointmentRule.courseFK == (int?)course.id
                    select appointmentRule;

                foreach (var appointmentRule in recurringAppointments.ToList())
                {
                    // The rule's span is kept: with firstDay Monday and lastDay Friday, totalDays
                    // is 4, so the shifted rule also runs four days from its new first day.
                    var difference = appointmentRule.lastDay - appointmentRule.firstDay;
                    var totalDays = difference.TotalDays;

                    DateTime firstDay = GetMatchingDateForCurrentWeek(now, appointmentRule.firstDay);
                    DateTime lastDay = firstDay.AddDays(totalDays);

                    RescheduleWeeklyDemoAppointments(connection, appointmentRule, firstDay, lastDay);
                }
            }

            // Checklists without a due date are left untouched; only those with a value are moved
            // and written back.
            var checklists = connection.Table<Checklist>().ToList();

            foreach (var checklist in checklists)
            {
                if (checklist.dueDate.HasValue)
                {
                    checklist.dueDate = GetMatchingDateForCurrentWeek(now, checklist.dueDate.Value);
                    UpdateObject(connection, checklist);
                }
            }

            // Cleared after the updates so the changes recorded while shifting dates are not
            // carried into the next transaction.
            _transactionUpdateTypes.Clear();
        }

        /// <summary>
        /// Writes all items of one model type into "&lt;TypeName&gt;.json", replacing any existing
        /// file of that name.
        /// </summary>
        private async Task WriteJsonFile<T>(IList<T> items, IStorageFolderWrapper syncFolder, bool skipValidityCheck)
            where T : Model
        {
            // When checking is on, an item fails only if IsValid reports it neither valid nor
            // fixable; the first such item throws and no file is written.
            if (!skipValidityCheck)
            {
                foreach (var item in items)
                {
                    var args = string.Empty;
                    var isValidAndFixes = item.IsValid(ref args);

                    if (!isValidAndFixes.Item1 && !isValidAndFixes.Item2)
                        throw new ModelValidationException(args);
                }
            }

            var fileName = $"{typeof(T).Name}.json";
            using (var file = await syncFolder.CreateFileAsync(fileName, CreationCollisionOption.ReplaceExisting)
                .ConfigureAwait(false))
            {
                await file.WriteTextAsync(GetJsonEnumerator(items)).ConfigureAwait(false);
            }
        }

        /// <summary>
        /// Imports each file line by line as one JSON record, upgrading older formats; on a licence
        /// stop or invalid data it reconnects to the backup database and returns false.
        /// </summary>
        private async Task<bool> UpdateTableData(SQLiteConnection connection,
            Dictionary<IStorageFileWrapper, Type> sortedImports, string dbBackup, MetaData metadata)
        {
            int count = 0;

            foreach (var pair in sortedImports)
            {
                var json = await pair.Key.ReadLinesAsync();
                int line = 0;

                foreach (var element in json)
                {
                    if (pair.Value == typeof(Course))
                    {
                        // Course lines are counted across all files; the fifth course and every
                        // later one trigger a licence check, first the plus licence, then the
                        // licence id.
                        count++;
                        if (count > 4)
                        {
                            var response = await _plusLicenseService.CheckLicense();
                            var isSuccessful = response.IsSuccessful;

                            if (!isSuccessful)
                            {
                                isSuccessful = await _licenseService.HasLicense(GetLicenseId());
                            }
                            
                            if (!isSuccessful)
                            {
                                await ReconnectToDBBackup(dbBackup);
                                await _syncState.ImportCanceledByLicenseState();
                                return false;
                            }
                        }
                    }

                    var jsonSerializerSettings =
                        global::TeacherStudio.Core.Services.BackupSerializerSettings.GetJsonSerializerSettings();
                    var model = JsonConvert.DeserializeObject(element, pair.Value, jsonSerializerSettings);

                    // Records from older data model versions are read again into the matching
                    // legacy type; the lowest matching version range is tried first, so version 10
                    // uses the ...UntilDataModel10 shape.
                    if (model is AppointmentRule && metadata.datamodelVersion <= 10)
                    {
                        model =
                            JsonConvert.DeserializeObject<AppointmentRuleUntilDataModel10>(element,
                                jsonSerializerSettings);
                    }
                    else if (model is AppointmentRule && metadata.datamodelVersion <= 15)
                    {
                        model =
                            JsonConvert.DeserializeObject<AppointmentRuleUntilDataModel15>(element,
                                jsonSerializerSettings);
                    }

                    if (model is Appointment && metadata.datamodelVersion <= 10)
                    {
                        model =
                            JsonConvert.DeserializeObject<AppointmentUntilDataModel10>(element,
                                jsonSerializerSettings);
                    }
                    else if (model is Appointment && metadata.datamodelVersion <= 11)
                    {
                        model =
                            JsonConvert.DeserializeObject<AppointmentUntilDataModel11>(element,
                                jsonSerializerSettings);
                    }
                    else if (model is Appointment && metadata.datamodelVersion <= 15)
                    {
                        model =
                            JsonConvert.DeserializeObject<AppointmentUntilDataModel15>(element,
                                jsonSerializerSettings);
                    }

                    if (model is Course && metadata.datamodelVersion <= 10)
                    {
                        model =
                            JsonConvert.DeserializeObject<CourseUntilDataModel10>(element,
                                jsonSerializerSettings);
                    }

                    if (model is Student && metadata.datamodelVersion <= 6)
                    {
                        model =
                            JsonConvert.DeserializeObject<StudentUntilDataModel6>(element,
                                jsonSerializerSettings);
                    }

                    // Not an else branch: a version 6 student is read as StudentUntilDataModel6
                    // and then read again here as StudentUntilDataModel12, which replaces the
                    // first result.
                    if (model is Student && metadata.datamodelVersion <= 12)
                    {
                        model =
                            JsonConvert.DeserializeObject<StudentUntilDataModel12>(element,
                                jsonSerializerSettings);
                    }

                    if (model is GradingCriteria && metadata.datamodelVersion <= 16)
                    {
                        model = JsonConvert.DeserializeObject<GradingCriteriaUntilDataModel16>(element, jsonSerializerSettings);
                    }
                    
                    if (model is GradingRecord && metadata.datamodelVersion <= 16)
                    {
                        model = JsonConvert.DeserializeObject<GradingRecordUntilDataModel16>(element,
                            jsonSerializerSettings);
                    }

                    // Same pattern: a version 16 or older grading record is read again as the
                    // version 17 type, which replaces the earlier result.
                    if (model is GradingRecord && metadata.datamodelVersion <= 17)
                    {
                        model = JsonConvert.DeserializeObject<GradingRecordUntilDataModel17>(element,
                            jsonSerializerSettings);
                    }

                    string args = string.Empty;
                    var isValidAndFixes = (model as Model)?.IsValid(ref args);

                    // A null result from a non-Model object also ends up here and stops the
                    // import.
                    if (isValidAndFixes is not { Item1: true } && isValidAndFixes is not { Item2: true })
                    {
                        await ReconnectToDBBackup(dbBackup);
                        // The line index starts at 0 and counts every record of the current file,
                        // so the message shows its zero-based position.
                        args = Resources.SyncErrorLine + ": " + line + " " + args;
                        await _messageBoxService.ShowAsync(
                            string.Format(Resources.SyncErrorDataNotValid, pair.Value.Name, args),
                            Resources.SyncDownloadFailedCaption);
                        return false;
                    }

                    // Records that are only fixable, not valid, are skipped without stopping the
                    // import.
                    if (isValidAndFixes is { Item1: true })
                        Import(model);

                    line++;
                }
            }

            return true;
        }
    }
}
