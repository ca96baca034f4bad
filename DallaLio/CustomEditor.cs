/*
 * Editor subclass with no added members, behaving exactly like Editor.
 */
using Xamarin.Forms;

namespace DallaLio
{
    public class CustomEditor: Editor
    {
    }
}
