/*
 * Declares a class with no members, holding no data or behavior.
 */
namespace DallaLio.Models
{
    public class CheckClass
    {
    }
}
