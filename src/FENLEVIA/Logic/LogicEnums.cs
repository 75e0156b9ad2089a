namespace FENLEVIA.Logic
{
    /// <summary>
    /// What sits on a board cell. None is an empty cell; the numbers are what the save data, the
    /// settings and the tutorial's block-type arrays hold.
    /// </summary>
    public enum OnBlockType
    {
        None = 0,
        NormalBlock = 1,
        BoomBlock = 2,
        LayerBlock2 = 3,
        BoomRangeBlock = 4,
    }

    // Width clears rows (the bomb's row and the ones above and below), Height clears columns.
    public enum BoomDir
    {
        Width,
        Height,
        Both,
    }

    public enum DestroyBlockState
    {
        Normal,
        First,
        Boom,
        BoomRange,
    }

    public enum Direction
    {
        None,
        Up,
        Down,
        Left,
        Right,
    }

    public enum LaserDir
    {
        Height,
    }

    public enum BoardActionAni
    {
        BreakBlock,
        Revive,
    }

    public enum ShapeLockType
    {
        Drag,
        Rotate,
        All,
    }

    // None is play going on; a saved round in any other state resumes its game over.
    public enum GameEndState
    {
        None,
        EndCount,
        ReviveBoard,
        GameEnd,
    }

    public enum CongTextType
    {
        None,
        Common,
        HighScore,
    }

    public enum BoardParticleType
    {
        Boom_Effect,
        Layer2_Effect,
    }
}
