using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using DrateTo.Common;
using DrateTo.ServiceInterfaces;
using DrateTo.TeacherStudio.Localization;
using DrateTo.TeacherStudio.Models;
using DrateTo.TeacherStudio.ServiceInterfaces;
using Microsoft.Extensions.DependencyInjection;
using SQLite;

namespace DrateTo.TeacherStudio.Services;

public partial class DataService : IDataService
{
	/// <summary>
	/// Walks up the ancestry links until a course has no parent. The result is the topmost
	/// ancestor, or null when the course itself has no parent. A cycle in the ancestry table would
	/// make this loop forever.
	/// </summary>
	public Course? GetRootCourse(Course course)
	{
		Course? root = null;
		CourseAncestry? ancestry;
		var courseId = course.id;
		do
		{
			ancestry = _courseAncestries!.Where(courseAncestry => courseAncestry.courseId == courseId).FirstOrDefault();
			if (ancestry != null)
			{
				root = _coursesWithTerms!.FirstOrDefault(course_ => course_.id == ancestry!.parentId);
				courseId = ancestry!.parentId;
			}
		} while (ancestry != null);
		return root;
	}
		
	public IList<Course> GetTerms(Course course)
	{
		return GetTerms(course.id);
	}

	/// <summary>
	/// Returns the full chain: ancestors from the root downwards, then the course itself, then
	/// descendants following the first child found at each level. For example, root A, middle B and
	/// child C, called with B, gives [A, B, C].
	/// </summary>
	public IList<Course> GetTerms(int courseId)
	{
		List<Course> terms = [];
		CourseAncestry? ancestry;
		var initialId = courseId;
		do
		{
			ancestry = _courseAncestries!.Where(courseAncestry => courseAncestry.courseId == courseId)
				.FirstOrDefault();
			if (ancestry != null)
			{
				// Inserting at index 0 keeps the ancestors ordered from the root down while the
				// loop climbs upward.
				terms.Insert(0, _coursesWithTerms!.FirstOrDefault(course_ => course_.id == ancestry!.parentId)!);
				courseId = ancestry!.parentId;
			}
		} while (ancestry != null);

		// The course itself is read from the database, not from the cached list.
		var cursus = _connection!.Get<Course>(initialId);
		terms.Add(cursus);

		courseId = initialId;
		do
		{
			// Only the first child at each level is followed, so sibling branches are not
			// included.
			ancestry = _courseAncestries!.Where(courseAncestry => courseAncestry.parentId == courseId).FirstOrDefault();
			if (ancestry != null)
			{
				terms.Add(GetCourse(ancestry.courseId));
				courseId = ancestry!.courseId;
			}
		} while (ancestry != null);
		return terms;
	}

	public Checklist? GetTodoList(Appointment appointment)
	{
		return _checklists!.Where(checklist => checklist.appointmentFK == appointment.id).FirstOrDefault();
	}

	/// <summary>
	/// Joins the entry remarks with newlines. An empty remark adds nothing, and no newline is added
	/// while the text built so far is still empty.
	/// </summary>
	public string GetTodos(Checklist checklist)
	{
		var todos = string.Empty;
		foreach (var checklistEntry in GetChecklistEntries(checklist))
		{
			if (!string.IsNullOrEmpty(todos))
			{
				todos += Environment.NewLine;
			}
			todos += checklistEntry.remark;
		}
		return todos;
	}

	public bool HasAppointments()
	{
		return _appointments!.Any();
	}

	public bool HasAppointments(Course course)
	{
		return GetAppointmentRules(course).Count > 0;
	}

	public bool HasBeenExamined(GradingCriteria gradingCriteria, CourseMembership courseMembership)
	{
		return GetGradingRecord(gradingCriteria, courseMembership) != null;
	}

	public bool HasBeenExaminedInThisLesson(GradingCriteria gradingCriteria, Attendance attendance)
	{
		return GetGradingRecord(gradingCriteria, attendance) != null;
	}

