/*
 * Lets each platform supply the SQLite connection the shared code uses.
 */
using SQLite;

namespace Valrevex
{
    public interface ISQLite
    {
        SQLiteConnection GetConnection();
    }
}
