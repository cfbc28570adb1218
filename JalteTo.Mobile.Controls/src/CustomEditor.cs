using Xamarin.Forms;

namespace JalteTo.Mobile.Controls
{
    /// <summary>
    /// Adds no members, so it behaves exactly like Editor.
    /// </summary>
    public class CustomEditor : Editor
    {
    }
}