	/// <summary>
	/// Returns true as soon as any attendance of the appointment has a grading record. The loop
	/// over criteria only guards against the case where the course has no non-category criteria, in
	/// which case the result is false.
	/// </summary>
	public bool HasGrades(Course course, Appointment appointment)
	{
		var gradingCriterias = GetGradingCriterias(course);
		var currentGradingCriterias = gradingCriterias.Where(gradingCriteria => !gradingCriteria.isCategory);
		var attendances = _attendances!.Where(attendance => attendance.appointmentFK == appointment.id).ToList();
		foreach (var currentGradingCriteria in currentGradingCriterias)
		{
			foreach (var attendance in attendances)
			{
				if (_gradingRecords!.Any(gradingRecord => gradingRecord.attendanceFK == attendance.id))
				{
					return true;
				}
			}
		}
		return false;
	}

	/// <summary>
	/// GetTerms always contains the course itself, so more than one entry means at least one
	/// ancestor or descendant exists.
	/// </summary>
	public bool HasTerms(Course course)
	{
		return GetTerms(course).Count > 1;
	}
		
	/// <summary>
	/// StoreTimeSpanAsTicks is set through reflection so TimeSpan columns are not stored as ticks.
	/// Foreign keys are on for every connection.
	/// </summary>
	private SQLiteConnection CreateConnection()
	{
		SQLiteConnection connection = new(DBPath, false);
		typeof(SQLiteConnection).GetProperty(@"StoreTimeSpanAsTicks")!.SetValue(connection, false);
		connection.Execute("PRAGMA foreign_keys = ON");
		return connection;
	}

	private async Task<SQLiteAsyncConnection> CreateAsyncConnection()
	{
		SQLiteAsyncConnection asyncConnection = new(DBPath, false);
		var connection = asyncConnection.GetConnection();
		typeof(SQLiteConnection).GetProperty(@"StoreTimeSpanAsTicks")!.SetValue(connection, false);
		await asyncConnection.ExecuteAsync("PRAGMA foreign_keys = ON");
		return asyncConnection;
	}

	/// <summary>
	/// Reads the numbered files "db_1", "db_2", and so on, plus their demo-data counterparts, until
	/// a file is missing. A missing file (an IOException) ends the loop and returns what was
	/// collected. stopAtPass stops after that pass, including it.
	/// </summary>
	private async Task<IList<string>> GenerateExecutionLinesFromFile(bool includeDemoData,
		int beginAtPass = 1,
		int? stopAtPass = null)
	{
		var executionLines = new List<string>();
		var pass = beginAtPass;
		var filesToGo = true;
		while (filesToGo)
		{
			try
			{
				await CollectLines("Data/db_", executionLines, pass);
				if (includeDemoData && !_settingsService.DemoDataDeleted)
				{
					await CollectLines("Data/data_", executionLines, pass);
					// German demo data is added on top of the generic demo data, within the same
					// pass.
					if (_settingsService.Language == "de")
					{
						await CollectLines("Data/de_data_", executionLines, pass);
					}
				}

				if (stopAtPass.HasValue && stopAtPass.Value == pass)
				{
					return executionLines;
				}

				pass++;
			}
			catch (Exception ex)
			{
				if (ex is FileNotFoundException or IOException)
				{
					return executionLines;
				}
				throw;
			}
		}
		return executionLines;
	}

	private async Task CollectLines(string uriBase, List<string> lines, int pass)
	{
		IoC.GetService<IStorageService>();
		var uri = $"{uriBase}{pass}";
		var fileLines = await _assetsService.ReadLinesFromFileAsync(uri);
		lines.AddRange(fileLines);
	}

	/// <summary>
	/// Spaces the rule's appointments from newFirstDay, every 14 days when frequency is 5 and every
	/// 7 days otherwise. For example, with a first day of Monday the 1st and a weekly rule, the
	/// appointments fall on the 1st, 8th and 15th. Appointments keep their table order, and each
	/// becomes a single-day appointment.
	/// </summary>
	private void RescheduleWeeklyDemoAppointments(SQLiteConnection connection, AppointmentRule appointmentRule, DateTime newFirstDay, DateTime newLastDay)
	{
		appointmentRule.firstDay = newFirstDay;
		appointmentRule.lastDay = newLastDay;
		var increment = appointmentRule.frequency == 5 ? 14 : 7;
		var appointments = connection.Table<Appointment>().Where(appointment => appointment.appointmentruleFK == appointmentRule.id)
			.ToList();
		for (var i = 0; i < appointments.Count; i++)
		{
			var appointment = appointments[i];
			appointment.firstDay = newFirstDay.AddDays(increment * i);
			appointment.lastDay = appointment.firstDay;
			UpdateObject(connection, appointment);
		}
		// The cached list is refreshed so later lookups see the new dates.
		_appointments = connection.Table<Appointment>().ToImmutableList();
		UpdateObject(connection, appointmentRule);
		var gradingRecords = connection.Table<GradingRecord>().ToImmutableList();
		// Every grading record that is tied to an attendance is moved to its appointment's date,
		// not only the ones for this rule.
		foreach (var gradingRecord in gradingRecords)
		{
			if (gradingRecord.attendanceFK.HasValue)
			{
				var attendance = connection.Get<Attendance>(gradingRecord.attendanceFK.Value);
				var appointment = connection.Get<Appointment>(attendance.appointmentFK);
				gradingRecord.date = appointment.firstDay.Date;
				connection.Update(gradingRecord);
			}
		}
	}

