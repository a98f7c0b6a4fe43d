namespace DrateTo.Common
{
    public static class EnumExtensions
    {
        /// <summary>
        /// Every member of the enum, in declaration order.
        /// </summary>
        public static List<T> AsList<T>() where T : struct, Enum => Enum.GetValues<T>().ToList();
    }
}
