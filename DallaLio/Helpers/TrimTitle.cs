/*
 * Declares a class with no members, holding no data or behavior.
 */
namespace DallaLio.Helpers
{
    public class TrimTitle
    {
    }
}
