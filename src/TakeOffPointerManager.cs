/*
 * Extends PointerManager with named block reasons. It blocks for Loading when a level finishes or
 * a loading screen opens, and unblocks when the loading screen closes.
 */
using ELRENOR;

public class TakeOffPointerManager : PointerManager
{
    protected override void Awake()
    {
        base.Awake();
        using (GameEventSystem.Context(this))
        {
            var ev = GameEventSystem.Events;
            ev.levelFinished.AddListener(BlockForLoading);
            ev.requestOpenLoadingScreen.AddListener(BlockForLoading);
            ev.requestCloseLoadingScreen.AddListener(UnblockForLoading);
        }
    }

    private void BlockForLoading()
    {
        BlockFor((int)eTakeOffBlockedBy.Loading);
    }

    private void UnblockForLoading()
    {
        UnblockFor((int)eTakeOffBlockedBy.Loading);
    }

    /// <summary>
    /// Each reason is its own bit from 1&lt;&lt;4 upward, so several can be set at once.
    /// </summary>
    [System.Flags]
    public enum eTakeOffBlockedBy
    {
        Shop = 1<<4, // 16
        Cinematic = 1<<5, // 32
        Loading = 1<<6, // 64
        Challenge = 1<<7, // 128
        Tips = 1<<8 // 256 
    }

    protected override string GetBlockerList()
    {
        string txt = base.GetBlockerList();
        // Adds the name of each reason currently set to the base list.
        foreach (eTakeOffBlockedBy v in System.Enum.GetValues(typeof(eTakeOffBlockedBy)))
        {
            if(IsBlockedBy((int)v))
                txt += " " + v.ToString();
        }
        return txt;
    }
}
