/*
 * An internal class with only an empty constructor; it holds no state or behavior.
 */
namespace PRIDETRO
{
    class FolderDialogBehavior
    {
        public FolderDialogBehavior()
        {
        }
    }
}
