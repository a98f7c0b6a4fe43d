#nullable enable
using System;
using System.Collections.Generic;

namespace DrateTo.TeacherStudio.Localization
{
    public partial class ResourcesInstance
    {
        /// <summary>
        /// Every property here compares _language with "de" only. Any other value, including null,
        /// an empty string or a regional tag like "de-DE", falls back to English. The field
        /// therefore has to hold the bare two-letter code for German to show.
        /// </summary>
        public string LicenseDownloadFailed { get { return _language == "de" ? "TeacherStudio+ Lizenz konnte nicht heruntergeladen werden" : "TeacherStudio+ license could not be downloaded"; } }
        public string CheckPlusLicense { get { return _language == "de" ? "Lizenz prüfen" : "Check license"; } }
        public string DeletePlusLicense { get { return _language == "de" ? "Lizenz löschen" : "Delete license"; } }
        public string OrderNotFoundTitle { get { return _language == "de" ? "Bestellung nicht gefunden" : "Order not found"; } }
        public string OrderNotFoundDescription { get { return _language == "de" ? "Es konnte keine Bestellung mit diesem Namen und Lizenzschlüssel gefunden werden. Bitte prüfe deine Eingaben." : "No order with this name und license key found. Please check your entries."; } }
        /// <summary>
        /// This is the store variant of OrderNotFoundDescription. The two exist side by side, so
        /// callers pick one by how the license was bought.
        /// </summary>
        public string OrderNotFoundDescriptionStore { get { return _language == "de" ? "Die Aktivierung war nicht erfolgreich. Bitte prüfen deine Eingaben." : "Activation not possible. Please check your entries."; } }
        public string LicenseFileWrongMachineId { get { return _language == "de" ? "Lizenz gehört nicht zu diesem Gerät" : "License does not fit this device"; } }
        public string TooManyActivationsTitle { get { return _language == "de" ? "Zu viele Aktivierungen" : "Too many activations"; } }
        public string TooManyActivationsDescription { get { return _language == "de" ? "Diese Lizenz wurde auf zu vielen Geräten aktiviert. Deaktiviere ein Gerät bevor du ein weiteres aktivierst." : "This license was used on too many devices. Deactivate a device before activating another one."; } }
        /// <summary>
        /// The course limit of 2 is written into both texts. If the unlicensed limit changes, both
        /// strings must change with it.
        /// </summary>
        public string LicenseIntroduction { get { return _language == "de" ? "Um mehr als 2 Kurse mit TeacherStudio zu verwalten, wird eine Lizenz benötigt." : "To manage more than 2 courses/classes with TeacherStudio you need a license."; } }
        public string LicenseExpired { get { return _language == "de" ? "Lizenz abgelaufen" : "License expired"; } }
        /// <summary>
        /// The German and English texts differ in tense ("beendet" and "inactive"). Both are used
        /// for the state after a subscription has stopped.
        /// </summary>
        public string LicenseInactive { get { return _language == "de" ? "Abonnement beendet" : "Subscription inactive"; } }
        public string NameOfCustomerDoesNotMatchTitle { get { return _language == "de" ? "Name des Kunden stimmt nicht überein." : "Name of customer does not match."; } }
        public string NameOfCustomerDoesNotMatchDescription { get { return _language == "de" ? "Prüfe, ob sowohl Name als auch Lizenzschlüssel exakt so wie auf der Bestellbestätigung eingegeben wurden." : "Make sure that customer name and license key are entered correctly."; } }
        /// <summary>
        /// This is the store counterpart of NameOfCustomerDoesNotMatchDescription. It asks for a
        /// password instead of a license key.
        /// </summary>
        public string NameOfCustomerDoesNotMatchDescriptionStore { get { return _language == "de" ? "Prüfe, ob sowohl Name als auch Passwort exakt so wie auf der Bestellbestätigung eingegeben wurden." : "Make sure that customer name and password are entered correctly."; } }

