// Stand-in for the licence checker's hidden string table, which is not part of this source.
// It holds no strings and decodes nothing: every lookup returns null.
namespace ResourceStrings
{
    internal static class StringLookup
    {
        public static string GetString(int id)
        {
            return null;
        }
    }
}
