/*
 * Bundles a special block with the grid position and direction of its blast, plus a flag that
 * starts cleared.
 */
namespace FENLEVIA.Logic
{
	public class BoomInfo
	{
		public IDestorySpecialBlock specBlock;
		public IntVec2 boomPos;
		public BoomDir boomDir;

		public bool isUsed;

		public BoomInfo(IDestorySpecialBlock specBlock, IntVec2 boomPos, BoomDir boomDir)
		{
			this.specBlock = specBlock;
			this.boomPos = boomPos;
			this.boomDir = boomDir;

			this.isUsed = false;
		}
	}
}
