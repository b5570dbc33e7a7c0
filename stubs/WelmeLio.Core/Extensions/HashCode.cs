// Stand-in for the WelmeLio.Core library, which is not available: only the members this project calls.
namespace WelmeLio.Core.Extensions
{
    public static class HashCode
    {
        /// <summary>
        /// combines the seed with the value's hash code
        /// </summary>
        public static int HashObject(int seed, object value)
        {
            unchecked
            {
                return (seed * 31) + (value?.GetHashCode() ?? 0);
            }
        }
    }
}
