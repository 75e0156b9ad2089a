using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;
using FENLEVIA.Sdb;
using FENLEVIA.Util;
using FENLEVIA.Base;
using FENLEVIA.Tutorial;

namespace FENLEVIA.Logic
{
    /// <summary>
    /// Owns the row of pickable shapes. It draws each new shape by weighted chance from the shapes
    /// unlocked by cleared lines, keeps ignore lists so paired shapes do not follow each other, and
    /// refills the row when it empties or when one slot is refilled.
    /// </summary>
    public class ShapeGenerator : MPObject
    {
        private GameSetting gameSetting;
        private ShapeArray shapeConstData;
        public Transform[] shapePoss;
        private TestDefaultSkinData defaultSkin;

        [SerializeField]
        private Shape shapePrefab;

        [SerializeField]
        private int blockCount;

        // 보드
        [SerializeField]
        private GameBoard gameBoard;

        [SerializeField]
        private DynamicOnBoardBlockPool blockPool;

        // 디버그
        [SerializeField]
        private Text debugText;

        private List<int> debugList;


        private ShapeData[] totalShapes;        // 모든 모양 (shape_array.json) // xml 불러오고 모든 모양 보드 최대 값에 대입
        private List<ShapeData> canUseShapes;   // 고정 블록, 블록 추가 Bool에 따른 나오는 블록 종류

        private List<ShapeData> canLandShapeList;      // 보드상 착지할수 있는 모양

        /// <summary>
        /// Filled during a draw with ids from gameSetting.ignoreOverlapIDs. When a refill finishes
        /// it moves into blockIgnoreList, so the next refill avoids them.
        /// </summary>
        private List<int> currBlockIgnoreList;  // 현재 블록의 짝이되는 블록을 나오지 않게 하기 위한 Ignore리스트
        public List<int> blockIgnoreList { get; private set; }   // 블록 Ignore 리스트

        /// <summary>
        /// Must equal the sum of frequency over canUseShapes. SetCanUseShapeList rebuilds both
        /// together.
        /// </summary>
        private float canUseShapesFrequency;    // 모든 모형 등장 확률의 합

        private List<int> randCanLandShapeList = new List<int>();
        public List<Shape> shapeList { get; private set; }        // 모양 블록

        private ObjectPool<Shape> shapePool;


        /// <summary>
        /// 같은 모양 2개 이상이 다른 셋팅인 객체를 사용하면 문제 발생하기에 Pool에 담지 않고 이런 변수 처리를 통해 최소한 전역변수 사용
        /// </summary>
        public Vector2 shapeStartPos { get; private set; }
        private float widthAndMargin;

        private int randomSeed;

        public override void PreInit()
        {
            base.PreInit();

            debugList = new List<int>();
            gameSetting = SdbInstance<GameSetting>.Get();
            defaultSkin = SdbInstance<TestDefaultSkinData>.Get();

            // 블록 풀 초기화
            shapePool = new ObjectPool<Shape>(shapePrefab, "Shape", transform, blockCount, blockCount / 2);

            shapeList = new List<Shape>();
            canUseShapes = new List<ShapeData>();
            canLandShapeList = new List<ShapeData>();
            currBlockIgnoreList = new List<int>();
            blockIgnoreList = new List<int>();

            PreInitBlockSetting();

            InitShapeData();
            blockPool.PreInitDynamicBlockpool();

            // With a scale match of 1 the row spans the real rect width. Above 520 it is narrowed
            // by 150/874 of itself; for example, 874 becomes 724. Otherwise 520 is used.
            float viewWidth = 520;
            if (GameUtil.GetScaleMatch() == 1f)
            {
                viewWidth = GetComponent<RectTransform>().rect.width;
                if (viewWidth > 520)
                {
                    float extWidth = 150f * viewWidth / 874f;
                    viewWidth -= extWidth;
                }
            }
            // Slots start at -width/2 and step by width/2, so three slots sit at -w/2, 0 and +w/2.
            shapeStartPos = new Vector2(-viewWidth / 2 , 0);

            widthAndMargin = viewWidth / 2;
            float fStartPos = shapeStartPos.x;
            for (int i = 0; i < shapePoss.Length; i++)
            {
                shapePoss[i].localPosition = new Vector2(fStartPos, 0);
                fStartPos += widthAndMargin;
            }
        }