        public string CurrentMachineIsNotActive { get { return _language == "de" ? "Dieses Gerät ist nicht aktiviert" : "This device is not activated"; } }

        public string LicenseHelpInfoHeader {
            get
            {
                // Both languages use the same word, but the branch is kept so every property
                // follows the same pattern.
                return _language == "de" ? "Information" : "Information";
            }
        }

        public string LicenseManagementHeader {
            get
            {
                return _language == "de" ? "Lizenzverwaltung" : "License Management";
            }
        }


        public string LicenseNextBill {
            get
            {
                return _language == "de" ? "Nächste Abbuchung:" : "Next bill:";
            }
        }

        public string LicenseChangePaymentMethod { get { return _language == "de" ? "Zahlungsmethode ändern" : "Change payment method"; } }
        public string LicenseCancelSubscription { get { return _language == "de" ? "Abonnement beenden" : "Cancel subscription"; } }

        public string GetLicenseSubscriptionInfoErrorTitle
        {
            get
            {
                return _language == "de" ? "Fehler" : "Fehler";
            }
        }

        public string GetLicenseSubscriptionInfoErrorMessageNoConnection
        {
            get
            {
                return _language == "de" ? "Es konnte keine Verbindung mit dem Lizenz-Server hergestellt werden." : "No connection to the license server could be established.";
            }
        }

        public string LicenseCancellation
        {
            get
            {
                return _language == "de" ? "Abonnement endet:" : "Subscription ends:";
            }
        }

        public string DeleteGrade
        {
            get
            {
                return _language == "de" ? "Note löschen" : "Delete grade";
            }
        }

        /// <summary>
        /// The English text also says where the list is ("on the left side"), which the German does
        /// not, so layout changes affect only the English wording.
        /// </summary>
        public string AppointmentNoInteractivityText { get { return _language == "de" ? "Termine können durch einen Rechtsklick in der Liste bearbeitet werden." : "Appointments can be edited by right clicking on them in the list on the left side."; } }

        public string SeatingPlan { get { return _language == "de" ? "Sitzplan" : "Seating plan"; } }

        public string PlusFeaturesDescription { get { return _language == "de" ? "Plus Features sind Funktionen, die mit dem TeacherStudio+ Abonnement zur Verfügung stehen. Diese Funktionen sind optional und hier an- und abschaltbar, so dass jede*r Nutzer*in sich hier ein optimales TeacherStudio-Erlebnis zusammenstellen kann." : "Plus Features are special functions which are available with the TeacherStudio+ subscription. Some of those functions are optional so each user can enable or disable them to configure TeacherStudio to her/his liking."; } }
        public string PlusFeatureNewStudentsTitle { get { return _language == "de" ? "Erweiterte Schüleransicht" : "Advanced students view"; } }
        public string PlusFeatureNewStudentsText { get { return _language == "de" ? "Die erweiterte Schüleransicht hat eine hohe Informationsdichte, so dass mehr Informationen zu den Schüler*innen auf einmal angesehen werden können." : "The advanced student view shows more information regarding students in a more compact way."; } }
        public string PlusFeatureNewCoursesTitle { get { return _language == "de" ? "Erweiterte Kursansicht" : "Advanced course/class view"; } }
        public string PlusFeatureNewCoursesText { get { return _language == "de" ? "Die erweiterte Kursansicht zeigt insbesondere alle Noten in Kurs/Klasse in tabellarischer Form mit hoher Informationsdichte." : "The advanced course/class view show grades and other course related information in a more compact way."; } }
        public string PlusFeatureAutoSyncTitle { get { return _language == "de" ? "Automatische Synchronisierung" : "Automatic Synchronization (Preview)"; } }
        /// <summary>
        /// The English text has an embedded line break (\n) before the preview note, so the label
        /// showing it must allow more than one line.
        /// </summary>
        public string PlusFeatureAutoSyncText { get { return _language == "de" ? "Die automatische Synchronisierung lädt Daten automatisch per gewähltem Cloud-Dienst hoch- oder herunter." : "The Automatic Synchronization automatically up- and downlads data via the chosen cloud service\nThis is a Preview Feature. It has been tested by us thoroughly but undesired behavior is still a possibility."; } }
        public string PlusFeaturesAvailableTitle { get { return _language == "de" ? "Neue Plus Features" : "New Plus Features"; } }
        public string PlusFeaturesAvailableText { get { return _language == "de" ? "Neue Features für Nutzer*innen des TeacherStudio+ Abonnements stehen jetzt zur Verfügung:" : "New features for users of the TeacherStudio+ subscription are now available:"; } }
        public string PlusFeaturesAvailableButton { get { return _language == "de" ? "Plus Features aktivieren" : "Activate Plus Features"; } }

