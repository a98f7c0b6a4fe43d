using CommunityToolkit.Mvvm.ComponentModel;

namespace DrateTo.TeacherStudio.ViewModels;

/// <summary>
/// Base filter entry; used as is, it is the "all items" filter with a fixed grey colour.
/// </summary>
public class ItemFilterViewModel : ObservableObject
{
    #region private properties

    private string _displayName;

    #endregion

    public void Init(string displayName)
    {
        _displayName = displayName;
    }

    public virtual string DisplayName => _displayName;

    public virtual string Color => "#ADA9A2";

    public virtual bool IsAll => true;
}