        private void Update()
        {
        }

        private void PreInitBlockSetting()
        {
            // Keeps the unlocked shape set in step whenever the cleared-line count changes.
            InGameData.Instance.OnNotifyChangedBreakLine += SetCanUseShapeList;
        }

        // 모든 모양 데이터 생성
        private void InitShapeData()
        {
            shapeConstData = SdbInstance<ShapeArray>.Get();
            totalShapes = shapeConstData.shapes;

            for (int i = 0; i < totalShapes.Length; i++)
            {
                debugList.Add(0);
            }
        }

        /// <summary>
        /// Tuto: 3개의 순서 모두 지정
        /// </summary>
        public void InitForTutorial(int[] shapeIDs)
        {
            Vector2 startPos = shapeStartPos;
            for (int i = 0; i < shapeIDs.Length; i++)
            {
                // A negative id leaves that slot empty, but the next slot still advances.
                if (shapeIDs[i] > -1)
                {
                    AddBlock(startPos, false, shapeIDs[i], 0, true);
                }
                startPos.x += widthAndMargin;
            }
            // Setting isInit makes InitShapeGenerator skip building shapes from save data, so
            // tutorial shapes stay in place.
            isInit = true;
        }

        /// <summary>
        /// Tuto: 랜덤 블록을 최초 생성함 (더미 블록 생성하여 UI 적용)
        /// </summary>
        public void InitRandomShapes()
        {
            Vector2 startPos = shapeStartPos;
            for (int i = 0; i < blockCount; i++)
            {
                // 999 means "draw a random shape" in AddBlock.
                AddBlock(startPos, false, 999, 0, true);
                startPos.x += widthAndMargin;
            }
            isInit = true;
        }

        public void InitShapeGenerator(SaveShapeData[] saveShape, List<int> blockIgnoreList)
        {
            this.blockIgnoreList = blockIgnoreList;
            // The unlocked list and the landable list must be built before any early return,
            // because later refills depend on both.
            SetCanUseShapeList(InGameData.Instance.BreakLineCount);         // 노출 가능한 블록 리스트를 갱신
            UpdateCanLandShapeData();                                       // 노출 가능한 블록 리스트에 보드 배치 가능 여부에 따라 배치 리스트 확인

            if (isInit)
            {
                return;
            }

            base.Init();
            Vector2 startPos = shapeStartPos;

            // 이전 블록이 저장되어 있는 데이터 값으로 생성 함
            for (int i = 0; i < saveShape.Length; i++)
            {
                AddBlock(startPos, saveShape[i]);
                startPos.x += widthAndMargin;
            }
            
            // This only spawns a full row when the save held no shapes, since ReloadBlocks returns
            // early if the list is not empty.
            ReloadBlocks();
        }

        public override void Release()
        {
            base.Release();

            for (int i = 0; i < shapeList.Count; i++)
            {
                // Each shape returns to its pool before its blocks are released back to blockPool.
                shapePool.Push(shapeList[i], false, true);
                shapeList[i].ReleaseShape(blockPool);
            }
            shapeList.Clear();

            blockPool.ReleaseDynamicBlockPool();
        }

