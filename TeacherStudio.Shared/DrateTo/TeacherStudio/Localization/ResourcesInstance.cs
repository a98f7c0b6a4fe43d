namespace DrateTo.TeacherStudio.Localization
{
    public partial class ResourcesInstance
    {
        /// <summary>
        /// Both languages take two arguments, {0} for the count of fixed first names and {1} for
        /// last names. With 2 and 5 the English text reads "Fixed 2 empty first names and 5 empty
        /// last names.", and swapping the arguments swaps the counts without any error.
        /// </summary>
        public string FixDataBaseNames => _language switch
        {
            "de" => "{0} leere Vornamen und {1} leere Nachnamen eingetragen",
            _ => "Fixed {0} empty first names and {1} empty last names."
        };

        /// <summary>
        /// Properties written with an if-statement and those written with a switch expression
        /// behave the same. "de" is the only language given its own text, and every other value
        /// falls back to English.
        /// </summary>
        public string ExcelExportIncludeCourseBook
        {
            get
            {
                if (_language == "de")
                {
                    return "Kursbuch";
                }

                return "Course book";
            }
        }

        public string ExcelExportStepCourseBook
        {
            get
            {
                if (_language == "de")
                {
                    return "Kursbuch...";
                }

                return "Course book...";
            }
        }

        public string AboutSettings
        {
            get
            {
                if (_language == "de")
                {
                    return "Über";
                }

                return "About";
            }
        }

        public string Eula
        {
            get
            {
                if (_language == "de")
                {
                    return "Endbenutzer-Lizenzvertrag";
                }

                return "End User License Agreement";
            }
        }

        public string PrivacyPolicy
        {
            get
            {
                if (_language == "de")
                {
                    return "Datenschutzerklärung";
                }

                return "Privacy Policy";
            }
        }

        public string CourseBookDate
        {
            get
            {
                if (_language == "de")
                {
                    return "Datum";
                }

                return "Date";
            }
        }

        public string CourseBookSinglePeriod
        {
            get
            {
                if (_language == "de")
                {
                    return "Einzelstunde";
                }

                return "Single period";
            }
        }

        public string CourseBookDoublePeriod
        {
            get
            {
                if (_language == "de")
                {
                    return "Doppelstunde";
                }

                return "Double period";
            }
        }

        public string CourseBookTopic
        {
            get
            {
                if (_language == "de")
                {
                    return "Thema";
                }

                return "Topic";
            }
        }

        public string CourseBookDescription
        {
            get
            {
                if (_language == "de")
                {
                    return "Beschreibung";
                }

                return "Description";
            }
        }

        /// <summary>
        /// The "a)" and "b)" prefixes on this label and CourseBookRemarks are part of the text, so
        /// the course book columns show them as written.
        /// </summary>
        public string CourseBookMissingStundents
        {
            get
            {
                if (_language == "de")
                {
                    return "a) Fehlende Schüler";
                }

                return "a) Missing students";
            }
        }

        public string CourseBookRemarks
        {
            get
            {
                if (_language == "de")
                {
                    return "b) Bemerkungen";
                }

                return "b) Remarks";
            }
        }

        public string CourseBookSignature
        {
            get
            {
                if (_language == "de")
                {
                    return "Zeichen";
                }

                return "Signature";
            }
        }

        public string NotificationCatgegorySync
        {
            get
            {
                if (_language == "de")
                {
                    return "Synchronisierung";
                }

                return "Synchronization";
            }
        }

        public string ShareBackup
        {
            get
            {
                if (_language == "de")
                {
                    return "Sicherung teilen";
                }

                return "Share backup";
            }
        }

        public string HintBoxCSVImportTextiOS
        {
            get
            {
                if (_language == "de")
                {
                    return "Um den Import zu starten, öffnest du deine CSV-Datei per AirDrop in TeacherStudio.";
                }

                // AirDrop is named in both languages, so this hint fits only the iOS build that
                // shows it.
                return "To start the import open your CSV-file via AirDrop in TeacherStudio.";
            }
        }

        public string OpenCSVExampleFile
        {
            get
            {
                if (_language == "de")
                {
                    return "Beispieldatei öffnen";
                }

                return "Open example file";
            }
        }

        public string ShareBackupBody
        {
            get
            {
                if (_language == "de")
                {
                    return "Diese TeacherStudio-Sicherung ist verschlüsselt und kann auf anderen Gerät mit TeacherStudio importiert werden.";
                }

                return "This is an encrypted TeacherStudio backup which can be imported on another device with TeacherStudio.";
            }
        }

        public string HintBoxCSVImportHeaderXF
        {
            get
            {
                if (_language == "de")
                {
                    // The German sample rows use day-first dates such as 12.04.1990, while the
                    // English sample below uses month-first dates such as 03/31/1987. Whatever
                    // parses the import has to accept the format shown to each language.
                    return "Schüler können mittels einer CSV-Datei eingelesen werden. Diese muss folgendes Format haben.\n\n" +
                           "Vorname,Nachname,Adresse,Geburtsdatum,Email,Telefon\n\n" +
                           "Jutta,Schmidt,Mauerweg 12 13456 Berlin,12.04.1990,jutta@mail.example,48583835\n" +
                           "Bernd,Müller,Schönwalder Straß4 5 12634,3.6.1992,bernd@mail.example,857485\n" +
                           "Max,Mustermann,Hamburg,11.04.94,max@mail.example,93872905\n" +
                           "Michaela,Musterfrau,Winkelgasse 4 11456 Hamburg,05.01.1993,michaela@mail.example,1564073\n\n" +
                           "Vorname und Nachname sind obligatorisch.";
                }

                // Each sample row keeps the header's six comma-separated columns in the same
                // order, so addresses are written without commas here. A comma inside a field
                // would shift every later column.
                return "Students can by imported with a CSV-file which is formatted like this:\n\n" +
                       "Firstname,Lastname,Address,Birthday,Email,Phone\n\n" +
                       "Jennifer,Jones,14543 Bostonstreet,03/31/1987,jennifer@mail.example,45643356\n" +
                       "Ben,Miller,15435 Denver,06/23/1984,ben@mail.example,4857843784\n" +
                       "Max,Madlock,Stanley Boulevard 12455,1/4/1978,max@mail.example,9889574\n" +
                       "Mandy,Moore,New York,12/04/1982,mandy@mail.example,87225455\n\n" +
                       "Firstname and Lastname are mandatory.";
            }
        }

        public string CheckForUnexcusedAbsence
        {
            get
            {
                if (_language == "de")
                {
                    // The threshold of 3 here and in the three settings below is plain text.
                    // Changing the count used for the notice does not update these labels.
                    return "Bei 3 unentschuldigten Abwesenheiten benachrichtigen";
                }

                return "Notify when a student is absent without excuse 3x";
            }
        }

        public string CheckForUnexcusedLateness
        {
            get
            {
                if (_language == "de")
                {
                    return "Bei 3 unentschuldigten Verspätungen benachrichtigen";
                }

                return "Notify when a student is late 3x";
            }
        }

        public string CheckForNoHomework
        {
            get
            {
                if (_language == "de")
                {
                    return "Bei 3 vergessenen Hausarbeiten benachrichtigen";
                }

                return "Notify when a student did not do homework 3x";
            }
        }

        public string CheckForNoMaterial
        {
            get
            {
                if (_language == "de")
                {
                    return "Bei 3x vergessenem Material benachrichtigen";
                }

                return "Notify when a student did not bring material 3x";
            }
        }

        /// <summary>
        /// The four attendance notices share the argument order {0}, {1}, {2} in both languages.
        /// German puts {2} before the verb, so callers must pass arguments by position and not rely
        /// on word order.
        /// </summary>
        public string NotificationUnexcusedAbsence
        {
            get
            {
                if (_language == "de")
                {
                    // {0} is the student, {1} the count, and {2} the course or subject, the same
                    // as in the other notices.
                    return "{0} hat {1}x unentschuldigt in {2} gefehlt.";
                }

                return "{0} was absent without excuse {1}x in {2}.";
            }
        }

        public string NotificationUnexcusedLateness
        {
            get
            {
                if (_language == "de")
                {
                    return "{0} war {1}x unentschuldigt in {2} verspätet.";
                }

                return "{0} was late without excuse {1}x in {2}.";
            }
        }

        public string NotificationNoHomework
        {
            get
            {
                if (_language == "de")
                {
                    return "{0} hatte {1}x keine Hausarbeiten in {2}.";
                }

                return "{0} did not bring homework {1}x in {2}.";
            }
        }

        public string NotificationNoMaterial
        {
            get
            {
                if (_language == "de")
                {
                    return "{0} hatte {1}x kein Material  in {2} dabei.";
                }

                return "{0} did not bring material {1}x in {2}.";
            }
        }

        public string NotificationCatgegoryStudent
        {
            get
            {
                if (_language == "de")
                {
                    return "Schüler";
                }

                return "Student";
            }
        }

        public string FavorStudentsWhenRounding
        {
            get
            {
                if (_language == "de")
                {
                    return "Bevorteile Schüler beim Runden auf Noten";
                }

                return "Favor students when rounding to grades";
            }
        }

        public string ShowGradesList
        {
            get
            {
                if (_language == "de")
                {
                    return "Liste anzeigen";
                }

                return "Show list";
            }
        }

        public string ShowGradesTable
        {
            get
            {
                if (_language == "de")
                {
                    return "Tabelle anzeigen";
                }

                return "Show table";
            }
        }

        public string MiscSettings
        {
            get
            {
                if (_language == "de")
                {
                    return "Weitere Einstellungen";
                }

                return "Miscellaneous settings";
            }
        }

        public string SyncPasswordHint
        {
            get
            {
                if (_language == "de")
                {
                    // Names the rule the backup settings rely on: data cannot be restored without
                    // the password.
                    return "Alle Sicherungen müssen mit einem Passwort ver- und wieder entschlüsselt werden. Bei Verlust des Passworts können die Daten nicht wiederhergestellt werden.";
                }

                return "All backups have to be encrypted and decrypted with a password. Without this password the data can't be restored.";
            }
        }

        public string AutomaticBackupDaily
        {
            get
            {
                if (_language == "de")
                {
                    // The escaped quotes wrap {0}, so the folder name shows in quotes. A folder
                    // name that contains quotes will show them nested.
                    return "Täglich automatisch in den Ordner \"{0}\" sichern";
                }

                return "Daily automatic backup in folder \"{0}\"";
            }
        }

        public string ChangeFolder
        {
            get
            {
                if (_language == "de")
                {
                    return "Anderen Ordner wählen";
                }

                return "Change folder";
            }
        }

        public string OpenFolder
        {
            get
            {
                if (_language == "de")
                {
                    return "Ordner öffnen";
                }

                return "Open folder";
            }
        }

        public string ConnectToCalendarHeader
        {
            get
            {
                if (_language == "de")
                {
                    return "Termine aus Cloud-Dienst abrufen";
                }

                return "Retrieve appointments from a cloud service";
            }
        }

        public string ConnectToCalendarText
        {
            get
            {
                if (_language == "de")
                {
                    return "Du kannst bestehende Kalender-Dienste in TeacherStudio einbinden.\n\nSo können Termine, die im Dienst hinterlegt wurden, in TeacherStudio angezeigt werden.";
                }

                return "You can connect TeacherStudio to existing online calendar services.\n\nThis way you can see your events in TeacherStudio alongside your lessons.";
            }
        }

        public string FixOprhanedGradingCriterias
        {
            get
            {
                if (_language == "de")
                {
                    // {0} is the count of removed items.
                    return "{0} verwaiste Note(n) entfernt";
                }

                return "Pruned {0} orphaned grade(s)";
            }
        }

        public string FixOprhanedGradingRecords
        {
            get
            {
                if (_language == "de")
                {
                    // {0} is the count of removed entries.
                    return "{0} verwaiste Benotungen entfernt";
                }

                return "Pruned {0} orphaned grade entries(s)";
            }
        }

        public string MicrosoftAccount
        {
            get
            {
                if (_language == "de")
                {
                    return "Mit Microsoft Konto anmelden";
                }

                return "Sign in with Microsoft account";
            }
        }

        public string GoogleAccount
        {
            get
            {
                if (_language == "de")
                {
                    // The "(deprecated)" marker is part of the text in both languages, not added
                    // by the UI.
                    return "Mit Google Konto anmelden (veraltet)";
                }

                return "Sign in with Google account (deprecated)";
            }
        }

        public string RefreshCalendar => _language switch
        {
            "de" => "Termine aus Cloud aktualisieren",
            _ => "Refresh appointments from cloud service"
        };

        public string GetCloudAppointmentsFailedCaption => _language switch
        {
            "de" => "Fehler beim Laden von Cloudterminen",
            _ => "Loading of cloud appointments failed"
        };

        public string ChooseCalendars => _language switch
        {
            "de" => "Kalender auswählen",
            _ => "Choose calendars"
        };

        /// <summary>
        /// Describes the behavior when the calendar selection is empty: the primary calendar is
        /// loaded instead.
        /// </summary>
        public string ChooseCalendarHint => _language switch
        {
            "de" => "Wenn kein Kalender ausgewählt wird, wird der primäre Kalender geladen",
            _ => "When no calendar is chosen the primary calendar will be loaded."
        };

        public string EditLessonPlanQuick => _language switch
        {
            "de" => "Schnell bearbeiten",
            _ => "Quick edit"
        };

        public string NotEnoughAvailableCloudSpace => _language switch
        {
            "de" => "Zu wenig Cloud-Speicherplatz",
            _ => "Cloud storage quota reached"
        };

        /// <summary>
        /// {0} is inserted as given, so the caller decides how the storage size is formatted.
        /// </summary>
        public string NotEnoughAvailableCloudSpaceDescription => _language switch
        {
            "de" => "Der Cloud-Speicherplatz ({0}) reicht nicht mehr aus, um die Sicherung zu speichern.",
            _ => "The available storage space on your cloud drive ({0}) is not sufficient to upload backups."
        };

        public string AddCourseError => _language switch
        {
            "de" => "Kurs konnte nicht angelegt werden",
            _ => "Course could not be created"
        };

        /// <summary>
        /// The error text in {0} follows two line breaks so that it starts on its own paragraph in
        /// both languages.
        /// </summary>
        public string AddCourseErrorDescription => _language switch
        {
            "de" => "Bei Anlage des Kurses ist ein Fehler aufgetreten:\n\n{0}",
            _ => "The creation of the course failed due to an error:\n\n{0}"
        };

        public string SearchFilterForActiveStudents => _language switch
        {
            "de" => "Nur aktive Schüler anzeigen",
            _ => "Only show active students"
        };

        /// <summary>
        /// The tooltip limits the filter to non-archived courses of the current term.
        /// </summary>
        public string SearchFilterForActiveStudentsTooltip => _language switch
        {
            "de" => "Zeigt nur Schüler, die sich in nicht archivierten Kursen des jeweils aktuellsten Zeitraums befinden.",
            _ => "Only shows students in non archived courses of the current term."
        };

        /// <summary>
        /// {0} is the expected size and {1} the actual size, in that order in both languages.
        /// </summary>
        public string BackupFailedWrongFilesize => _language switch
        {
            "de" => "Sicherung fehlgeschlagen: Die Dateigröße der Sicherung ist nicht korrekt. Erwartet: {0} Tatsächlich: {1}",
            _ => "Backuo failed. The filesize of the backup is not valid. Expected: {0} Actual: {1}"
        };

        /// <summary>
        /// {0} is the backup name, shown inside quotes.
        /// </summary>
        public string BackupNotValid => _language switch
        {
            "de" => "Die Sicherung \"{0}\" wurde erstellt, ist, aber nicht valide.",
            _ => "The backup \"{0}\" has been create but is not valid."
        };

        public string AppointmentDescriptionWatermark => _language switch
        {
            "de" => "Beschreibung eingeben...",
            _ => "Enter description..."
        };

        public string AppointmentChangeLocation => _language switch
        {
            "de" => "Ort / Raum ändern",
            _ => "Change location / room"
        };

        public string AppointmentChangeDay => _language switch
        {
            "de" => "Auf anderen Tag verschieben",
            _ => "Move to different day"
        };
        public string AppointmentChangeTime => _language switch
        {
            "de" => "Uhrzeit anpassen",
            _ => "Change time"
        };

        public string AppointmentChangeColor => _language switch
        {
            "de" => "Farbe ändern",
            _ => "Change color"
        };

        public string AppointmentChange => _language switch
        {
            "de" => "Diesen Termin bearbeiten",
            _ => "Change this appointment"
        };

        public string AppointmentChangeSeries => _language switch
        {
            "de" => "Alle Termine in der Serie bearbeiten",
            _ => "Change all appointments in series"
        };

        public string AppointmentChangeSeriesBeginningHere => _language switch
        {
            "de" => "Diesen und alle folgenden Termine bearbeiten",
            _ => "Change this and all following appointments"
        };

        public string LessonChange => _language switch
        {
            "de" => "Diese Unterrichtsstunde bearbeiten",
            _ => "Change this lesson"
        };

        public string LessonChangeSeries => _language switch
        {
            "de" => "Alle Unterrichtsstunden in dieser Serie bearbeiten",
            _ => "Change all lessons in series"
        };

        public string LessonChangeSeriesBeginningHere => _language switch
        {
            "de" => "Diese und alle folgenden Unterrichtsstunden bearbeiten",
            _ => "Change this and all following lessons"
        };

        public string AppointmentChangeWeekDayBeginningHere => _language switch
        {
            "de" => "Wochentag verändern",
            _ => "Change weekday"
        };

        public string AppointmentEdit => _language switch
        {
            "de" => "Titel / Beschreibung ändern",
            _ => "Change title / description"
        };

        public string AppointmentThis => _language switch
        {
            "de" => "Dieser Termin",
            _ => "This appointment"
        };

        public string AppointmentsFromHere => _language switch
        {
            "de" => "Dieser und alle folgenden Termine",
            _ => "This and all following appointments"
        };

        /// <summary>
        /// {0} and {1} are filled in the same order in every "...Explicit" series text. In German,
        /// "Uhr" follows {1}, so {1} is expected to be a time without its own suffix.
        /// </summary>
        public string AppointmentsFromHereExplicit => _language switch
        {
            "de" => "Dieser und alle folgenden Termine am {0} um {1} Uhr",
            _ => "This and all following appointments on {0} at {1} o'clock"
        };

        public string AppointmentsInSeries => _language switch
        {
            "de" => "Alle Termine dieser Serie",
            _ => "All appointments in this series"
        };

        public string AppointmentsInSeriesExplicit => _language switch
        {
            "de" => "Alle Termine am {0} um {1} Uhr",
            _ => "All appointment on {0} at {1}o'clock"
        };

        public string LessonThis => _language switch
        {
            "de" => "Diese Unterrichtsstunde",
            _ => "This lesson"
        };

        public string LessonsFromHere => _language switch
        {
            "de" => "Diese und alle folgenden Unterrichtsstunden",
            _ => "This and all following lessons"
        };

        public string LessonsFromHereExplicit => _language switch
        {
            "de" => "Diese und alle folgenden Stunden am {0} um {1} Uhr",
            _ => "This and all following lessons on {0} at {1}o'clock"
        };

        public string LessonsInSeries => _language switch
        {
            "de" => "Alle Unterrichtsstunden dieser Serie",
            _ => "All lessons in series"
        };

        public string LessonsInSeriesExplicit => _language switch
        {
            "de" => "Alle Unterrichtsstunden am {0} um {1} Uhr",
            _ => "All lessons on {0} at {1} o'clock"
        };

        public string DatabaseMigrationErrorCaption => _language switch
        {
            "de" => "Fehler bei Datenbankmigration",
            _ => "Database migration error"
        };

        /// <summary>
        /// Five positional arguments {0} to {4} are read in both languages. German omits the comma
        /// after "Settings: {2}" that English has, but both read the same indices.
        /// </summary>
        public string DatabaseMigrationErrorMessage => _language switch
        {
            "de" => "Migration von Version {0} zu {1} war nicht erfolgreich. Settings: {2} Metadata: {3}, ermittelt: {4}",
            _ => "Migration from version {0} to {1} failed. Settings: {2}, Metadata: {3}, determined: {4}"
        };

        public string OpenLessonsOnMouseClickDirectly => _language switch
        {
            "de" => "Unterrichtsstunden bei Mausklick direkt anzeigen",
            _ => "Open lessons directly by clicking"
        };

        public string WebDavAccount => _language switch
        {
            "de" => "Bei WebDAV-Server anmelden",
            _ => "Connect to WebDAV server"
        };

        public string UsernamePlaceholderText => _language switch
        {
            "de" => "Benutzername",
            _ => "Username"
        };

        /// <summary>
        /// Both branches are the same, so this label does not change with the language.
        /// </summary>
        public string ServerUrlPlaceholderText => _language switch
        {
            "de" => "Server-Url",
            _ => "Server-Url"
        };

        /// <summary>
        /// {0} is the URL as entered, shown inside quotes.
        /// </summary>
        public string InvalidUrl => _language switch
        {
            "de" => "Die eingegebene Url \"{0}\" ist ungültig.",
            _ => "The entered Url \"{0}\" is invalid."
        };

        public string DontSaveCredentials => _language switch
        {
            "de" => "Zugangsdaten nicht dauerhaft speichern",
            _ => "Don't save credentials"
        };

        public string DeleteLocalDataAfterUpload => _language switch
        {
            "de" => "Lokale Daten nach Hochladen löschen",
            _ => "Delete local data after upload"
        };

        public string AllowDeleteDatabase => _language switch
        {
            "de" => "Löschen der Datenbank in Seitenleiste freischalten",
            _ => "Activate on demand deletion of data via side menu"
        };

        public string DeleteDatabase => _language switch
        {
            "de" => "Datenbank löschen",
            _ => "Delete database"
        };

        /// <summary>
        /// The English text adds "This can not be undone." while German uses "endgültig" for the
        /// same meaning. Keep both branches in agreement when editing.
        /// </summary>
        public string DeleteDatabaseConfirmation => _language switch
        {
            "de" => "Sollen alle lokalen Daten endgültig gelöscht werden?",
            _ => "Do you want to delete all local data? This can not be undone."
        };

        public string ChoosePhotoFromApp => _language switch
        {
            "de" => "Aus Photos App",
            _ => "From Photos App"
        };

        public string IgnoreCertificateErrors => _language switch
        {
            "de" => "Zertifikatsfehler ignorieren",
            _ => "Ignore certificate errors"
        };

        public string CsvImportError => _language switch
        {
            "de" => "Fehler beim Import",
            _ => "Error while importing"
        };

        /// <summary>
        /// {0} is the number of corrected appointment rules.
        /// </summary>
        public string FixDatabaseAppointmentRulesWrongFormat => _language switch
        {
            "de" => "{0} Terminregeln mit falschem Format korrigiert",
            _ => "Fix {0} appointment rules with wrong format"
        };

        /// <summary>
        /// {0} is the number of corrected appointments.
        /// </summary>
        public string FixDatabaseAppointmentsWrongFormat => _language switch
        {
            "de" => "{0} Termine mit falschem Format korrigiert",
            _ => "Fix {0} appointments with wrong format"
        };

        public string MicrosoftAccountShortDisplayName => _language switch
        {
            "de" => "Microsoft Konto",
            _ => "Microsoft Account"
        };

        public string GoogleAccountShortDisplayName => _language switch
        {
            "de" => "Google Konto",
            _ => "Google Account"
        };

        public string NewLessonIsBlockedWarningTitle => _language switch
        {
            "de" => "Anlage nicht möglich",
            _ => "Lesson can't be created"
        };

        /// <summary>
        /// {0} is the appointment title and appears in quotes. The German label in quotes has to
        /// match the checkbox text shown to German users for the hint to make sense.
        /// </summary>
        public string NewLessonIsBlockedWarningDescription => _language switch
        {
            "de" => "Der Termin \"{0}\", verhindert Unterricht an diesem Tag (gesetzter Haken bei \"Verhindert Unterricht\").",
            _ => "The appointment \"{0}\", prevents lessons on this day (Checkbox at \"Prevents lessons\")."
        };

        public string AutomaticBackupDailyInApp => _language switch
        {
            "de" => "Täglich automatisch sichern",
            _ => "Daily automatic backup"
        };

        public string DeleteBackups => _language switch
        {
            "de" => "Sicherungen löschen",
            _ => "Delete backups"
        };

        public string DeleteBackupsDescription => _language switch
        {
            "de" => "Sollen alle lokalen Sicherungen endgültig gelöscht werden?",
            _ => "Do you want to delete all local backups? This can not be undone."
        };

        public string ExtendAppointmentRule => _language switch
        {
            "de" => "Fortsetzen",
            _ => "Continue"
        };

        public string UsePointskey => _language switch
        {
            "de" => "Noten aus Punkten errechnen",
            _ => "Calculate grade by points"
        };

        public string MaximumPoints => _language switch
        {
            "de" => "Maximal erreichbar:",
            _ => "Possible maximum:"
        };

        public string PointsKeyUsePercent => _language switch
        {
            "de" => "Mit Prozent rechnen",
            _ => "Calculate with percentages"
        };

        public string Points => _language switch
        {
            "de" => "Punkte",
            _ => "Points"
        };

        /// <summary>
        /// The same symbol is used in both languages.
        /// </summary>
        public string Percent => _language switch
        {
            "de" => "%",
            _ => "%"
        };

        public string RemovePointsKey => _language switch
        {
            "de" => "Noten direkt eingeben",
            _ => "Enter grades directly"
        };

        public string InvalidPointsKey => _language switch
        {
            "de" => "Ungültiger Notenschlüssel",
            _ => "Invalid points key"
        };

        public string HintBoxNoGradingKeysHeader => _language switch
        {
            "de" => "Bisher wurden keine Notenschlüssel angelegt.",
            _ => "There are no grading keys yet."
        };

        public string HintBoxNoGradingKeysFooter => _language switch
        {
            "de" => "Du kannst in der App-Leiste jederzeit weitere Notenschlüssel anlegen.",
            _ => "You can add additional grading keys by using the app bar."
        };

        public string AddGradingKey => _language switch
        {
            "de" => "Notenschlüssel anlegen",
            _ => "Add grading key"
        };

        public string GradingKeys => _language switch
        {
            "de" => "Notenschlüssel",
            _ => "Grading keys"
        };

        public string EditGradingKey => _language switch
        {
            "de" => "Notenschlüssel bearbeiten",
            _ => "Edit grading key"
        };

        /// <summary>
        /// This reads the same as RemovePointsKey. Both are separate properties, so changing one
        /// does not change the other.
        /// </summary>
        public string NoGradingKey => _language switch
        {
            "de" => "Noten direkt eingeben",
            _ => "Enter grades directly"
        };

        public string DeleteGradingKey => _language switch
        {
            "de" => "Notenschlüssel löschen",
            _ => "Delete grading key"
        };

        public string DeleteGradingKeyDescription => _language switch
        {
            "de" => "Der Notenschlüssel wird unwiderruflich gelöscht.",
            _ => "This grading key will be deleted which cannot be undone"
        };

        /// <summary>
        /// {0} is the number of grades removed along with the key. Pass 0 only if
        /// DeleteGradingKeyDescription is not used instead.
        /// </summary>
        public string DeleteGradingKeyWithGradesDescription => _language switch
        {
            "de" => "Der Notenschlüssel wird unwiderruflich gelöscht. Das löscht {0} Noten, die mit diesem Notenschlüssel angelegt worden sind",
            _ => "This grading key will be deleted which cannot be undone. This also deletes {0} grades, which depend on it."
        };

        public string PuchasePendingTitle => _language switch
        {
            "de" => "Kauf noch nicht abgeschlossen",
            _ => "Purchase pending"
        };

        /// <summary>
        /// The unlock is described as taking effect only after a restart.
        /// </summary>
        public string PuchasePendingMessage => _language switch
        {
            "de" => "Sofern der Kauf abgeschlossen wurde, wird die App automatisch nach einem Neustart freigeschaltet.",
            _ => "When the purchase has been completed the app will unlock after a restart."
        };

        public string PermissionsInsufficientTitle => _language switch
        {
            "de" => "Berechtigungen unzureichend",
            _ => "No permissions"
        };

        public string PermissionsInsufficientMessage => _language switch
        {
            "de" => "Die Berechtigungen für diese Funktion wurden deaktiviert. Die Berechtigungen müssen in den Betriebssystemeinstellungen aktiviert werden, bevor diese Funktion genutzt werden kann.",
            _ => "The permissions for this functionality have been deactivated. Activate them in the operating systems settings to use this functionality again."
        };

        public string StudentsPreview => _language switch
        {
            "de" => "Schüler - Vorschau",
            _ => "Students - Preview"
        };

        public string Overview => _language switch
        {
            "de" => "Übersicht",
            _ => "Overview"
        };

        public string ShowAllTerms => _language switch
        {
            "de" => "Alle Zeiträume anzeigen",
            _ => "Show all terms"
        };

        public string AddPhone => _language switch
        {
            "de" => "Telefonnummer hinzufügen",
            _ => "Add phone number"
        };

        public string AddEmail => _language switch
        {
            "de" => "Email-Adresse hinzufügen",
            _ => "Add email address"
        };

        public string Information => _language switch
        {
            "de" => "Informationen",
            _ => "Information"
        };

        public string DeletePhotoConfirmation => _language switch
        {
            "de" => "Soll das Foto endgültig gelöscht werden?",
            _ => "This photo will be deleted."
        };

        public string SortFilter => _language switch
        {
            "de" => "Sortieren/Filtern",
            _ => "Sort/Filter"
        };

        public string LessonsPreview => _language switch
        {
            "de" => "Unterrichtsstunden - Vorschau",
            _ => "Lessons - Preview"
        };

        public string AllLessonsAndAppointments => _language switch
        {
            "de" => "Alle Unterrichtsstunden und Termine",
            _ => "All lessons and appointments"
        };

        /// <summary>
        /// Both branches return the same text, so this label does not change with the language.
        /// </summary>
        public string AttendancesAndGrades => _language switch
        {
            "de" => "Anwesenheit & Noten",
            _ => "Anwesenheit & Noten"
        };

        public string Material => _language switch
        {
            "de" => "Arbeitsmittel",
            _ => "Material"
        };

        public string CoursesPreview => _language switch
        {
            "de" => "Kurse - Vorschau",
            _ => "Courses - Preview"
        };

        public string SetupGradingTree => _language switch
        {
            "de" => "Benotung einrichten",
            _ => "Setup Grading"
        };

        public string ActivatePreviewFeatures => _language switch
        {
            "de" => "Vorschau-Features aktivieren",
            _ => "Activate Preview Features"
        };

        public string ShowLesson => _language switch
        {
            "de" => "Unterrichtsstunde öffnen",
            _ => "Show lesson"
        };

        public string Licensing => _language switch
        {
            "de" => "Lizenzierung",
            _ => "Licensing"
        };

        /// <summary>
        /// {0} is the single argument in both languages.
        /// </summary>
        public string LicenseForStore => _language switch
        {
            "de" => "TeacherStudio-Lizenz für {0}",
            _ => "TeacherStudio license for {0}"
        };

        /// <summary>
        /// {0} is the single argument in both languages.
        /// </summary>
        public string PlusLicenseForCustomer => _language switch
        {
            "de" => "TeacherStudio+ Lizenz für {0}",
            _ => "TeacherStudio+ license for {0}"
        };

        public string LicenseFileNotFound => _language switch
        {
            "de" => "Die Lizenz konnte nicht geladen werden.",
            _ => "The license could not be loaded."
        };

        public string LicenseFileEmpty => _language switch
        {
            "de" => "Leere Lizenz gefunden.",
            _ => "Empty license found."
        };

        public string LicenseFileCorrupt => _language switch
        {
            "de" => "Lizenz beschädigt.",
            _ => "License has been corrupted."
        };

        public string LicenseFileTampered => _language switch
        {
            "de" => "Lizenz manipuliert.",
            _ => "License has been manipulated."
        };

        public string PlusLicense => _language switch
        {
            "de" => "TeacherStudio+ Abonnement-Lizenz",
            _ => "TeacherStudio+ Subscription License"
        };

        public string PlusLicenseShort => _language switch
        {
            "de" => "TeacherStudio+ Lizenz",
            _ => "TeacherStudio+ License"
        };

        /// <summary>
        /// The platform list and the device limit of 3 are duplicated in both languages. A change
        /// to the supported versions or the limit must be made in both branches.
        /// </summary>
        public string PlusLicenseInfomation => _language switch
        {
            "de" => "Ein TeacherStudio+ Abonnement ermöglicht die Nutzung von TeacherStudio mit:\n\n" +
                    " - Windows 10/11\n" +
                    " - Android >= 9\n" +
                    " - iOS >= 14\n" +
                    " - macOS >= 10.15\n\n" +
                    "Dabei können bis zu 3 Geräte gleichzeitig verwendet werden.",
            _ => "A TeacherStudio+ license allows you to use TeacherStudio with: \n\n" +
                 " - Windows 10/11\n" +
                 " - Android >= 9\n" +
                 " - iOS >= 14\n" +
                 " - macOS >= 10.15\n\n" +
                 "You can use up to 3 devices at the same time."
        };

        /// <summary>
        /// Formatted with string.Format, this text reads only index {1}, so callers must pass at
        /// least two arguments, or Format throws FormatException; the argument at index 0 is never
        /// shown.
        /// </summary>
        public string LegacyLicenseInfomation => _language switch
        {
            "de" => "Eine Betriebssystemlizenz ermöglicht die Nutzung von TeacherStudio unter {1}.",
            _ => "An operating system license for TeacherStudio allows you to use TeacherStudio on {1}"
        };

        public string BuyOnOurWebsite
        {
            get
            {
                if (_language == "de")
                {
                    // Prices are fixed inside the text for each language, so a price change means
                    // editing both branches of this property and of the sale and store variants
                    // below.
                    return "TeacherStudio+ Abonnement abschließen (24,99€/Jahr)";
                }

                return "Buy on our website (24,99€/year)";
            }
        }

        public string BuyOnOurWebsiteSale
        {
            get
            {
                if (_language == "de")
                {
                    return "TeacherStudio+ Abonnement abschließen (14,99€ im ersten Jahr)";
                }

                return "Buy on our website (24,99€ in first year)";
            }
        }

        /// <summary>
        /// {0} names the platform the store license covers. It is the only argument read.
        /// </summary>
        public string BuyInStore => _language switch
        {
            "de" => "TeacherStudio für {0} kaufen (29,99€)",
            _ => "Buy TeacherStudio for {0} only (29,99€)"
        };

        public string StoreLicenseActive => _language switch
        {
            "de" => "Lizenz für Betriebssystem aktiviert",
            _ => "License for operating system is active"
        };

        public string ActivatePlusLicense => _language switch
        {
            "de" => "Dieses Gerät aktivieren",
            _ => "Activate this device"
        };

        public string DeactivatePlusLicense => _language switch
        {
            "de" => "Dieses Gerät deaktivieren",
            _ => "Deactivate this device"
        };

        public string Activate => _language switch
        {
            "de" => "Aktivieren",
            _ => "Activate"
        };

        public string LicenseKey => _language switch
        {
            "de" => "Lizenzschlüssel",
            _ => "License key"
        };

        public string MachineActivated => _language switch
        {
            "de" => "Dieses Gerät ist aktiviert",
            _ => "Device is activated"
        };

        public string DownloadPlusLicense => _language switch
        {
            "de" => "TeacherStudio+ Lizenz herunterladen",
            _ => "Download TeacherStudio+ license"
        };
    }
}
