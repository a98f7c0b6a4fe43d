using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;

namespace DrateTo.TeacherStudio.ViewModels;

/// <summary>
/// Base for detail panes; the next and previous commands pass straight to the master detail given
/// in Init.
/// </summary>
public class DetailViewModel : ObservableRecipient
{
    private IMasterDetail _masterDetail;

    /// <summary>
    /// Until Init runs, both navigation commands fail on a null master detail.
    /// </summary>
    protected void Init(IMasterDetail masterDetail)
    {
        _masterDetail = masterDetail;
    }

    #region SelectNextItemCommand

    private RelayCommand _selectNextItemCommand;

    public RelayCommand SelectNextItemCommand => _selectNextItemCommand ?? (_selectNextItemCommand = new RelayCommand(SelectNextItemCommandExecute));

    private void SelectNextItemCommandExecute()
    {
        _masterDetail.SelectNextItem();
    }

    #endregion

    #region SelectPreviousItemCommand

    private RelayCommand _selectPreviousItemCommand;

    public RelayCommand SelectPreviousItemCommand => _selectPreviousItemCommand ?? (_selectPreviousItemCommand = new RelayCommand(SelectPreviousItemCommandExecute));

    private void SelectPreviousItemCommandExecute()
    {
        _masterDetail.SelectPreviousItem();
    }

    #endregion
}