        /// <summary>
        /// 아이템 사용으로 인한 블록 갱신
        /// </summary>
        private void ReloadBlocks(Vector2? blockSpawnPos = null)
        {
            // No position stands for "refill the whole row". That only happens once every shape
            // has been used. A position, the middle slot's zero included, refills a single slot.
            if (!IsEmptyList() && blockSpawnPos == null)
            {
                return;
            }

            Vector2 startPos = shapeStartPos;
            OnBlockType spawnBlockType = OnBlockType.None;

            // One random slot out of the row may receive the special LayerBlock2 piece, but only
            // when the cycle check for the current cleared-line count passes.
            int spawnBlockIdx = Random.Range(0, blockCount);

            if (GameUtil.IsSpawnSpecialBlock(gameSetting.specialBlockCycleDic[OnBlockType.LayerBlock2], InGameData.Instance.BreakLineCount))
            {
                spawnBlockType = OnBlockType.LayerBlock2;
            }

            // 리필을 다 뽑아 썼을 때
            if (blockSpawnPos == null)
            {
                for (int i = 0; i < blockCount; i++)
                {
                    AddBlock(startPos, false, 999, -1, false, spawnBlockIdx == i ? spawnBlockType : OnBlockType.None);
                    startPos.x += widthAndMargin;
                }
            }
            // 샤드 리필
            else
            {
                Vector2 spawnPos = blockSpawnPos.Value;
                AddBlock(spawnPos, false, 999, -1, false, spawnBlockType);
            }

            // The ignore ids gathered while drawing this refill become the previous-refill ignore
            // list, and the gathering list starts empty again.
            blockIgnoreList.Clear();
            blockIgnoreList.AddRange(currBlockIgnoreList);      // 현재 버블록 리스트를 이전 버블록 리스트로 갱신
            currBlockIgnoreList.Clear();
        }

        public IEnumerator ActivateAllBlockEach(bool activate, float blockFadeTime)
        {
            for (int i = 0; i < shapeList.Count; i++)
            {
                shapeList[i].SetActivate(activate, blockFadeTime);
            }
            yield return new WaitForSeconds(0.2f);
        }

        public void ActivateAllBlock(bool activate, float blockFadeTime)
        {
            Debug.Log("shapeList.Count: " + shapeList.Count);
            for (int i = 0; i < shapeList.Count; i++)
            {
                shapeList[i].SetActivate(activate, blockFadeTime);
            }
        }

        /// <summary>
        /// 블록 추가. 신규 블록을 추가할 경우, 단순 추가 할 경우, 데이터에 의한 추가할 경우 등에 따라 분리
        /// </summary>
        private void AddBlock(Vector2 spawnPos, bool isCheckBoard = false, int shapeID = 999, int rotIdx = -1, bool isTuto = false, OnBlockType specialBlockType = OnBlockType.None)
        {
            OnBoardBlock[] blocks;
            ShapeData newData;

            // 보드를 확인하여 생성하는 경우
            if (isCheckBoard)
            {
                // When nothing can land there is no landable shape to give, so a random one comes.
                newData = GetShapeDataFromBoard(shapeID) ?? GetRandomShapeData();
                rotIdx = gameBoard.GetCanRotIdx(newData);
                blocks = GetBlocksByShape(newData.shapeArr);
            }
            // 신규 블록 생성
            else if (shapeID == 999)
            {
                newData = GetRandomShapeData();
                blocks = GetBlocksByShape(newData.shapeArr, null, false, specialBlockType);
            }
            // 단순 데이터를 확인하여 생성하는 경우
            else
            {
                newData = totalShapes[shapeID];
                blocks = GetBlocksByShape(totalShapes[shapeID].shapeArr);
            }

            InitShapePrefab(spawnPos, RotationShapeArr(newData.shapeArr , newData.rotateCnt, rotIdx), newData.shapeId, blocks, isTuto);
        }


        /// <summary>
        /// 블록을 데이터에 값에 따라 추가하기
        /// </summary>
        private void AddBlock(Vector2 spawnPos, SaveShapeData saveData)
        {
            // Saved shapes keep their stored rotation and block types, so no rotation is applied.
            OnBoardBlock[] blocks = GetBlocksByShape(GameUtil.BoolArrayToArrLayout(saveData.blockArr), saveData.onBlockTypes.ToArray());
            InitShapePrefab(spawnPos, GameUtil.BoolArrayToArrLayout(saveData.blockArr), saveData.shapeID, blocks, false);
        }

