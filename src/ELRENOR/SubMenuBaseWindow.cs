/*
 * BaseWindow type for sub-menus that adds no behaviour of its own.
 */
namespace ELRENOR
{
    public class SubMenuBaseWindow : BaseWindow
    {
    }
}