        /// <summary>
        /// Both texts carry a line break (\n) between the offer and its validity line.
        /// </summary>
        public string PlusSaleText { get { return _language == "de" ? "Da du bereits TeacherStudio im Microsoft App Store erworben hast, erhältst du auf das erste Jahr TeacherStudio+ 40% Rabatt.\nDieses Angebot ist bis zum 28.02.2023 gültig." : "Since you already bought TeacherStudio in the Microsoft App Store you get 40$ off on TeacherStudio+ for the first year.\nThis offer is valid until 28.02.2023"; } }

        public string BackupFolderNotFoundTitle { get { return _language == "de" ? "Fehler beim Öffnen des Ordners" : "Error when opening folder"; } }
        public string BackupFolderNotFoundMessage { get { return _language == "de" ? "Der Ordner konnte nicht geöffnet worden. Möglicherweise wurde er gelöscht, verschoben, umbenannt oder TeacherStudio wurden die Berechtigungen für diesen Ordner entzogen." : "The folder could not be opened. It was possibly deleted, renamed, moved or TeacherStudio is not allowed to access it anymore."; } }
        public string SortByIdFirst { get { return _language == "de" ? "Zuerst nach Kennung sortieren" : "Sort by ID first"; } }

        public string PlusFeatureNewLessonsTitle { get { return _language == "de" ? "Erweiterte Stundenansicht" : "Advanced lessons view"; } }
        public string PlusFeatureNewLessonsText { get { return _language == "de" ? "Die erweiterte Studenansicht erleichtert mit ihrer hohen Informationsdichte insbesondere die Unterrichtsplanung." : "Die advanced lessons view makes planning even easier by showing more information in a compact way."; } }

        public string AutomaticSync { get { return _language == "de" ? "Automatische Synchronisierung" : "Automatic Synchronization"; } }
        public string AutomaticSyncPlusHint { get { return _language == "de" ? "Dieses Plus-Feature steht mit dem TeacherStudio+ Abonnement zur Verfügung." : "This Plus-Feature is available with the TeacherStudio+ subscription."; } }
        public string ManageLicensing { get { return _language == "de" ? "Lizenzierung anpassen" : "Manage Licensing"; } }
        public string AutomaticSyncDisabled { get { return _language == "de" ? "Die automatische Synchronisierung wurde deaktiviert." : "The automatic synchronization has been disabled."; } }
        /// <summary>
        /// German and English differ in wording here ("Einrichten" and "Finish"), so the button has
        /// to work with either length.
        /// </summary>
        public string AutoSyncSetupConfirm { get { return _language == "de" ? "Einrichten" : "Finish"; } }
        public string AutoSyncSetupHeader { get { return _language == "de" ? "Einrichtung" : "Setup"; } }
        public string AutoSyncSetupDescription { get { return _language == "de" ? "Wähle eine bereits für die automatische Synchronisation eingerichtete Datenbank aus oder gebe einen neuen Namen für deine lokale Datenbank ein, die du mit der Cloud synchronisieren möchtest:" : "Please chosoe an existing database you already set up for automatic synchronization or enter a new database name to start synchronizing your local database."; } }
        public string NewDatabasePlaceholder { get { return _language == "de" ? "Name der Datenbank" : "Name of the database"; } }
        /// <summary>
        /// Shown while automatic sync cannot yet be switched on. The text ties enabling it to a
        /// first successful up- or download.
        /// </summary>
        public string AutoSyncSetupHint { get { return _language == "de" ? "Kann aktiviert werden, sobald erfolgreich hoch- oder heruntergeladen wurde." : "Can be activated after first successfull up- or download."; } }
        public string AutoSyncActiveInfoLabel { get { return _language == "de" ? "Automatische Synchronisierung ist aktiv" : "Automatic Synchronization is active"; } }
        public string AutoSyncLastDownload { get { return _language == "de" ? "Letzter Download:" : "Last Download:"; } }
        public string AutoSyncLastUpload { get { return _language == "de" ? "Letzter Upload:" : "Last Upload:"; } }
        public string AutoSyncIsRunningText { get { return _language == "de" ? "Synchronisierung wird durchgeführt..." : "Sync running..."; } }
        public string AutoSyncDataChangedText { get { return _language == "de" ? "Daten verändert..." : "Data changed..."; } }
        public string AutoSyncDataIsUptoDateText { get { return _language == "de" ? "Daten aktuell" : "Data up to date"; } }
        public string AutoSyncNow { get { return _language == "de" ? "Jetzt synchronisieren" : "Sync now"; } }
        public string NewGoogleAccount { get { return _language == "de" ? "Mit Google Konto anmelden" : "Sign in with Google account"; } }