        private void InitShapePrefab(Vector2 spawnPos, ArrayLayout shapeArr, int shapeID, OnBoardBlock[] blocks, bool isTuto)
        {
            Shape shape = shapePool.Pop(true);
            shape.InitShape(shapeArr, shapeID, blocks, Singleton<SkinManager>.Instance.GetBlockSkin(OnBlockType.NormalBlock, shapeID), isTuto);
            // The shape starts off-screen to the right, and ShowShape then moves it to spawnPos.
            shape.transform.localPosition = new Vector2(700, 0);
            
            shapeList.Add(shape);

            shape.OnCheckingBoard += gameBoard.CheckingBoard;
            shape.OnDestoryShape += PushToShapePool;
            shape.OnUpdateShape += gameBoard.UpdateShape;
            // Any show animation already running on this pooled shape is restarted rather than
            // stacked.
            shape.showRoutine = RestartCo(shape.showRoutine, shape.ShowShape(spawnPos));
        }

        private ArrayLayout RotationShapeArr(ArrayLayout shapeArr, int totalRotCnt , int idx = -1)
        {
            // With idx -1, the rotation count is drawn from 0 up to but not including totalRotCnt.
            // Each step turns the shape 90 degrees to the right.
            int randomCnt = (idx == -1 ? Random.Range(0, totalRotCnt) : idx);

            bool[,] boolArr = GameUtil.ArrLayoutToBoolArray(shapeArr);
            for (int i = 0; i < randomCnt; i++)
            {
                boolArr = GameUtil.RotateToRightArray(boolArr);
            }

            ArrayLayout layout = GameUtil.BoolArrayToArrLayout(boolArr);
            return layout;
        }

        /// <summary>
        /// 블록 리스트가 비었는지 확인
        /// </summary>
        private bool IsEmptyList()
        {
            return shapeList.Count == 0;
        }

        private void PushToShapePool(Shape shape, bool isChangeReFill, bool isShapeRefill)
        {
            // The shape leaves the list before any refill, so the emptiness check and the
            // duplicate filtering in GetShapeDataFromBoard only see the shapes that remain.
            shapePool.Push(shape, false, true);
            shapeList.Remove(shape);

            // A change refill swaps in a landable shape at the same slot, different from this one
            // and from the shapes on show.
            if (isChangeReFill)
            {
                shape.ReleaseShape(blockPool);
                AddBlock(shape.originalLocalPos, isChangeReFill, shape.shapeID);
            }
            else
            {
                shape.ReleaseShape(null);

                if (isShapeRefill)
                {
                    ReloadBlocks(shape.originalLocalPos);
                }
                else if (IsEmptyList())
                {
                    ReloadBlocks();
                }
            }

            // 블록이 놓을 수 있는 상태인지 확인
            gameBoard.CheckGameOver(shapeList.ToArray(), true);
        }

        /// <summary>
        /// All View - 클리어 줄 개수에 따라 출현가능한 모든 모양 리스트 생성
        /// </summary>
        private void SetCanUseShapeList(int breakLineCount)
        {
            canUseShapes.Clear();
            canUseShapesFrequency = 0;

            for (int i = 0; i < totalShapes.Length; i++)
            {
                // A shape is unlocked once the cleared-line count reaches its requireLine.
                if (breakLineCount >= totalShapes[i].requireLine)
                {
                    canUseShapesFrequency += totalShapes[i].frequency;
                    canUseShapes.Add(totalShapes[i]);
                }
            }

            Debug.Log("FULL FRE: " + canUseShapesFrequency);
        }

        /// <summary>
        /// 착지가능한 모형이 하나도 없는지 확인
        /// </summary>
        public bool IsHaveCanLandShapeData()
        {
            return canLandShapeList.Count > 0;
        }

        public bool IsShowingAnimation()
        {
            for (int i = 0; i < shapeList.Count; i++)
            {
                if (shapeList[i].showRoutine != null)
                {
                    return true;
                }
            }
            return false;
        }

