// Stand-in for the program's hidden number tables: it decodes nothing and returns the id as the
// number.
namespace App
{
    internal static class DataTables
    {
        public static int GetInt(int id)
        {
            return id;
        }

        public static double GetDouble(int id)
        {
            return id;
        }
    }
}
