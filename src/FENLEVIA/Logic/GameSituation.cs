using System;
using System.Collections.Generic;
using FENLEVIA.Logic;

namespace FENLEVIA
{
    /// <summary>
    /// The saved round, stored as JSON under the key "GameSituation": the 8x8 board, the tray
    /// shapes, the round's InGameData, the refill ignore list, the line each special block cycle
    /// comes due at, the lines counted toward stars and the bombs spawned.
    /// </summary>
    [Serializable]
    public class GameSituation : ISaveData
    {
        public SaveBlockData[,] boardData;
        public List<SaveShapeData> shapeDataList;
        public SaveInGameData saveInGameData;
        public List<int> ignoreBlockIdList;
        public Dictionary<OnBlockType, int> nextLineDic;
        public SaveType<int> totalLinesForStar;
        public SaveType<int> spawnBoomCount;

        /// <summary>
        /// A new round: empty board, no shapes (the tray fills itself), change charges at
        /// changeCount, and an empty cycle dictionary (every special cycle starts from 0).
        /// </summary>
        public void ResetGameSituation(int changeCount)
        {
            boardData = new SaveBlockData[8, 8];
            shapeDataList = new List<SaveShapeData>();
            saveInGameData = new SaveInGameData();
            saveInGameData.ResetData(changeCount);
            ignoreBlockIdList = new List<int>();
            nextLineDic = new Dictionary<OnBlockType, int>();
            totalLinesForStar = new SaveType<int>(0);
            spawnBoomCount = new SaveType<int>(0);
        }

        public void DefaultCheck(ISaveData defaultData)
        {
            GameSituation defaultSituation = (GameSituation)defaultData;
            SaveHelper.CheckNullData(ref boardData, defaultSituation.boardData);
            SaveHelper.CheckNullData(ref shapeDataList, defaultSituation.shapeDataList);
            SaveHelper.CheckNullData(ref saveInGameData, defaultSituation.saveInGameData);
            SaveHelper.CheckNullData(ref ignoreBlockIdList, defaultSituation.ignoreBlockIdList);
            SaveHelper.CheckNullData(ref nextLineDic, defaultSituation.nextLineDic);
            SaveHelper.CheckNullData(ref totalLinesForStar, defaultSituation.totalLinesForStar);
            SaveHelper.CheckNullData(ref spawnBoomCount, defaultSituation.spawnBoomCount);
        }
    }
}

namespace FENLEVIA.Logic
{
    // One saved board cell; the default is an empty cell.
    [Serializable]
    public struct SaveBlockData
    {
        public OnBlockType onBlockType;
        public int shapeID;
    }

    /// <summary>
    /// One saved tray shape: its cells as placed (rotation applied), its id, and the type of each
    /// filled cell in row order.
    /// </summary>
    [Serializable]
    public class SaveShapeData
    {
        public bool[,] blockArr;
        public int shapeID;
        public List<OnBlockType> onBlockTypes = new List<OnBlockType>();
    }
}
