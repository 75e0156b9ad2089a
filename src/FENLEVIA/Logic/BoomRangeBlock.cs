namespace FENLEVIA.Logic
{
    /// <summary>
    /// A bomb that always clears both ways: its three rows and its three columns, however it was
    /// caught.
    /// </summary>
    public class BoomRangeBlock : BoomBlock
    {
        public override void OnDestoryBlock(GameBoard board, IntVec2 boardSize, IntVec2 pos, BoomDir boomDir, bool isFirstBreak)
        {
            base.OnDestoryBlock(board, boardSize, pos, BoomDir.Both, isFirstBreak);
        }
    }
}
