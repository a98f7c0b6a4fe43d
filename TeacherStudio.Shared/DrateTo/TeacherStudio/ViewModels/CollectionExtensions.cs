using System.Collections.ObjectModel;

namespace DrateTo.TeacherStudio.ViewModels;

public static class CollectionExtensions
{
    /// <summary>
    /// The index of the first item that matches, or -1.
    /// </summary>
    public static int FindIndex<T>(this ObservableCollection<T> items, Predicate<T> match)
    {
        for (var i = 0; i < items.Count; i++)
        {
            if (match(items[i])) return i;
        }
        return -1;
    }

    /// <summary>
    /// Inserts the item before the first item that sorts after it, so a sorted list stays sorted.
    /// </summary>
    public static void InsertSorted<T>(this ObservableCollection<T> items, IComparer<T> comparer, T item)
    {
        var index = 0;
        while (index < items.Count && comparer.Compare(items[index], item) <= 0) index++;
        items.Insert(index, item);
    }
}
