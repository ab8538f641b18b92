// Stand-in for namespaces the game only imports (DOTween, Tacticsoft TableView, HyperspaceTeam's tables; not
// available here): one empty type each so the using directives resolve.
namespace DG.Tweening
{
	public static class DOTween
	{
	}
}

namespace Tacticsoft
{
	public class TableView
	{
	}
}

namespace HyperspaceTeam.JsonTable
{
	public static class JsonTablePlaceholder
	{
	}
}

namespace HyperspaceTeam.TrackedTable
{
	public static class TrackedTablePlaceholder
	{
	}
}
