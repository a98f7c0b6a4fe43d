using System.Text.RegularExpressions;

namespace DrateTo.Common
{
    /// <summary>
    /// Orders texts with the numbers in them compared by value, so "5b" comes before "10a"; other
    /// parts compare ignoring case.
    /// </summary>
    public class NaturalSortComparer<T>(bool inAscendingOrder = true) : IComparer<T>
    {
        public int Compare(T? x, T? y)
        {
            var left = Regex.Split(x?.ToString() ?? string.Empty, "([0-9]+)");
            var right = Regex.Split(y?.ToString() ?? string.Empty, "([0-9]+)");
            for (var i = 0; i < left.Length && i < right.Length; i++)
            {
                var result = long.TryParse(left[i], out var leftNumber) && long.TryParse(right[i], out var rightNumber)
                    ? leftNumber.CompareTo(rightNumber)
                    : string.Compare(left[i], right[i], StringComparison.CurrentCultureIgnoreCase);
                if (result != 0)
                    return inAscendingOrder ? result : -result;
            }
            return (inAscendingOrder ? 1 : -1) * left.Length.CompareTo(right.Length);
        }
    }
}
