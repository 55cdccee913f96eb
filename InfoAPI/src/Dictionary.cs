/*
 * An empty generic class with one type parameter and no members.
 */
namespace InfoAPI
{
    internal class Dictionary<T>
    {
        public Dictionary()
        {
        }
    }
}