	/// <summary>
	/// Moves oldDate into the current year and the current week number while keeping its weekday. A
	/// result on a weekend is shifted by two days.
	/// </summary>
	private DateTime GetMatchingDateForCurrentWeek(DateTime now, DateTime oldDate)
	{
		var yearDelta = now.Year - oldDate.Year;
		var weekDelta = DateTimeExtensions.WeekOfYear(now) - DateTimeExtensions.WeekOfYear(oldDate);
		var matchingDate = oldDate.AddYears(yearDelta).AddDays(weekDelta * 7);
		if (matchingDate.IsWeekEnd())
		{
			matchingDate = matchingDate.AddDays(2);
		}
		return matchingDate;
	}

	/// <summary>
	/// Runs the script lines in one transaction with foreign keys off, so statements that rebuild
	/// or reorder tables are not rejected mid-way. A line starting with "#check_N" opens a block
	/// that is skipped when importedVersion is already at or past that block's threshold;
	/// "#endcheck" closes it. When importedVersion is null every comparison is false, so no block
	/// is skipped by version.
	/// </summary>
	private async Task ExecuteLinesAsync(
		SQLiteAsyncConnection asyncConnection,
		IList<string> allLines,
		int? importedVersion = null
	)
	{
		var operation = string.Empty;
		var caption = string.Empty;
		// Foreign keys are turned back on only after the transaction succeeds; on failure the
		// exception is rethrown before that line.
		await asyncConnection.ExecuteAsync("PRAGMA foreign_keys = OFF");
		try
		{
			await asyncConnection.RunInTransactionAsync(connection =>
			{
				ImmutableList<AppointmentRuleUntilDataModel15>? appointmentRulesBefore16 = null;
				ImmutableList<AppointmentUntilDataModel15>? appointmentsBefore16 = null;
				ImmutableList<GradingRecordUntilDataModel17>? gradingRecordsBefore18 = null;
				// skip stays true from a "#check" line until the next "#endcheck", so blocks
				// cannot be nested.
				var skip = false;
				foreach (var line in allLines.Where(line_ =>
					         !string.IsNullOrEmpty(line_) && !line_.StartsWith("--") &&
					         !string.IsNullOrEmpty(line_)))
				{
					var executionLine = line;
					// Lines starting with "#" are directives and are never executed as SQL,
					// including "#endcheck" itself.
					var add = !executionLine.StartsWith("#");
					if (executionLine.StartsWith("#check"))
					{
						var version = executionLine.Split(@"_")[1];
						if (version == "1" && importedVersion >= 11)
						{
							skip = true;
						}
						if (version == "2" && importedVersion >= 12)
						{
							skip = true;
						}
						if (version == "3" && importedVersion >= 13)
						{
							skip = true;
						}
						// Block 4 uses a threshold of 6, unlike the others, which follow version +
						// 10.
						if (version == "4" && importedVersion >= 6)
						{
							skip = true;
						}
						if (version == "5" && importedVersion >= 15)
						{
							skip = true;
						}
						if (version == "6")
						{
							if (importedVersion >= 16)
							{
								skip = true;
							}
							else
							{
								// The old rows must be read before the block's statements run,
								// because the migration afterwards needs the startsAt/endsAt
								// values. A database without the startsAt column has no old
								// layout, so the block is skipped instead of failing.
								try
								{
									connection.Query<AppointmentRuleUntilDataModel15>(
										"SELECT startsAt FROM AppointmentRule");
									connection.Query<AppointmentUntilDataModel15>("SELECT startsAt FROM Appointment");
									appointmentRulesBefore16 = connection.Table<AppointmentRuleUntilDataModel15>()
										.ToImmutableList();
									appointmentsBefore16 =
										connection.Table<AppointmentUntilDataModel15>().ToImmutableList();
								}
								catch (SQLiteException ex)
								{
									if (ex.Message.Equals("no such column: startsAt"))
									{
										skip = true;
									}
									else
									{
										throw;
									}
								}
							}
						}

						if (version == "7" && importedVersion >= 17)
						{
							skip = true;
						}
						if (version == "8")
						{
							if (importedVersion >= 18)
							{
								skip = true;
							}
							else
							{
								// Grading records are captured in their old shape before block 8
								// changes the table, and are handed to MigrateGradesFrom17To18 at
								// "#endcheck_8".
								gradingRecordsBefore18 = connection
									.Query<GradingRecordUntilDataModel17>("SELECT * FROM GradingRecord")
									.ToImmutableList();
							}
						}
						if (version == "9")
						{
							if (importedVersion >= 19)
							{
								skip = true;
							}
							else
							{
								var courses = connection.Table<Course>().ToList();
								var gradingCriterias = connection.Table<GradingCriteria>().ToList();
							}
						}
					}

					if (executionLine.StartsWith("#endcheck"))
					{
						if (executionLine.Contains("_"))
						{
							var version = executionLine.Split("_")[1];
							// Migration runs only after the block's statements have been executed,
							// so the new columns exist when the old values are written into them.
							if (version == "6" && skip == false)
							{
								MigrateAppointmentsFrom15To16(
									connection,
									appointmentRules: appointmentRulesBefore16!,
									appointments: appointmentsBefore16!);
							}
							if (version == "8" && skip == false)
							{
								MigrateGradesFrom17To18(
									connection,
									gradingRecordsBefore18!);
							}
						}

						// Every "#endcheck" resets skip, even one without a version suffix.
						skip = false;
					}

					if (add && !skip)
					{
						// Each line containing the placeholder gets its own fresh Guid.
						if (executionLine.Contains("%%metadata_id%%"))
						{
							executionLine = executionLine.Replace("%%metadata_id%%", Guid.NewGuid().ToString());
						}

						connection.Execute(executionLine);
					}
				}

				return;
			});
		}
		catch (Exception ex)
		{
			caption = Resources.DatabaseMigrationErrorCaption;
			var schemaVersion = GetSchemaVersion();
			var dataModelVersion = DetermineDataModelVersion();
			operation = string.Format(Resources.DatabaseMigrationErrorMessage,
				importedVersion, 18, _settingsService.DataModelVersion, schemaVersion, dataModelVersion) +
				$"\n{ex.Message}\n{ex.StackTrace}";
			await _messageBoxService.ShowAsync(operation, caption);
			throw;
		}
		await asyncConnection.ExecuteAsync("PRAGMA foreign_keys = ON");
	}

