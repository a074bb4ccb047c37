/*
 * Declares a DirectorController subtype that adds no members of its own.
 */
namespace ELRENOR.Cinematics
{
    public class TellStoryDirectorController : DirectorController
    {
	}
}
