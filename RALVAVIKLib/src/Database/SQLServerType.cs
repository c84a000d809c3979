/*
 * Database server kind: Unknown is the zero default, followed by MySQL and MsSQL.
 */
namespace RALVAVIK.Lib.Database
{
    public enum SQLServerType
    {
        Unknown,
        MySQL,
        MsSQL
    }
}
