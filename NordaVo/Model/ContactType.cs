/*
 * Names the two kinds of contact a value can be: email or mobile.
 */
using SQLite;

namespace NordaVo.Model
{
    public enum ContactType
    {
        Email,
        Mobile
    }
}