        public void UpdateCanLandShapeData()
        {
            canLandShapeList.Clear();

            for (int i = 0; i < canUseShapes.Count; i++)
            {
                // Only unlocked shapes that fit somewhere on the board in some rotation are kept.
                // Ids listed in ignoreBlockIDs are then dropped.
                if (gameBoard.CanPlaceShape(canUseShapes[i].shapeArr, canUseShapes[i].rotateCnt))
                {
                    bool isIgnoreBlock = false; //새로 새롭게 등장하는 블록 ID 모아둔 배열
                    for (int j = 0; j < gameSetting.ignoreBlockIDs.Length; j++)
                    {
                        if (gameSetting.ignoreBlockIDs[j] == canUseShapes[i].shapeId)
                        {
                            isIgnoreBlock = true;
                            break;
                        }
                    }

                    if (isIgnoreBlock)
                    {
                       continue;
                    }
                    canLandShapeList.Add(canUseShapes[i]);
                }
            }
        }

        /// <summary>
        /// 등장가능한 모형 ID 가져오기
        /// </summary>
        private ShapeData GetRandomShapeData()
        {
            // 블록 데이터가 없음 (Error)
            if (totalShapes == null)
            {
                Debug.LogError("Shape Data is NULL!!!!");
                return null;
            }

            // 출현 가능한 모든 블록 확률의 합에서 비이서 ID 확인 하고 모형 데이터 가져오기
            return canUseShapes[GetRandomShapeIdxByFrequency()];
        }

        /// <summary>
        /// 보드에서 놓을수 있는 모양 가져오기 
        /// </summary>
        private ShapeData GetShapeDataFromBoard(int prevShapeID)
        {
            // 현재 보드에 놓을수 있는 공간이 없음 (ERROR)
            if (!IsHaveCanLandShapeData())
            {
                // ERROR
                return null;
            }

            // 리스트 복사
            List<ShapeData> canLandShape = new List<ShapeData>(canLandShapeList);

            // 거꾸로 for문
            for (int i = canLandShape.Count - 1; i >= 0; i--)
            {
                // 조건 #1: [이전 모양 ID] 확인. 착지 가능 리스트에서 이전 모양과 일치하는 ID 는 블록 제거 
                if (canLandShape[i].shapeId == prevShapeID)
                {
                    canLandShape.Remove(canLandShape[i]);
                }
                else
                {
                    // 조건 #2: [현재 존재하는 모양] 확인. 현재 보이고 있는 모양 ID와 일치하는 블록 제거
                    bool isRemoveShape = false;
                    for (int j = 0; j < shapeList.Count; j++)
                    {
                        if (canLandShape[i].shapeId == shapeList[j].shapeID)
                        {
                            isRemoveShape = true; // 지운다 
                            break;
                        }
                    }

                    if (isRemoveShape) // 지운다
                    {
                        canLandShape.Remove(canLandShape[i]); // 현재 모형 제거
                    }
                }
            }

            // 착지 정보가 없을 경우
            if (canLandShape.Count == 0)
            {
                // 보드에 현재 보여지는 모양과 같다면 해당 모양으로 반환
                if (shapeList.Count > 0)
                {
                    ShapeData shownShapeData = totalShapes[shapeList[0].shapeID];

                    for (int i = 0; i < canLandShapeList.Count; i++)
                    {
                        if (shownShapeData.shapeId == canLandShapeList[i].shapeId)
                        {
                            return shownShapeData;
                        }
                    }
                }

                // 보드에 놓았던 이전 블록의 모양을 놓을 수 있는지 확인(한번 놓은 블록을 다시 놓을 수 있도록) 후 해당 모형으로 반환
                ShapeData prevShapeData = totalShapes[prevShapeID];
                for (int i = 0; i < canLandShapeList.Count; i++)
                {
                    if (prevShapeData.shapeId == canLandShapeList[i].shapeId)
                    {
                        return prevShapeData;
                    }
                }

                // Else any landable shape, even one on show.
                canLandShape.AddRange(canLandShapeList);
            }

            // 위 조건 확인 결과로 현재 모형 리스트에서 가져오기
            return canLandShape[Random.Range(0, canLandShape.Count)];
        }

