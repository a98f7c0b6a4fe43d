using System;
using System.Threading.Tasks;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Messaging;
using DrateTo.ServiceInterfaces;
using DrateTo.TeacherStudio.Models;
using DrateTo.TeacherStudio.ServiceInterfaces;

namespace DrateTo.TeacherStudio.ViewModels
{
    /// <summary>
    /// A student's attendance in a checklist; checking a late arrival turns it into present, or a
    /// late excused one into excused.
    /// </summary>
    public class AttendanceListItemViewModel : BaseChecklistItemViewModel
    {
        private readonly IDataService _dataService;
		private readonly IRequestScopeFactory _requestScopeFactory;
		private readonly ICommandService _commandService;
        private AttendanceStatusEnum _attendanceStatus;
        private Student _student;
        private StudentViewModel _studentVM;
        private Attendance _attendance;

		public AttendanceListItemViewModel(IDataService dataService, IRequestScopeFactory requestScopeFactory,  
            ICommandService commandService, ITeacherStudioSettingsService settingsService) 
            : base(settingsService)
		{
			_dataService = dataService;
			_requestScopeFactory = requestScopeFactory;
			_commandService = commandService;
		}

        public void Init(BaseChecklistViewModel parentChecklist, Student student, Attendance attendance)
        { 
            base.Init(parentChecklist);

            _student = student;
            _attendance = attendance;
            // Assumes attendance is not null; the status is read once here and is not refreshed
            // after SaveChanges.
            _attendanceStatus = _attendance.attendancestatusFK.GetAttendanceStatus();

            _studentVM = _requestScopeFactory.CreateStudent(_student);
        }

        public override string DisplayTitle
        {
            get 
            {
                if(_studentVM == null)
                {
                    return string.Empty;
                }
                return _studentVM.DisplayName;
            }
        }

        public override string DisplaySubTitle
        {
            get
            {
                return _attendanceStatus.GetTitle();
            }
        }

        public StudentViewModel Student
        {
            get
            {
                return _studentVM;
            }
        }

        public override Uri Image
        {
			get
			{
				// A checked late arrival shows the icon of the status it will be saved as, present
				// or excused.
				if (IsChecked)
				{
					switch (_attendanceStatus)
					{
						case AttendanceStatusEnum.Late:
							return new Uri("ms-appx:///Assets/" + AttendanceStatusEnum.Present.GetImage(), UriKind.Absolute);
						case AttendanceStatusEnum.ExcusedLate:
							return new Uri("ms-appx:///Assets/" + AttendanceStatusEnum.Excused.GetImage(), UriKind.Absolute);
					}
				}
				return new Uri("ms-appx:///Assets/" + _attendanceStatus.GetImage(), UriKind.Absolute);
			}
        }

        public override string IconText
		{
			get
			{
				return _attendanceStatus.GetIcon();
			}
		}

        /// <summary>
        /// Only the two late statuses have an Android icon; every other status returns an empty
        /// string.
        /// </summary>
        public override string AndroidIconText
        {
			get
			{
				switch (_attendanceStatus)
				{
					case AttendanceStatusEnum.Late:
						if (IsChecked)
						{
							return AttendanceStatusEnum.Present.GetAndroidImage();
						}
						return _attendanceStatus.GetAndroidImage();
					case AttendanceStatusEnum.ExcusedLate:
						if (IsChecked)
						{
							return AttendanceStatusEnum.Excused.GetAndroidImage();
						}
						return _attendanceStatus.GetAndroidImage();
                }
                return string.Empty;
			}
		}

		public override string ModifierIcon
		{
			get
			{
				if(IsChecked)
				{
					return "E";
				}
				else
				{
					return "?";
				}
			}
		}

		/// <summary>
		/// Only checked late entries are written; checked entries with other statuses and unchecked
		/// entries are left unchanged.
		/// </summary>
		public override async Task SaveChanges()
        {
            if(IsChecked)
            {
                switch(_attendanceStatus)
                {
                    case AttendanceStatusEnum.Late:
                        await _commandService.UpdateAttendance(0, 0, _attendance.id, AttendanceStatusEnum.Present);

                        // Tells other views that this student's attendance changed once the update
                        // has finished.
                        Messenger.Send(new AttendanceChangedMessage(_attendance.id, _student.id));
                        break;
                    case AttendanceStatusEnum.ExcusedLate:
                        await _commandService.UpdateAttendance(0, 0, _attendance.id, AttendanceStatusEnum.Excused);

                        Messenger.Send(new AttendanceChangedMessage(_attendance.id, _student.id));
                        break;
                }
            }
        }
    }
}