	/// <summary>
	/// Overwrites the schedule fields of an already-existing new-layout rule with the same id. The
	/// frequency comes from the old repetition type.
	/// </summary>
	public AppointmentRule MigrateLessonRule(
		SQLiteConnection connection,
		AppointmentRuleUntilDataModel15 oldAppointmentRule,
		DateTime firstDay,
		DateTime lastDay,
		TimeSpan startTime,
		TimeSpan endTime)
	{
		var appointmentRule = connection.Get<AppointmentRule>(oldAppointmentRule.id);
		appointmentRule.firstDay = firstDay;
		appointmentRule.lastDay = lastDay;
		appointmentRule.startTime = startTime;
		appointmentRule.endTime = endTime;
		appointmentRule.isDouble = oldAppointmentRule.isDouble;
		appointmentRule.frequency =
			(int)oldAppointmentRule.repetitiontypeFK.GetAppointmentRuleRepetition();
		connection.Update(appointmentRule);
		return appointmentRule;
	}

	/// <summary>
	/// An appointment is marked disconnected when it lies outside the rule's date range, has
	/// different times, or has a room of its own that differs from the rule's room.
	/// </summary>
	public Appointment MigrateLesson(
		SQLiteConnection connection,
		AppointmentUntilDataModel15 oldAppointment,
		AppointmentRule newAppointmentRule)
	{
		var appointment = connection.Get<Appointment>(oldAppointment.id);
		appointment.isCancelled = !string.IsNullOrEmpty(oldAppointment.cancellation);
		appointment.cancellation = oldAppointment.cancellation;
		appointment.isAllDay = oldAppointment.startsAt.LegacyIsAllDay(oldAppointment.endsAt);
		appointment.firstDay = oldAppointment.startsAt.Date;
		// All-day lessons are collapsed to a single day.
		appointment.lastDay =
			appointment.isAllDay ? appointment.firstDay : oldAppointment.endsAt.Date;
		appointment.startTime = oldAppointment.startsAt.TimeOfDay;
		appointment.endTime = oldAppointment.endsAt.TimeOfDay;
		appointment.courseFK = newAppointmentRule.courseFK;
		appointment.isDouble = oldAppointment.isDouble;
		appointment.oneNotePage = oldAppointment.oneNotePage;
		appointment.preparations = oldAppointment.preparations;
		if (!string.IsNullOrEmpty(oldAppointment.room))
		{
			appointment.room = oldAppointment.room;
		}
		else
		{
			appointment.room = newAppointmentRule.room;
		}
		appointment.isDisconnected =
			appointment.firstDay < newAppointmentRule.firstDay ||
			appointment.lastDay > newAppointmentRule.lastDay ||
			appointment.startTime != newAppointmentRule.startTime ||
			appointment.endTime != newAppointmentRule.endTime ||
			!string.IsNullOrEmpty(appointment.room) && appointment.room != newAppointmentRule.room;
		connection.Update(appointment);
		return appointment;
	}

