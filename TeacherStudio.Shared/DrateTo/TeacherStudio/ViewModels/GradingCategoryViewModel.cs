using System;
using System.Collections.Generic;
using System.Linq;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Messaging;
using DrateTo.TeacherStudio.Models;
using DrateTo.ServiceInterfaces;
using DrateTo.TeacherStudio.ServiceInterfaces;

namespace DrateTo.TeacherStudio.ViewModels
{
    /// <summary>
    /// View model for one grading criterion in the course tree, either a category or a single
    /// gradable entry. It listens for criteria edits and for the "show all grades" switch so its
    /// bindings stay current.
    /// </summary>
    public class GradingCategoryViewModel : ObservableRecipient
    {
        private readonly IDataService _dataService;
        private readonly IRequestScopeFactory _requestScopeFactory;
        private readonly ITeacherStudioSettingsService _settingsService;
        private readonly IContentDialogService _contentDialogService;
        private readonly ICommandService _commandService;

        private GradingCriteria _gradingCriteria;
        /// <summary>
        /// Tree and parent are held weakly, so a child never keeps its ancestors or the tree alive.
        /// Once they are collected, Tree and Parent return null.
        /// </summary>
        private WeakReference<GradingTreeViewModel> _tree;
        private WeakReference<GradingCategoryViewModel> _parent;
        protected Course _course;
        private Appointment _appointment;
        private Student _student;

        private GradeViewModel _grade;

        private List<MenuItemViewModel> _menuItems;

        public GradingCategoryViewModel(
            IDataService dataService,
            ITeacherStudioSettingsService settingsService,
            IContentDialogService contentDialogService,
            IRequestScopeFactory requestScopeFactory,
            ICommandService commandService
            )
        {
            _dataService = dataService;
            _settingsService = settingsService;
            _contentDialogService = contentDialogService;
            _requestScopeFactory = requestScopeFactory;
            _commandService = commandService;

            // Registration happens in the constructor, so messages reach every instance built,
            // whether or not it is active.
            Messenger.Register<GradingCriteriaChangedMessage>(this, (r, m) => GradingCriteriaChangedMessageReceived(m));
            Messenger.Register<ShowAllGradesChangedMessage>(this, (r, m) => ShowAllGradesChangedMessageReceived(m));
        }

        /// <summary>
        /// Init must run before any property is read, because most members dereference
        /// _gradingCriteria or the weak references set here. A null criteria throws; the other
        /// arguments may be null.
        /// </summary>
        public virtual void Init(GradingCriteria gradingCriteria, Course course,GradingTreeViewModel tree, GradingCategoryViewModel parent, Appointment appointment, Student student)
        {
            _gradingCriteria = gradingCriteria ?? throw new ArgumentNullException("GradingCriteria");
            _course = course;
            _tree = new WeakReference<GradingTreeViewModel>(tree);
            _parent = new WeakReference<GradingCategoryViewModel>(parent);
            _appointment = appointment;
            _student = student;
        }

        public virtual List<MenuItemViewModel> MenuItems => new List<MenuItemViewModel>();

        public string Color => _course.courseColor;

        public ICommandService CommandService => _commandService;

        public IContentDialogService ContentDialogService => _contentDialogService;

        /// <summary>
        /// Categories always show in the overview, while single grades show only when the setting
        /// is on.
        /// </summary>
        public bool IsVisibleInOverview => IsCategory || _settingsService.ShowAllGrades;

        public GradingTreeViewModel Tree
        {
            get
            {
                GradingTreeViewModel ret;
                if (_tree.TryGetTarget(out ret) == true)
                {
                    return ret;
                }

                return null;
            }
            set
            {
                _tree.SetTarget(value);
                OnPropertyChanged(nameof(Tree));
            }
        }

        public IRequestScopeFactory RequestScopeFactory => _requestScopeFactory;

        public Course Course { get => _course; set => _course = value; }
        public Student Student => _student;

        public bool CanAddGrades => !IsFinalScore && IsCategory && !HasSubCategories;

        /// <summary>
        /// Sub-categories are allowed only while the criterion holds no plain grade entries. This
        /// is the opposite of CanAddGrades, so a category never mixes both kinds of children.
        /// </summary>
        public bool CanAddCategories => IsCategory && _dataService.GetGradingCriterias(_gradingCriteria).Where(gradingCriteria => !gradingCriteria.isCategory).Count() == 0;

        public IDataService DataService => _dataService;

        public GradingCriteria GradingCriteria { get => _gradingCriteria; set => _gradingCriteria = value; }

        public virtual string DisplayTitle => Title;

        public virtual string Title
        {
            get => _gradingCriteria.title;
            set => throw new NotSupportedException(nameof(Title));
        }

        /// <summary>
        /// Indentation is one space per ancestor. For example, a grade two categories deep becomes
        /// "  Title".
        /// </summary>
        public string IndentedTitle
        {
            get
            {
                string indentedTitle = "";
                for (var i = 0; i < IndentationLevel; ++i)
                {
                    indentedTitle += " ";
                }

                indentedTitle += Title;
                return indentedTitle;
            }
        }