        /// <summary>
        /// 모형 블록 색상 가져오기: isExternal - true: 외부 상황 / false: 블록 정보에 따라 색상 가져오기 
        /// </summary>
        public OnBoardBlock[] GetBlocksByShape(ArrayLayout shapeArr, OnBlockType[] blockData = null, bool isExternal = false, OnBlockType specialBlockType = OnBlockType.None)
        {
            // Counts the filled cells. One pooled block is taken per filled cell, in row-major
            // order.
            int blockLen = 0;

            // 배열 갯수 책출
            for (int i = 0; i < shapeArr.rows.Length; i++)
            {
                bool[] row = shapeArr.rows[i].row;

                for (int j = 0; j < row.Length; j++)
                {
                    if (row[j])
                    {
                        blockLen++;
                    }
                }
            }

            OnBoardBlock[] onBlocks = new OnBoardBlock[blockLen];

            // 아이템 사용에 의한 색상 변경
            if (isExternal)
            {
                for (int i = 0; i < blockLen; i++)
                {
                    onBlocks[i] = blockPool.GetBlock(OnBlockType.NormalBlock);
                }
                return onBlocks;
            }


            // 기본 셋팅일 경우
            int specialBlockIdx = 99;
            if (blockData == null)
            {
                // The special block goes to cell specialBlockIdx, drawn from the shape's cells.
                specialBlockIdx = Random.Range(0, blockLen);

                for (int i = 0; i < blockLen; i++)
                {
                    if (specialBlockType != OnBlockType.None && specialBlockIdx == i)
                    {
                        onBlocks[i] = blockPool.GetBlock(specialBlockType);
                    }
                    else
                    {
                        onBlocks[i] = blockPool.GetBlock(OnBlockType.NormalBlock);
                    }
                }
                return onBlocks;
            }

            // 로딩 등의 추가 요인(?)일 경우
            for (int i = 0; i < blockLen; i++)
            {
                if (blockData[i] == OnBlockType.LayerBlock2)
                {
                    onBlocks[i] = blockPool.GetBlock(OnBlockType.LayerBlock2);
                }
                else if (blockData[i] == OnBlockType.BoomBlock)
                {
                    onBlocks[i] = blockPool.GetBlock(OnBlockType.BoomBlock);
                }
                else
                {
                    onBlocks[i] = blockPool.GetBlock(OnBlockType.NormalBlock);
                }
            }

            return onBlocks;
        }

        /// <summary>
        /// 생성 확률에 따라 블록을 리스트에서 가져온다
        /// </summary>
        private int GetRandomShapeIdxByFrequency()
        {
            // 출현 가능한 모든 모형 확률의 합 범위 내 비이서 
            int shapeID = 0;
            int resultIdx = 0;
            bool isExitWhile = false;

            // 중복 블록 확인
            while (!isExitWhile)
            {
                // A roulette pick. With weights 2, 3 and 5 (total 10), a draw of 0.45 gives 4.5,
                // which falls in the second band (2 to 5).
                float randFrequency = Random.Range(0.0f, 1.0f) * canUseShapesFrequency;
                float tempTotalFrequency = 0.0f;

                for (int i = 0; i < canUseShapes.Count; i++)
                {
                    tempTotalFrequency += canUseShapes[i].frequency;

                    if (randFrequency <= tempTotalFrequency)
                    {
                        shapeID = canUseShapes[i].shapeId;
                        resultIdx = i;
                        break;
                    }
                }

                // The loop repeats until the drawn id is in neither ignore list. If every unlocked
                // shape is ignored, it never ends.
                isExitWhile = true;

                // 이전 버블록 아이디와 같다면 다시 뽑기
                for (int i = 0; i < blockIgnoreList.Count; i++)
                {
                    if (blockIgnoreList[i] == shapeID)
                    {
                        Debug.Log("_____IGNORE!!_____" + shapeID);
                        isExitWhile = false;
                        break;
                    }
                }

                // 이전 버블록 리스트 거꾸로 확인 하여 같다면 뽑기
                for (int i = 0; i < currBlockIgnoreList.Count; i++)
                {
                    if (currBlockIgnoreList[i] == shapeID)
                    {
                        Debug.Log("_____IGNORE!!___Curr__" + shapeID);
                        isExitWhile = false;
                        break;
                    }
                }
            }

            // 현재 리스트(gameSetting.ignoreOverlapIDs)에 존재하는 블록 ID는 다음 블록이 안나오도록 셋팅
            for (int i = 0; i < gameSetting.ignoreOverlapIDs.Length; i++)
            {
                if (gameSetting.ignoreOverlapIDs[i] == shapeID)
                {
                    currBlockIgnoreList.Add(shapeID);
                }
            }

            return resultIdx;
        }

