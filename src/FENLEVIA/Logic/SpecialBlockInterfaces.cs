namespace FENLEVIA.Logic
{
    /// <summary>
    /// A block that goes off when cleared (bombs). The board queues it and calls OnDestoryBlock in
    /// the next chain round; isUsed keeps it from going off twice.
    /// </summary>
    public interface IDestorySpecialBlock
    {
        bool isUsed { get; set; }
        void OnDestoryBlock(GameBoard board, IntVec2 boardSize, IntVec2 pos, BoomDir boomDir, bool isFirstBreak);
    }

    /// <summary>
    /// A block that may survive a clear. OnDisruptBlock returns false when it stays on the board,
    /// and savingBlockType is then what the cell is saved as.
    /// </summary>
    public interface IDisruptSpecialBlock
    {
        OnBlockType savingBlockType { get; set; }
        bool OnDisruptBlock(bool isFirstBreak);
    }

    // A block that is shown flying onto the board before it lands.
    public interface IShowingBlock
    {
        void ShowWill();
        void ShowDone();
    }

    // An item that works on one of the tray shapes, picked by a tap.
    public interface ShapeItemInterface
    {
        void StartItemUsing(Shape[] shapes);
        void OnClickedShape(Shape shape);
        void OnCancelUsingItem();
    }
}