        public string Show { get { return _language == "de" ? "Anzeigen" : "Show"; } }

        public string Accept { get { return _language == "de" ? "Zusagen" : "Accept"; } }

        public string Seats { get { return _language == "de" ? "Plätze" : "Seats"; } }


        /// <summary>
        /// "Neue Bemerkung" and "New Remark" are used as a status label for reusable remarks.
        /// </summary>
        public string NewReusableRemarkStatus { get { return _language == "de" ? "Neue Bemerkung" : "New Remark"; } }

        public string Rename { get { return _language == "de" ? "Umbenennen" : "Rename"; } }


        /// <summary>
        /// The short weekday labels are the same in both languages. The branch keeps the property
        /// in line with the others.
        /// </summary>
        public string CalendarModeSixDayWeekShort { get { return _language == "de" ? "Mo - Sa" : "Mo - Sa"; } }
        public string CalendarModeWorkWeekShort { get { return _language == "de" ? "Mo - Fr" : "Mo - Fr"; } }


        public string OpenFile { get { return _language == "de" ? "Datei öffnen" : "Open file"; } }

        // webdav error handling
        public string WebDavNoAccess
        {
            get
            {
                // The HTTP status 405 is written into the message text itself. Changing which
                // status leads here means editing both language variants.
                return _language == "de" ? "405: Auf diesen Ordner kann nicht zugegriffen werden. Bitte prüfe die eingetragene Url und die WebDAV-Konfiguration." : "405: This folder is not accessible. Please check your url and configuration.";
            }
        }

        public string WebDavCertificateError
        {
            get
            {
                // The option name in quotes has to match the label of the certificate setting in
                // each language, so the user can find it.
                return _language == "de" ? "Das eingesetzte Zertifikat ist nicht vertrauenswürdig. Wenn du dieses Zertifikat nutzen möchtest, aktiviere \"Zertifikatsfehler ignorieren\"." : "The used certificate is not trustworthy. If you want to use it please activate \"Ignore certificate errors\".";
            }
        }

        public string WebDavForbidden
        {
            get
            {
                // The HTTP status 403 is part of the text in both languages, like the 405 message
                // above.
                return _language == "de" ? "403: Auf diesen Ordner kann nicht zugegriffen werden. Bitte prüfe die eingetragene Url und die WebDAV-Konfiguration." : "403: This folder is not accessible. Please check your url and configuration.";
            }
        }