	/// <summary>
	/// Old non-lesson rules always become frequency 1.
	/// </summary>
	public AppointmentRule MigrateAppointmentRule(
		SQLiteConnection connection,
		AppointmentRuleUntilDataModel15 oldAppointmentRule)
	{
		var appointmentRule = connection.Get<AppointmentRule>(oldAppointmentRule.id);
		appointmentRule.firstDay = oldAppointmentRule.startsAt.Date;
		appointmentRule.lastDay = oldAppointmentRule.endsAt.Date;
		appointmentRule.startTime = oldAppointmentRule.startsAt.TimeOfDay;
		appointmentRule.endTime = oldAppointmentRule.endsAt.TimeOfDay;
		appointmentRule.frequency = 1;
		appointmentRule.isAllDay = oldAppointmentRule.LegacyIsAllDay();
		appointmentRule.cancelsLessons = oldAppointmentRule.cancelsLessons;
		connection.Update(appointmentRule);
		return appointmentRule;
	}

	public Appointment MigrateAppointment(
		SQLiteConnection connection,
		AppointmentUntilDataModel15 oldAppointment,
		AppointmentRule newAppointmentRule)
	{
		var appointment = connection.Get<Appointment>(oldAppointment.id);
		appointment.isCancelled = !string.IsNullOrEmpty(oldAppointment.cancellation);
		appointment.cancellation = oldAppointment.cancellation;
		appointment.isAllDay = oldAppointment.startsAt.LegacyIsAllDay(oldAppointment.endsAt);
		appointment.firstDay = oldAppointment.startsAt.Date;
		appointment.lastDay =	oldAppointment.endsAt.Date;
		appointment.startTime = oldAppointment.startsAt.TimeOfDay;
		appointment.endTime = oldAppointment.endsAt.TimeOfDay;
		if (!string.IsNullOrEmpty(oldAppointment.room))
		{
			appointment.room = oldAppointment.room;
		}
		else
		{
			appointment.room = newAppointmentRule.room;
		}
		appointment.isDisconnected =
			appointment.firstDay < newAppointmentRule.firstDay ||
			appointment.lastDay > newAppointmentRule.lastDay ||
			appointment.startTime != newAppointmentRule.startTime ||
			appointment.endTime != newAppointmentRule.endTime ||
			!string.IsNullOrEmpty(appointment.room) && appointment.room != newAppointmentRule.room;
		connection.Update(appointment);
		return appointment;
	}
}
