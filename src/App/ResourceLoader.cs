// Stand-in for the program's hidden string table: it decodes nothing and returns the id as text.
namespace App
{
    internal static class ResourceLoader
    {
        public static string LookupString(int id)
        {
            return id.ToString();
        }
    }
}
