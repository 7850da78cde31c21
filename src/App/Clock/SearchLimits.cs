/*
 * Fixed limits: move count, default maximum search depth, and the extension allowance.
 */
namespace App.Clock
{
	class SearchLimits
	{
		public const int MovesLimit = 50;
		public const int DepthLimit = 255;
		public const int ExtensionLimit = 8;
	};
}