        public string WebDavTimeoutError
        {
            get
            {
                // Unlike the 405 and 403 texts, this one has no status code, since a timeout has
                // no HTTP response.
                return _language == "de" ? "Die Verbindung konnte nicht hergestellt werden. Bitte prüfe die Internetverbindung und ob der WebDAV-Server gestartet wurde" : "The connection could not be established. Please check your network connection and whether the WebDAV server is running.";
            }
        }

        // font size options
        public string OptionsSettingsFontSize { get { return _language == "de" ? "Schriftgröße" : "Font size"; } }

        /// <summary>
        /// The five font size texts run from Tiny to Huge. Their order matches the order the
        /// options are offered in.
        /// </summary>
        public string OptionsSettingsFontSizeTiny
        {
            get
            {
                return _language == "de" ? "Sehr klein" : "Tiny";
            }
        }
        public string OptionsSettingsFontSizeSmall
        {
            get
            {
                return _language == "de" ? "Klein" : "Small";
            }
        }

        public string OptionsSettingsFontSizeNormal
        {
            get
            {
                // "Normal" is the same word in German and English.
                return _language == "de" ? "Normal" : "Normal";
            }
        }

        public string OptionsSettingsFontSizeLarge
        {
            get
            {
                return _language == "de" ? "Groß" : "Large";
            }
        }

        public string OptionsSettingsFontSizeHuge
        {
            get
            {
                return _language == "de" ? "Sehr groß" : "Huge";
            }
        }



        public string UpToDate { get { return _language == "de" ? "Die installierte App-Version ist aktuell" : "Your current version is up to date."; } }
        /// <summary>
        /// Both texts confirm a skip that has already been chosen, while SkipVersionCommand below
        /// is the button that triggers it.
        /// </summary>
        public string SkipVersion { get { return _language == "de" ? "Dieses Update wird übersprungen" : "You have elected to skip this version."; } }
        public string UpdateError { get { return _language == "de" ? "Fehler beim Update" : "Update failed"; } }
        /// <summary>
        /// The English text names two possible causes, but the German names only the missing
        /// internet connection.
        /// </summary>
        public string CantDownloadUpdate { get { return _language == "de" ? "Das Gerät ist nicht mit dem Internet verbunden" : "Sorry, either you aren't connected to the internet, or our server is having a problem."; } }
        public string DownloadFailed { get { return _language == "de" ? "Das Herunterladen war nicht möglich." : "Sorry, there was a problem attempting to download the update"; } }
        /// <summary>
        /// {0} is filled by string.Format, for example with TheApp. The German text then reads "Ein
        /// neues Update von der Anwendung steht bereit.", so the inserted name must fit after
        /// "von".
        /// </summary>
        public string NewUpdateAvailable { get { return _language == "de" ? "Ein neues Update von {0} steht bereit." : "A new version of {0} is available."; } }
        /// <summary>
        /// This is the fallback app name for the {0} slot of NewUpdateAvailable and
        /// DownloadInfoText. The German form includes the article.
        /// </summary>
        public string TheApp { get { return _language == "de" ? "der Anwendung" : "the application"; } }
        public string DownloadVerb { get { return _language == "de" ? "herunterladen" : "download"; } }
        public string InstallVerb { get { return _language == "de" ? "installieren" : "install"; } }
        /// <summary>
        /// Four placeholders: {0} is the app name, {3} the new version, {1} the installed version
        /// and {2} the verb (DownloadVerb, InstallVerb or DownloadInstallVerb). Callers must pass
        /// four arguments in that order. With fewer, string.Format throws a FormatException.
        /// </summary>
        public string DownloadInfoText { get { return _language == "de" ? "{0} {3} steht bereit (installiert ist {1}). Möchtest du das Update jetzt {2}?" : "{0} {3} is now available (you have {1}). Would you like to {2} it now?"; } }
        /// <summary>
        /// {0} takes one verb such as DownloadVerb. German puts it at the end of the question,
        /// before "?", so the verb must stay in its infinitive form.
        /// </summary>
        public string DownloadInfoTextShort { get { return _language == "de" ? "Möchtest du das Update jetzt {0}?" : "Would you like to {0} it now?"; } }
        public string SkipVersionCommand { get { return _language == "de" ? "Update überspringen" : "Skip this version"; } }
        public string RemindMeLater { get { return _language == "de" ? "Später erinnern" : "Remind me later"; } }
        public string DownloadInstallVerb { get { return _language == "de" ? "Herunterladen/Installieren" : "Download/Install"; } }