        public bool IsCategory => _gradingCriteria.isCategory;

        public virtual GradingSystemEnum GradingSystem
        {
            get => _gradingCriteria.gradingsystemFK.GetGradingSystem();
            set => throw new NotSupportedException("GradingSystem only writable on FinalScore");
        }

        public virtual GradingCategoryViewModel Parent
        {
            get
            {
                GradingCategoryViewModel ret;
                if(_parent.TryGetTarget(out ret) == true)
                {
                    return ret;
                }

                return null;
            }
            set
            {
                _parent.SetTarget(value);
                OnPropertyChanged(nameof(Parent));
            }
        }

        public AddGradeViewModel AddGrade => _requestScopeFactory.CreateAddGrade(Tree, this, _appointment);

        /// <summary>
        /// This asks the data service on every read, so bindings pay for a query each time they
        /// evaluate it.
        /// </summary>
        public bool HasSubCategories => _dataService.GetGradingCriterias(_gradingCriteria).Where(gradingCriteria=> gradingCriteria.isCategory).Count() > 0;
        public Guid Id { get; set; }
        /// <summary>
        /// A root criterion, or one whose parent has been collected, reports Guid.Empty.
        /// </summary>
        public Guid ParentId
        {
            get
            {
                if (Parent == null)
                {
                    return Guid.Empty;
                }

                return Parent.Id;
            }
        }

        public virtual string Description
        {
            // The final score shows its grading system in place of a description.
            get => IsFinalScore ? Localization.Resources.GradingSystem + ": " + GradingSystem.GetTitle() : _gradingCriteria.description;
            set => throw new NotSupportedException(nameof(Description));
        }

        public virtual string DisplayDescription => Description;

        public int? DisplayWeight => Weight;

        public virtual int? Weight
        {
            get => _gradingCriteria.weight;
            set => throw new NotSupportedException(nameof(Weight));
        }

        public virtual bool IsFinalScore => false;

        public string WeightText => IsFinalScore ? string.Empty : Localization.Resources.Weight + ": " + Weight.ToString();

        /// <summary>
        /// Depth is counted by walking the Parent chain, so it is computed fresh and never cached.
        /// Callers must raise UpdateIndentationLevel after a move for the UI to see the change.
        /// </summary>
        public int IndentationLevel
        {
            get
            {
                int indentationLevel = 0;
                GradingCategoryViewModel parent = Parent;
                while (parent != null)
                {
                    indentationLevel++;
                    parent = parent.Parent;
                }

                return indentationLevel;
            }
        }

        /// <summary>
        /// False when the student is not a course member, has no record, or has a record without a
        /// grade value.
        /// </summary>
        public bool HasGrade
        {
            get
            {
                var courseMembership = _dataService.GetCourseMembership(_course, _student);
                if(courseMembership != null)
                {
                    var gradingRecord = _dataService.GetGradingRecord(_gradingCriteria, courseMembership);
                    if (gradingRecord != null)
                    {
                        return gradingRecord.grade.HasValue;
                    }
                }

                return false;
            }
        }

        public bool HasGrades => false;

        public GradeViewModel Grade
        {
            get
            {
                // Created lazily once and cached, so later changes to course or student do not
                // rebuild it.
                return _grade ?? (_grade = _requestScopeFactory.CreateGrade(_course, _student, _gradingCriteria));
            }
        }

        public Appointment Appointment => _appointment;

        /// <summary>
        /// Checks strict ancestry by reference. A node is not beneath itself.
        /// </summary>
        public bool IsBeneath(GradingCategoryViewModel parent)
        {
            GradingCategoryViewModel categoryViewModel = Parent;
            while (categoryViewModel != null)
            {
                if (categoryViewModel == parent)
                {
                    return true;
                }

                categoryViewModel = categoryViewModel.Parent;
            }

            return false;
        }

        public void UpdateIndentationLevel()
        {
            OnPropertyChanged(nameof(IndentationLevel));
        }

        private void GradingCriteriaChangedMessageReceived(GradingCriteriaChangedMessage msg)
        {
            // Matching is by id, because the message carries a different instance. Assign copies
            // its values into the object this view model already holds.
            if(msg.GradingCriteria.id == _gradingCriteria.id)
            {
                _gradingCriteria.Assign(msg.GradingCriteria);
                OnPropertyChanged(nameof(DisplayWeight));
                OnPropertyChanged(nameof(DisplayTitle));
                OnPropertyChanged(nameof(DisplayDescription));
            }
        }

        private void ShowAllGradesChangedMessageReceived(ShowAllGradesChangedMessage obj)
        {
            OnPropertyChanged(nameof(IsVisibleInOverview));
        }

        public override string ToString()
        {
            return DisplayTitle;
        }
    }
}