        /// <summary>
        /// 아이템 사용
        /// </summary>
        public void UseItem(ShapeItemInterface shapeItem)
        {
            // The item receives the current shapes first. After that, each shape routes its clicks
            // and cancels to the item.
            shapeItem.StartItemUsing(shapeList.ToArray());

            for (int i = 0; i < shapeList.Count; i++)
            {
                shapeList[i].isUsingItem = true;
                shapeList[i].OnClickedShape = shapeItem.OnClickedShape;
                shapeList[i].OnCancelItemUse = shapeItem.OnCancelUsingItem;
            }
        }

        public bool IsUsingItem()
        {
            for (int i = 0; i < shapeList.Count; i++)
            {
                if (shapeList[i].isUsingItem)
                {
                    return true;
                }
            }

            return false;
        }

        // 리워드 광고 시 블록 이동 제한을 위해 사용
        public void SetCanUseShapes(bool isCan)
        {
            for (int i = 0; i < shapeList.Count; i++)
            {
                shapeList[i].isCanMove = isCan;
            }
        }

        public List<SaveShapeData> GetSaveShapeData()
        {
            List<SaveShapeData> saveData = new List<SaveShapeData>();

            for (int i = 0; i < shapeList.Count; i++)
            {
                SaveShapeData data = new SaveShapeData();
                data.blockArr = GameUtil.ArrLayoutToBoolArray(shapeList[i].shapeArrLayout);
                data.shapeID = shapeList[i].shapeID;
                // onBlockTypes is cleared before filling in case SaveShapeData starts it
                // non-empty.
                data.onBlockTypes.Clear();

                for (int j = 0; j < shapeList[i].blockTypeList.Count; j++)
                {
                    data.onBlockTypes.Add(shapeList[i].blockTypeList[j]);
                }

                saveData.Add(data);
            }

            return saveData;
        }

        // 취소 버튼 Method
        public void AllCancelShpaes()
        {
            for (int i = 0; i < shapeList.Count; i++)
            {
                shapeList[i].CancelShape();
            }
            gameBoard.ClearBoardAndBlockColor();
        }

        //////////////////////////////// Tuto /////////////////////////////
        /// <summary>
        /// Tuto: 모양을 움직이거나 돌리지 못하게 하기
        /// </summary>
        public void SetLockShapes(ShapeLockType lockType, bool enable, int idx = -1)
        {
            // 전체
            if (idx == -1)
            {
                for (int i = 0; i < shapeList.Count; i++)
                {
                    SetLockShape(lockType, enable, i);
                }
            }
            // 특정 idx만
            else
            {
                SetLockShape(lockType, enable, idx);
            }

        }

        private void SetLockShape(ShapeLockType lockType, bool enable, int idx)
        {
            switch (lockType)
            {
                case ShapeLockType.Drag:
                    shapeList[idx].isCanDrag = enable;
                    break;
                case ShapeLockType.Rotate:
                    shapeList[idx].isCanRotate = enable;
                    break;
                case ShapeLockType.All:
                    shapeList[idx].isCanDrag = enable;
                    shapeList[idx].isCanRotate = enable;
                    break;
            }
        }


        /// <summary>
        /// [DEbug] 존재 블록 확인
        /// </summary>
        private void WriteDebugText(int idx)
        {
            // Counts how often each id was drawn. The text is built but never shown.
            string txt = string.Empty;
            for (int i = 0; i < debugList.Count; i++)
            {
                if (i == idx)
                {
                    debugList[i]++;
                }
                txt += "ID[" + i + "]:" + debugList[i] + " / ";
            }
        }
    }
}