        public string MasterDetailNoEntries { get { return _language == "de" ? "Keine Einträge vorhanden" : "No entries"; } }
        public string MasterDetailNoSelection { get { return _language == "de" ? "Keine Auswahl getroffen" : "No selection"; } }
        /// <summary>
        /// {0} is the number of selected courses. The English text puts it in parentheses after
        /// "the" and "course(s)" covers both one and many, so no separate plural text is needed.
        /// </summary>
        public string DeleteCoursesMessage { get { return _language == "de" ? "Sollen die ausgewählten Kurse ({0}) endgültig gelöscht werden?" : "Do you want to delete the ({0}) selected course(s) permanently?"; } }
        public string NoEmailClientInstalled { get { return _language == "de" ? "Es ist keine App zum Versand von E-Mails im System registriert." : "There is no E-Mail client registered on the system."; } }

        public string AndroidPhotoPermissionBugTitle { get { return _language == "de" ? "Hinweis" : "Information"; } }
        /// <summary>
        /// The message is split into three lines with \n, so the dialog must not collapse it to a
        /// single line.
        /// </summary>
        public string AndroidPhotoPermissionBugMessage { get { return _language == "de" ? "Diese Schaltfläche muss bei Wahl des ersten Fotos auf einigen Android-Versionen mehrmals betätigt werden.\nBei späteren Fotos ist das nicht mehr nötig.\nWir arbeiten an dem Problem." : "On some Android versions when choosing the first photo this button has to be clicked multiple times.\nThis is only necessary for the first photo.\nWe're already working on this problem."; } }
        public string TextCopy { get { return _language == "de" ? "Kopieren" : "Copy"; } }
        public string TextCut { get { return _language == "de" ? "Ausschneiden" : "Cut"; } }
        public string TextPaste { get { return _language == "de" ? "Einfügen" : "Paste"; } }

        /// <summary>
        /// Option: Student picture size Label
        /// </summary>
        public string OptionsSettingsAvatarSize
        {
            get
            {
                // The German label gives only "Schülerbilder", without a word for size. The
                // setting's context has to make clear that a size is being chosen.
                return _language == "de" ? "Schülerbilder" : "Student picture size";
            }
        }

        /// <summary>
        /// Option: Student picture size small
        /// </summary>
        public string OptionsSettingsAvatarSizeSmall
        {
            get
            {
                return _language == "de" ? "Klein" : "Small";
            }
        }

        /// <summary>
        /// Option: Student picture size normal
        /// </summary>
        public string OptionsSettingsAvatarSizeNormal
        {
            get
            {
                // German "Mittel" stands against English "Normal". The avatar sizes use a
                // three-step scale, unlike the five-step font scale.
                return _language == "de" ? "Mittel" : "Normal";
            }
        }

        /// <summary>
        /// Option: Student picture size large
        /// </summary>
        public string OptionsSettingsAvatarSizeLarge
        {
            get
            {
                return _language == "de" ? "Groß" : "Large";
            }
        }



        /// <summary>
        /// Builds the German table on first access and then hands back the same instance every
        /// time, so callers share one dictionary and changes made through it stay visible to later
        /// readers.
        /// </summary>
        public Dictionary<string, string> ResourcesDictionary_de
        {
            get
            {
                // The null check makes the build run only once per instance. Two threads reading
                // this at the same moment could both call the builder, and the last assignment
                // would win.
                if (_resourcesDictionary_de == null)
                {
                    _resourcesDictionary_de = GetResourceDictionary_de();
                }
                return _resourcesDictionary_de;
            }
        }
    }

}
