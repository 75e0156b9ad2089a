/*
 * Keeps the puzzle grid: one array of background cells, one of landed blocks, one of removed
 * blocks waiting for break animations, and a save array that mirrors each cell's block type and
 * shape ID. While a shape is dragged, UpdateShape snaps it to the nearest cell, shadows the cells
 * it would cover and highlights the lines it would complete; CheckingBoard then lands it on the
 * cells that preview chose. Landing clears full rows and columns through DestroyBlock, which moves
 * removed blocks into the animation array and queues bomb blocks that fire in rounds until no new
 * ones are queued. PlayBoardAnimation and PlayDestroyAnimation read that array, and
 * isBoardAnimating makes previews and landing return early while it is set. PreInit must run
 * before any other call, since it builds the lists, the action table and the grid.
 */
using System.Linq;
using DG.Tweening;
using UnityEngine;
using FENLEVIA.Base;
using FENLEVIA.Sdb;
using FENLEVIA.Util;
using System;
using System.Collections;
using System.Collections.Generic;

namespace FENLEVIA.Logic {
	public class GameBoard : MPObject {
		[SerializeField]
		private BoardBlock blockPrefab;
        [SerializeField]
        private Transform boardBGTrs;
		[SerializeField]
		private Transform onBlockTrs;

		[SerializeField]
		private IntVec2 boardSize;
		[SerializeField]
		private float blockMargin;

		[SerializeField]
		private DynamicOnBoardBlockPool blockPool;
		[SerializeField]
		private ShapeGenerator shapeGenerator;
        [SerializeField]
        private BoomLaserPool boomLaserPool;

        public Action<int> OnCheckGetStar;
		public Func<IEnumerator> OnStartClearAnimation;

		/// <summary>
		/// Cells filled by the most recently landed shape, rebuilt on each successful CheckingBoard
		/// call.
		/// </summary>
		public List<IntVec2> lastBlockPosList { get; private set; }
		/// <summary>
		/// Columns (x) and, below, rows (y) found full by GetFullLines; the same lists are refilled
		/// by every preview and every landing.
		/// </summary>
		public List<int> verticalLines { get; private set; }
		public List<int> horizontalLines { get; private set; }
		/// <summary>
		/// Bomb blasts recorded by PlayDestroyAnimation for the animation phase; cleared when a
		/// shape lands.
		/// </summary>
		public List<SourceBlockData> boomAniPosList { get; private set; }
		/// <summary>
		/// Bombs waiting to fire; DestroyBlock adds to it and ClearFullLines drains it in rounds.
		/// </summary>
		private List<BoomInfo> boomBlockList;
		public List<BoomLaser> laserList { get; private set; }
		public List<IntVec2> holeAnimationList { get; private set; }

		/// <summary>
		/// All grids below are indexed [x, y], with y growing downward on screen because
		/// SpawnBoardBlocks lowers the position for each later row.
		/// </summary>
		private BoardBlock[,] boardBlocks;
        private OnBoardBlock[,] onBoard;
		/// <summary>
		/// Holds blocks removed from onBoard until their animation takes them; a bomb cell can sit
		/// in both arrays at once.
		/// </summary>
		private OnBoardBlock[,] animationBoard;
        /// <summary>
        /// Shared with the caller of InitGameBoard and handed back by GetSaveBoardData as the same
        /// array.
        /// </summary>
        private SaveBlockData[,] saveBlockData;

		private Rect boardBlockRect;
		/// <summary>
		/// (99, 99) marks that no valid preview position exists; CheckingBoard refuses to land
		/// while it holds this value.
		/// </summary>
		private IntVec2 _closeBoardBlockMinPos = new IntVec2(99, 99);
		private List<IntVec2> crossBoomPosList;

		private List<IntVec2> previewPosList = new List<IntVec2>();

		public int specialBlockCount { get; set; }
		public bool isBoardAnimating { get; set; }

		/// <summary>
		/// Break-animation coroutines kept so Release can stop them.
		/// </summary>
		private List<Coroutine> blockAnimRoutine;
		/// <summary>
		/// Set at the start of each preview and cleared only when the preview reaches its end, so a
		/// shape whose last preview was rejected cannot land.
		/// </summary>
		private bool isExceptionBlock;
		/// <summary>
		/// Blocks whose break animation is still running; Release returns them to the pool if the
		/// animation is cut short.
		/// </summary>
		private List<OnBoardBlock> endAniBlock;

		/// <summary>
		/// Only BreakBlock and Revive are registered, so PlayBoardAnimation with any other value
		/// throws on the lookup.
		/// </summary>
		private Dictionary<BoardActionAni, BoardActionBase> boardActionDic;

		public bool isTutorial { get; private set; }
		public int tutoDragCount { get; set; }


        #region Init Functions
        /// <summary>
        /// Builds every list, registers both board actions and spawns the grid; the other methods
        /// assume this has run.
        /// </summary>
        public override void PreInit() {
			base.PreInit();
            boomLaserPool.PreInit();

			lastBlockPosList = new List<IntVec2>();
			blockAnimRoutine = new List<Coroutine>();
			verticalLines = new List<int>();
			horizontalLines = new List<int>();
			boomAniPosList = new List<SourceBlockData>();
			laserList = new List<BoomLaser>();
			holeAnimationList = new List<IntVec2>();
			crossBoomPosList = new List<IntVec2>();
			endAniBlock = new List<OnBoardBlock>();
			boomBlockList = new List<BoomInfo>();
			boardActionDic = new Dictionary<BoardActionAni, BoardActionBase>();
			boardActionDic.Add(BoardActionAni.BreakBlock, new LineBreakAction(this));
			boardActionDic.Add(BoardActionAni.Revive, new ReviveAction(this));

			SpawnBoardBlocks();
		}
		/// <summary>
		/// Lays out cells row by row from the start offsets given by GameUtil, stepping by cell
		/// size plus margin. Each cell is named by its row-major index: on a board 8 wide, cell (2,
		/// 1) is named 1 * 8 + 2 = 10.
		/// </summary>
		private void SpawnBoardBlocks() {
			boardBlocks = new BoardBlock[boardSize.x, boardSize.y];
			onBoard = new OnBoardBlock[boardSize.x, boardSize.y];
			animationBoard = new OnBoardBlock[boardSize.x, boardSize.y];

			Rect blockRect = blockPrefab.rectTrs.rect;
			float startX = GameUtil.GetDivideStartPos(blockRect.width, blockMargin, boardSize.x);
			Vector2 pos = new Vector2(startX, GameUtil.GetDivideStartPos(blockRect.height, blockMargin, boardSize.y, false));
            int incIdx = 0;
			for(int y = 0; y < boardSize.y; ++y) {
				pos.x = startX;
				for(int x = 0; x < boardSize.x; ++x) {
					BoardBlock block = Instantiate(blockPrefab, boardBGTrs, false);
                    block.name = (incIdx++).ToString();
					block.InitBlock(GameUtil.HexToColor("CCB692"));
					block.transform.localPosition = pos;
					boardBlocks[x, y] = block;
					onBoard[x, y] = null;
					pos.x += blockRect.width + blockMargin;
				}
				pos.y -= blockRect.height + blockMargin;
			}
			// Every cell shares the prefab size, so the first cell's rect serves as the size for
			// the edge test in IsInSideBoard.
			boardBlockRect = boardBlocks[0, 0].rectTrs.rect;
		}

		public void InitBeforeAnimation() {

		}
        /// <summary>
        /// Restores landed blocks from save data, skipping cells whose type is None; the array must
        /// be at least boardSize in both dimensions.
        /// </summary>
        public void InitGameBoard(SaveBlockData[,] saveBlockData) {
			base.Init();
			isTutorial = false;
			this.saveBlockData = saveBlockData;

			isBoardAnimating = false;

			for (int y = 0; y < boardSize.y; y++) {
				for (int x = 0; x < boardSize.x; x++) {
					if (saveBlockData[x, y].onBlockType == OnBlockType.None) continue;
					InitBlock(new IntVec2(x, y), saveBlockData[x, y].onBlockType, saveBlockData[x,y].shapeID);
				}
			}
		}
		/// <summary>
		/// The board is filled before saveBlockData is replaced, because SetBoardByBoardData does
		/// not write save data.
		/// </summary>
		public void InitForTutorial(int[,] shapeIdData) {
			SetBoardByBoardData(shapeIdData);
			isTutorial = true;
			GameSituation gameSituation = new GameSituation();
			gameSituation.ResetGameSituation(5);

			saveBlockData = gameSituation.boardData;
		}
		/// <summary>
		/// Locks every cell. A value of -1 in shapeIdData, or in blockTypeData when no shape IDs
		/// are given, leaves a cell empty; a missing type array means NormalBlock and missing shape
		/// IDs mean 0.
		/// </summary>
		public void SetBoardByBoardData(int[,] shapeIdData = null, int[,] blockTypeData = null) {
			int[,] checkExsistArr = shapeIdData ?? blockTypeData;
			for(int y = 0; y < boardSize.y; y++) {
				for(int x = 0; x < boardSize.x; x++) {
					boardBlocks[x, y].isLocked = true;
					Debug.Log($"checkExsistArr: {checkExsistArr[x, y]}");
					if (checkExsistArr[x, y] == -1) continue;
					InitBlock(new IntVec2(y, x), blockTypeData == null ? OnBlockType.NormalBlock : (OnBlockType)blockTypeData[x, y], shapeIdData == null ? 0 : shapeIdData[x, y]);
				}
			}
		}
		public void AllLockBoard(bool isLock) {
			for(int y = 0; y < boardBlocks.GetLength(1); y++) {
				for(int x = 0; x < boardBlocks.GetLength(0); x++) {
					boardBlocks[x, y].isLocked = isLock;
				}
			}
		}
		/// <summary>
		/// Changes only the listed cells; positions outside the board throw.
		/// </summary>
		public void AllLockBoard(IntVec2[] posArr, bool isLock) {
			for(int i = 0; i < posArr.Length; i++) {
				IntVec2 pos = posArr[i];
				boardBlocks[pos.x, pos.y].isLocked = isLock;
			}
		}
        /// <summary>
        /// Takes a pooled block of the given type, puts it over the cell and records it in onBoard;
        /// save data is left unchanged.
        /// </summary>
        private void InitBlock(IntVec2 pos, OnBlockType blockType, int shapeID) {
			OnBoardBlock block = blockPool.GetBlock(blockType);

            Debug.Log($"INIT BLOCK!!, pos: {pos}, blockTYPE: {blockType}blockName: {block.name}");

            block.transform.SetParent(onBlockTrs);
			block.transform.position = boardBlocks[pos.x, pos.y].transform.position;
			block.InitOnBoardBlock(shapeID, SkinManager.Instance.GetBlockSkin(OnBlockType.NormalBlock, shapeID));

            onBoard[pos.x, pos.y] = block;
		}
		#endregion
        
		/// <summary>
		/// Tears the board down for reuse: stops animations, returns in-flight and landed blocks to
		/// the pool, and marks every saved cell as None.
		/// </summary>
		public override void Release() {
			base.Release();
			StopAllCoroutines();

            Debug.Log($"animRoutineCnt: {blockAnimRoutine.Count}");
            for (int i =0; i < blockAnimRoutine.Count; ++i)
            {
                StopCoroutine(blockAnimRoutine[i]);
            }

			for (int i = 0; i < endAniBlock.Count; ++i) {
                Debug.Log($"endAniBlockName: {endAniBlock[i].name}");
                blockPool.PushBlock(endAniBlock[i], true);
			}
			endAniBlock.Clear();

            for (int y = 0; y < boardSize.y; y++) {
                for (int x = 0; x < boardSize.x; x++) {
					saveBlockData[x, y].onBlockType = OnBlockType.None;
					// The else-if keeps a block that sits in both onBoard and animationBoard from
					// being pushed to the pool twice.
					if (onBoard[x, y] != null) {
                        blockPool.PushBlock(onBoard[x, y], true);
                    } else if (animationBoard[x, y] != null) {
                        blockPool.PushBlock(animationBoard[x, y], true);
                    }
                    onBoard[x, y] = null;
                    animationBoard[x, y] = null;
                }
            }
			boomLaserPool.Release();

            isBoardAnimating = false;
		}


		#region Update Function
		public SaveBlockData[,] GetSaveBoardData() {
			return saveBlockData;
		}

		/// <summary>
		/// Preview pass for a dragged shape. It writes the shape's blocks into onBoard just long
		/// enough for GetFullLines to see which lines would complete, recolors those lines with the
		/// shape's sprite, then removes the temporary entries.
		/// </summary>
		public void UpdateShape(Shape shape) {
			//고스트블럭 생성
			IntVec2 closeBoardBlockPos = GetCloseBoardBlockPos(shape.transform.position);
			isExceptionBlock = true;
			// Returns before clearing, so the old preview stays on screen and isExceptionBlock
			// stays true.
			if (isBoardAnimating) {   //에니메이션 중일 때는 현재 모습만 보여준다
				return;
			}

			ClearBoardAndBlockColor();

			Vector3 shapePos = shape.transform.position;
			Vector3 closeBoardTrsPos = boardBlocks[closeBoardBlockPos.x, closeBoardBlockPos.y].transform.position;
			if (!IsInSideBoard(shapePos, closeBoardTrsPos, closeBoardBlockPos)) return;

			OnBoardBlock[,] shapeArr = shape.blockArr;
			IntVec2 shapeArrSize = new IntVec2(shapeArr.GetLength(0), shapeArr.GetLength(1));
			// Stored before the fit test, so a rejected position is still kept here;
			// isExceptionBlock is what stops it from landing.
			_closeBoardBlockMinPos = GetCloseBoardBlockMinPos(shape, shapeArrSize, shapePos, closeBoardTrsPos, closeBoardBlockPos);

			//보드 블럭의 색이 변하지 않도록 IsMovable 체크부터 한다.
			if (!IsCorrectBlockOnBoard(shape.blockArr, _closeBoardBlockMinPos)) return;

			Sprite shapeAlphaSprite = SkinManager.Instance.GetBlockSkin(OnBlockType.NormalBlock, shape.shapeID);
			previewPosList.Clear();
			for (int j = 0; j < shapeArrSize.y; j++) {
				for (int i = 0; i < shapeArrSize.x; i++) {
					OnBoardBlock block = shapeArr[i, j];
					if (block == null) continue;

					IntVec2 curBoardPos = new IntVec2(_closeBoardBlockMinPos.x + i, _closeBoardBlockMinPos.y + j);
					onBoard[curBoardPos.x, curBoardPos.y] = block;

					previewPosList.Add(curBoardPos);
					BoardBlock bb = boardBlocks[curBoardPos.x, curBoardPos.y];
					bb.EnableShadow(shapeAlphaSprite);
				}
			}

			// Must run while the shape's blocks are still in onBoard, or lines that the shape
			// would complete are missed.
			GetFullLines(verticalLines, horizontalLines);
			if (verticalLines.Count > 0) {
				foreach(int x in verticalLines) {
					for (int y = 0; y < boardSize.y; ++y) {
						// Every cell of a full line is occupied by definition, so onBoard is never
						// null here; the shape's own preview blocks are recolored too.
						onBoard[x, y].SetSprite(shapeAlphaSprite, shape.shapeID);
					}
				}
			}
			if(horizontalLines.Count > 0) {
				foreach(int y in horizontalLines) {
					for (int x = 0; x < boardSize.x; x++) {
						onBoard[x, y].SetSprite(shapeAlphaSprite, shape.shapeID);
					}
				}
			}

			// Without this cleanup the preview would stay in onBoard as if it had landed, and
			// later fit tests would treat those cells as filled.
			foreach(IntVec2 vec in previewPosList) {
				onBoard[vec.x, vec.y] = null;
			}
			isExceptionBlock = false;
		}
		/// <summary>
		/// Brute-force search by squared distance; on a tie the earlier cell in row-major order is
		/// kept, starting from (0, 0).
		/// </summary>
		private IntVec2 GetCloseBoardBlockPos(Vector3 shapePos) {
			IntVec2 closeBoardBlockPos = new IntVec2(0, 0);
			float minDist = (shapePos - boardBlocks[closeBoardBlockPos.x, closeBoardBlockPos.y].transform.position).sqrMagnitude;
			for (int y = 0; y < boardBlocks.GetLength(1); ++y) {
				for (int x = 0; x < boardBlocks.GetLength(0); ++x) {
					float dist = (shapePos - boardBlocks[x, y].transform.position).sqrMagnitude;
					if (dist < minDist) {
						closeBoardBlockPos = new IntVec2(x, y);
						minDist = dist;
					}
				}
			}

			return closeBoardBlockPos;
		}
		/// <summary>
		/// Only edge cells are tested, so a shape nearest an interior cell always passes. With a
		/// cell 100 wide, a gap of 100 or more on x (half width plus 50) rejects the drop.
		/// </summary>
		private bool IsInSideBoard(Vector2 shapePos, Vector2 closeBoardTrsPos, IntVec2 closeBoardPos) {
			Vector2 gap = new Vector2(Mathf.Abs(shapePos.x - closeBoardTrsPos.x), Mathf.Abs(shapePos.y - closeBoardTrsPos.y));
			if(closeBoardPos.x == 0 ||closeBoardPos.x == boardSize.x - 1 || closeBoardPos.y == 0 	|| closeBoardPos.y == boardSize.y - 1) {
				if (boardBlockRect.width / 2 + 50 <= gap.x || boardBlockRect.height / 2 + 50 <= gap.y) {
					return false;
				}
			}
			return true;
		}
		/// <summary>
		/// Turns the nearest cell into the top-left board cell of the shape's box. Odd width 3
		/// nearest x 4 gives 4 - 1 = 3. Even width 2 gives 3 if the shape is left of the cell
		/// center, else 4. Height mirrors this with y flipped: for height 2 and nearest y 4, a
		/// shape below center gives 4 and one above gives 3. The result can fall outside the board;
		/// IsCorrectBlockOnBoard rejects that.
		/// </summary>
		private IntVec2 GetCloseBoardBlockMinPos(Shape shape, IntVec2 shapeArrSize, Vector3 shapePos, Vector3 closeBoardTrsPos, IntVec2 closeBoardPos) {
			IntVec2 closeBoardBlockMinPos = new IntVec2();
			if (shapeArrSize.x % 2 == 0) {
				closeBoardBlockMinPos.x = shapePos.x - closeBoardTrsPos.x < 0 ? closeBoardPos.x - (shapeArrSize.x / 2) : closeBoardPos.x - ((shapeArrSize.x / 2) - 1);
			} else {
				closeBoardBlockMinPos.x = closeBoardPos.x - (shapeArrSize.x / 2);
			}
			if (shapeArrSize.y % 2 == 0) {
                closeBoardBlockMinPos.y = shapePos.y - closeBoardTrsPos.y < 0 ? closeBoardPos.y - ((shapeArrSize.y / 2) - 1) : closeBoardPos.y - (shapeArrSize.y / 2);
			} else {
				closeBoardBlockMinPos.y = closeBoardPos.y - (shapeArrSize.y / 2);
			}

			return closeBoardBlockMinPos;
		}
		/// <summary>
		/// Bounds are checked only for filled shape cells, so empty corners of the shape's box may
		/// hang off the board. A locked or occupied cell fails the fit.
		/// </summary>
		private bool IsCorrectBlockOnBoard(OnBoardBlock[,] shapeArr, IntVec2 closeBoardBlockMinPos) {
			IntVec2 curBoardPos = new IntVec2();
			for (int j = 0; j < shapeArr.GetLength(1); ++j) {
				for (int i = 0; i < shapeArr.GetLength(0); ++i) {
					curBoardPos.x = closeBoardBlockMinPos.x + i;
					curBoardPos.y = closeBoardBlockMinPos.y + j;
					if (shapeArr[i, j] == null) continue;
					if (curBoardPos.x < 0 || curBoardPos.x >= boardSize.x || curBoardPos.y < 0 || curBoardPos.y >= boardSize.y) return false;

					BoardBlock bb = boardBlocks[curBoardPos.x, curBoardPos.y];
					if (bb.isLocked || onBoard[curBoardPos.x, curBoardPos.y] != null) return false;
				}
			}

			return true;
		}
		#endregion
		#region Landing Shape On Board Function
		/// <summary>
		/// Lands the shape at the position from the last preview. It needs that preview to have
		/// finished, and it does nothing while an animation runs.
		/// </summary>
		public void CheckingBoard(Shape shape) {
			//남은 애니메이션이 있다면 체크하지 않는다.
			if (isBoardAnimating) {
                Debug.Log("ANIMATING~~");
				return;
			}
			if (_closeBoardBlockMinPos.x == 99) {
                Debug.Log("EXCEPTING!");
                return;
            }
            if(isExceptionBlock) {
				return;
			}

            Singleton<SoundManager>.Instance.PlayEffect(EffectSound.LandBlock);

            OnBoardBlock[,] shapeArr = shape.blockArr;
			IntVec2 shapeArrSize = new IntVec2(shapeArr.GetLength(0), shapeArr.GetLength(1));
			lastBlockPosList.Clear();
			boomAniPosList.Clear();
			for (int y = 0; y < shapeArrSize.y; y++) {
				for (int x = 0; x < shapeArrSize.x; x++) {
					OnBoardBlock block = shapeArr[x, y];
					if (block == null) continue;

					IntVec2 curBoardBlockPos = new IntVec2(_closeBoardBlockMinPos.x + x, _closeBoardBlockMinPos.y + y);
					BoardBlock curBoardBlock = boardBlocks[curBoardBlockPos.x, curBoardBlockPos.y];

					// Each shape block is moved onto the board and recorded in both onBoard and
					// the save data, so the board and the save stay in step.
					block.AttachBoard(onBlockTrs, curBoardBlock.transform.position);
					onBoard[curBoardBlockPos.x, curBoardBlockPos.y] = block;
					saveBlockData[curBoardBlockPos.x, curBoardBlockPos.y].onBlockType = block.blockType;
					saveBlockData[curBoardBlockPos.x, curBoardBlockPos.y].shapeID = block.shapeID;

					curBoardBlock.DisableShadow();

					lastBlockPosList.Add(new IntVec2(curBoardBlockPos.x, curBoardBlockPos.y));
				}
			}
			//ObjectPool에 들어가지 않도록 블록의 shape을 날린다.
			shape.isAttached = true;

			// Resetting the sentinel means a second call without a fresh preview is refused.
			_closeBoardBlockMinPos = new IntVec2(99, 99);	//비정상적인 값으로 초기화

			//자리가 있다면 블록이 들어간 라인을 체크하여 라인 전체가 채워져있을 시 지운다.
			InGameData.Instance.lastLandBlockId = shape.shapeID;
			bool isLineClear = CheckBoardFullLines();
			//점수 갱신
			InGameData.Instance.AddScoreBlock(shape.blockTrsList.Count,isLineClear);
        }
        /// <summary>
        /// Returns whether any line cleared; specialBlockCount is reset here and is read when
        /// ClearFullLines scores the lines.
        /// </summary>
        private bool CheckBoardFullLines() {
			specialBlockCount = 0;
			GetFullLines(verticalLines, horizontalLines);
			if (verticalLines.Count > 0 || horizontalLines.Count > 0) {
				//라인을 지우기 전에 줄이 생긴 블럭의 모습을 지운다.
				for (int y = 0; y < boardSize.y; y++) {
					for (int x = 0; x < boardSize.x; x++) {
						if (onBoard[x, y] != null) { 
							onBoard[x, y].InitBeforeCheck();
						}
					}
				}
				
				ClearFullLines();
				Singleton<InGameController>.Instance.LineClearAnim();
            }

			return verticalLines.Count > 0 || horizontalLines.Count > 0;
		}

		/// <summary>
		/// A cell can appear in both a full row and a full column; each list is cleared first.
		/// </summary>
		private void GetFullLines(List<int> vertical, List<int> horizontal) {
			vertical.Clear();
			horizontal.Clear();

			for (int y = 0; y < boardBlocks.GetLength(1); ++y) {
				bool isFill = true;
				for (int x = 0; x < boardBlocks.GetLength(0); ++x) {
					if (onBoard[x, y] == null) {
						isFill = false;
						break;
					}
				}
				if (isFill) horizontal.Add(y);
			}
			for (int x = 0; x < boardBlocks.GetLength(0); ++x) {
				bool isFill = true;
				for (int y = 0; y < boardBlocks.GetLength(1); ++y) {
					if (onBoard[x, y] == null) {
						isFill = false;
						break;
					}
				}
				if (isFill) vertical.Add(x);
			}
		}
		/// <summary>
		/// Rows are destroyed first, then columns. A normal block at a crossing is gone after the
		/// row pass, so the column pass skips it. A bomb block stays in onBoard, so the column pass
		/// finds it already queued and turns its direction to Both.
		/// </summary>
		private void ClearFullLines() {
			boomBlockList.Clear();
			crossBoomPosList.Clear();
			for (int i = 0; i < horizontalLines.Count; ++i) {
				int y = horizontalLines[i];
				for (int x = 0; x < boardBlocks.GetLength(1); ++x) {
					DestroyBlock(new IntVec2(x, y), BoomDir.Width, true);
				}
			}
			for(int i = 0; i < verticalLines.Count; ++i) {
				int x = verticalLines[i];
				for (int y = 0; y < boardBlocks.GetLength(0); ++y) {
					DestroyBlock(new IntVec2(x, y), BoomDir.Height, true);
				}
			}
			bool isFirstBreak = true;
			List<BoomInfo> bombList = new List<BoomInfo>();
			// Each round takes the queued bombs and empties the queue; bombs whose blasts reach
			// other bombs add them through DestroyBlock for the next round. DestroyBlock refuses
			// bombs marked used, so each fires at most once and the loop ends.
			while (boomBlockList.Count > 0) {
				bombList.Clear();
				bombList.AddRange(boomBlockList.ToArray());
				Debug.Log($"BOOM PROCESS START!: {boomBlockList.Count}");
				boomBlockList.Clear();
				Debug.Log($"[BOOM PROCESS] BOOM CNT: {bombList.Count}");
				isFirstBreak = false;
				// This round's bombs are marked used at once, so no blast of the round queues them again.
				foreach (BoomInfo bomb in bombList) bomb.specBlock.isUsed = true;
				for(int i = 0; i < bombList.Count; ++i) {
					Debug.Log($"[BOOM POS]: {bombList[i].boomPos}");
					IntVec2 vec = bombList[i].boomPos;
					BoomDir boomDir = bombList[i].boomDir;
					bombList[i].specBlock.OnDestoryBlock(this, boardSize, vec, boomDir, isFirstBreak);
					bombList[i].isUsed = true;
					// The bomb leaves onBoard only after it fires; until then DestroyBlock can
					// still find it and widen its direction.
					onBoard[vec.x, vec.y] = null;
				}
			}
			// The delegate is called without a null check, so it must be set before any line can
			// clear. Example: 2 rows, 1 column and specialBlockCount 3 pass 6.
			InGameData.Instance.AddScoreLine(horizontalLines.Count + verticalLines.Count, specialBlockCount);
			OnCheckGetStar(horizontalLines.Count + verticalLines.Count + specialBlockCount);
		}
		/// <summary>
		/// Returns false for positions off the board, empty cells and bombs already used; in every
		/// other case it returns true. The block is copied to animationBoard before any branch so
		/// the animation phase can find it.
		/// </summary>
		public bool DestroyBlock(IntVec2 destroyPos, BoomDir boomDir, bool isFirstBreak, bool isDeleteForce = false) {
			if (destroyPos.x < 0 || destroyPos.x >= boardSize.x || destroyPos.y < 0 || destroyPos.y >= boardSize.y) return false;

			OnBoardBlock block = onBoard[destroyPos.x, destroyPos.y];
			if (block == null) return false;
			animationBoard[destroyPos.x, destroyPos.y] = block;

			//강제로 지우는 거라면 효과무시하고 바로 지운다
			if (isDeleteForce) {
				saveBlockData[destroyPos.x, destroyPos.y].onBlockType = OnBlockType.None;
				onBoard[destroyPos.x, destroyPos.y] = null;
				return true;
			}

			// A disrupt block that reports it did not break stays in onBoard and saves its new
			// type; one that breaks falls through and is removed like any other.
			if (block is IDisruptSpecialBlock) {
				bool isBroken = ((block as IDisruptSpecialBlock).OnDisruptBlock(isFirstBreak));
				if (!isBroken) {
					saveBlockData[destroyPos.x, destroyPos.y].onBlockType = (block as IDisruptSpecialBlock).savingBlockType;
					return true;
				}
			}

			// Destroy-special blocks stay in onBoard until their round in ClearFullLines, so a
			// second hit on the same cell merges into one Both blast instead of a second entry.
			if (block is IDestorySpecialBlock) {
				if ((block as IDestorySpecialBlock).isUsed) return false;

				bool isSameBlock = false;
				foreach (BoomInfo boom in boomBlockList) {
					if (boom.boomPos == destroyPos) {
						boom.boomDir = BoomDir.Both;
						isSameBlock = true;
						crossBoomPosList.Add(new IntVec2(destroyPos.x, destroyPos.y));
					}
				}

				if (!isSameBlock) {
					boomBlockList.Add(new BoomInfo(block as IDestorySpecialBlock, new IntVec2(destroyPos.x, destroyPos.y), boomDir));
				}
				saveBlockData[destroyPos.x, destroyPos.y].onBlockType = OnBlockType.None;
				return true;
			} else if (block != null) {
				saveBlockData[destroyPos.x, destroyPos.y].onBlockType = OnBlockType.None;
				onBoard[destroyPos.x, destroyPos.y] = null;
			}

			return true;
		}

		#region Wrap Func

		/// <summary>
		/// Holds isBoardAnimating for the whole animation, so previews and landing return early
		/// until it ends.
		/// </summary>
		public IEnumerator PlayBoardAnimation(BoardActionAni actionAni) {
			isBoardAnimating = true;

			yield return boardActionDic[actionAni].PlayAnimation(animationBoard, 0.5f);

			blockAnimRoutine.Clear();
			isBoardAnimating = false;
		}

        public void FireEatingParticle()
        {
        }

        /// <summary>
        /// Takes the block out of animationBoard and tracks it as in flight, so Release can pool
        /// it.
        /// </summary>
        public void AddEndAniBlock(IntVec2 pos, OnBoardBlock onBlock) {
			animationBoard[pos.x, pos.y] = null;
			endAniBlock.Add(onBlock);
		}
		public void RemoveEndAniBlock(OnBoardBlock onBlock) {
			endAniBlock.Remove(onBlock);
			blockPool.PushBlock(onBlock, true);
		}
		/// <summary>
		/// laserIdx must index an entry already in laserList; the laser is handed back to its pool
		/// with the given delay while its show coroutine runs.
		/// </summary>
		public void ShowBoomLaser(int laserIdx, float delay) {
            BoomLaser boomLaser = laserList[laserIdx];
            StartCoroutine(boomLaser.ShowBoomLaser(0.5f, 0.6f));
			boomLaserPool.PushLaser(boomLaser, delay);
        }
        public void PlayBreakAni(OnBoardBlock onBlock) {
            StartCoroutine(onBlock.BreakBlock(()=> {
				RemoveEndAniBlock(onBlock);
			},0f));
        }
		/// <summary>
		/// Plays the break for a block held in animationBoard. An empty cell returns true only for
		/// the Boom state and false otherwise.
		/// </summary>
		public bool PlayDestroyAnimation(IntVec2 destroyPos, DestroyBlockState blockState = DestroyBlockState.Normal, Direction dir = Direction.None, float delay = 0f) {
			if (destroyPos.x < 0 || destroyPos.x >= boardSize.x || destroyPos.y < 0 || destroyPos.y >= boardSize.y) return false;
			OnBoardBlock onBlock = animationBoard[destroyPos.x, destroyPos.y];
			if(onBlock == null) {
				if(blockState == DestroyBlockState.Boom) { return true; }
				else { return false; }
			}
			switch (onBlock.blockType) {
				case OnBlockType.NormalBlock:
					endAniBlock.Add(onBlock);
					break;
				case OnBlockType.LayerBlock2:
					// When BreakLayerBlock returns true the method returns here and the block
					// stays in animationBoard; otherwise it breaks normally below.
					if((onBlock as LayerBlock).BreakLayerBlock(blockState == DestroyBlockState.First, delay)) {
						return true;
					}

					break;
				case OnBlockType.BoomBlock:
					//타입까서 BoomBlock이면 그쪽으로해
                    BoomBlock boomBlock = (onBlock as BoomBlock);
					Debug.Log($"BOOMBLOCK [{boomBlock.name}] IS ANIMATIED: {boomBlock.isAnimated}");
                    // isAnimated makes each bomb animate once even if several blasts reach it.
                    if (boomBlock.isAnimated) return true;
                    boomBlock.isAnimated = true;
					
					// A hit from a range blast adds the cell to the crossing list, so the check
					// below gives it a Both blast.
					if(blockState == DestroyBlockState.BoomRange) {
						crossBoomPosList.Add(destroyPos);
					}
					for(int i =0; i < crossBoomPosList.Count; ++i) {
						if(destroyPos == crossBoomPosList[i]) {
							boomAniPosList.Add(new SourceBlockData(destroyPos, BoomDir.Both, DestroyBlockState.Boom));
							PlayBreakAni(onBlock);
							return true;
						}
					}

					// Vertical hit directions give a Height blast and horizontal ones give Width.
					// With Direction.None nothing is queued or broken, yet the bomb is already
					// marked animated and true is returned.
					if (dir == Direction.Down || dir == Direction.Up) {
						Debug.Log($"DIR WIDTH!!, : {boomBlock.name}");
						boomBlock.CurBoomDir = BoomDir.Height;
						boomAniPosList.Add(new SourceBlockData(destroyPos, BoomDir.Height, DestroyBlockState.Boom));
						PlayBreakAni(onBlock);

					} else if (dir == Direction.Left || dir == Direction.Right) {
						Debug.Log($"DIR HEIGHT!!, : {boomBlock.name}");
						boomBlock.CurBoomDir  = BoomDir.Width;
						boomAniPosList.Add(new SourceBlockData(destroyPos, BoomDir.Width, DestroyBlockState.Boom));
                        PlayBreakAni(onBlock);
                    }
					return true;
				case OnBlockType.BoomRangeBlock:
					//타입까서 BoomRangeBlock이면 그쪽으로해
					BoomRangeBlock rangeBlock = (onBlock as BoomRangeBlock);
					if (rangeBlock == null) {
						Debug.LogError("BoomRangeBlock is null!");
						return true;
					}
					if (rangeBlock.isAnimated) return true;
					rangeBlock.isAnimated = true;
					boomAniPosList.Add(new SourceBlockData(destroyPos, BoomDir.Both, DestroyBlockState.BoomRange));
					PlayBreakAni(onBlock);
					return true;
				default:
					break;
			}

			// Normal blocks, and layer blocks whose layer call returned false, end here; leaving
			// animationBoard means the pool push in the callback is the only owner left.
			animationBoard[destroyPos.x, destroyPos.y] = null;

			Coroutine animRoutine = StartCoroutine(onBlock.BreakBlock(()=> {
				blockPool.PushBlock(onBlock, true);
				endAniBlock.Remove(onBlock);
			}, delay));
			// Kept so Release can stop the coroutine if the board is torn down mid-animation.
			blockAnimRoutine.Add(animRoutine);

            return true;
		}
		#endregion
		#endregion
		#region Animate Functions

		/// <summary>
		/// Counts the shapes that still fit anywhere and enables or disables each one. If none
		/// fits, OnGameOver gets true and saving is skipped when the generator holds no landable
		/// data; otherwise it gets false and the game is still saved.
		/// </summary>
		public void CheckGameOver(Shape[] currShapes, bool isCallBack = true) {
			int canLandCount = 0;
			bool isDropped = false;
			for (int i = 0; i < currShapes.Length; ++i) {
				int count = 0;
				isDropped = false;
				if (CanPlaceShape(currShapes[i]) && !isDropped) {
					++count;
					isDropped = true;
				}
				currShapes[i].SetActivate(count != 0);
				canLandCount += count;

			}
			shapeGenerator.UpdateCanLandShapeData();
			if (!isCallBack) return;
			if (canLandCount == 0) {
				//아무 쉐입도 놔둘 곳이 없을 때
				if(!shapeGenerator.IsHaveCanLandShapeData()) {
					Singleton<InGameController>.Instance.OnGameOver(true);
					return;
				} else {
					Singleton<InGameController>.Instance.OnGameOver(false);
				}
			}
			
			Singleton<InGameController>.Instance.SaveInGameData();
		}
		/// <summary>
		/// Tries every origin where the shape's box fits inside the board: a 3-wide shape on a
		/// board 8 wide gives 8 + 1 - 3 = 6 origins on x. Only occupied cells block, not locked
		/// ones. A shape larger than the board gets no origins and returns false.
		/// </summary>
		public bool CanPlaceShape(Shape shape) {
			OnBoardBlock[,] shapeArr = shape.blockArr;
			IntVec2 originRange = new IntVec2(boardSize.x + 1 - shapeArr.GetLength(0), boardSize.y + 1 - shapeArr.GetLength(1));
			for (int y = 0; y < originRange.y; y++) {
				for(int x = 0; x < originRange.x; ++x) {
					if (!BlockOverlaped(shapeArr, new IntVec2(x, y))) {
						return true;
					}
				}
			}
			return false;
		}

		/// <summary>
		/// Tests up to rotCount orientations, rotating right between tries; rotCount 0 returns
		/// false.
		/// </summary>
		public bool CanPlaceShape(ArrayLayout shapeArrayLayout, int rotCount) {
			bool[,] shapeArr = GameUtil.ArrLayoutToBoolArray(shapeArrayLayout);
			for(int r = 0; r < rotCount; r++) {
				IntVec2 originRange = new IntVec2(boardSize.x + 1 - shapeArr.GetLength(0), boardSize.y + 1 - shapeArr.GetLength(1));
				for (int y = 0; y < originRange.y; y++) {
					for (int x = 0; x < originRange.x; ++x) {
						if (!BlockOverlaped(shapeArr, new IntVec2(x, y))) {
							return true;
						}
					}
				}

				if (r < rotCount - 1) shapeArr = GameUtil.RotateToRightArray(shapeArr);
			}
			return false;
		}

		/// <summary>
		/// Adds a rotation index once for every origin where it fits, so the random pick favors
		/// roomier orientations: if rotation 0 fits at 3 origins and rotation 1 at 1, 0 is returned
		/// three times in four. Returns 0 when nothing fits.
		/// </summary>
		public int GetCanRotIdx(ShapeData shapeData) {
			List<int> canRotIdxs = new List<int>();
			bool[,] shapeArr = GameUtil.ArrLayoutToBoolArray(shapeData.shapeArr);
			for (int r = 0; r < shapeData.rotateCnt; r++) {
				IntVec2 originRange = new IntVec2(boardSize.x + 1 - shapeArr.GetLength(0), boardSize.y + 1 - shapeArr.GetLength(1));
				for (int y = 0; y < originRange.y; y++) {
					for (int x = 0; x < originRange.x; ++x) {
						if (!BlockOverlaped(shapeArr, new IntVec2(x, y))) {
							canRotIdxs.Add(r);
						}
					}
				}

				shapeArr = GameUtil.RotateToRightArray(shapeArr);
			}
			if(canRotIdxs.Count == 0) {
				return 0;
			}
			
			return canRotIdxs[UnityEngine.Random.Range(0, canRotIdxs.Count)];
		}
		/// <summary>
		/// The overloads below share one rule: true when any filled shape cell meets an occupied
		/// board cell at the given origin. Callers must keep the origin inside the range that fits
		/// the box.
		/// </summary>
		private bool BlockOverlaped(OnBoardBlock[,] curShapeArr, IntVec2 boardMinPos) {
			for (int j = 0; j < curShapeArr.GetLength(1); ++j) {
				for (int i = 0; i < curShapeArr.GetLength(0); ++i) {
					if (curShapeArr[i, j] == null) continue;
					if (onBoard[boardMinPos.x + i, boardMinPos.y + j] != null) return true;
				}
			}

			return false;
		}
		private bool BlockOverlaped(ArrayLayout curShapeArr, IntVec2 boardMinPos) {
			for (int j = 0; j < curShapeArr.height; ++j) {
				for (int i = 0; i < curShapeArr.width; ++i) {
					// ArrayLayout is read as rows[row].row[column].
					if (!curShapeArr.rows[j].row[i]) continue;
					if (onBoard[boardMinPos.x + i, boardMinPos.y + j] != null) return true;
				}
			}

			return false;
		}

		private bool BlockOverlaped(bool[,] boolArray, IntVec2 boardMinPos) {
			for (int j = 0; j < boolArray.GetLength(1); ++j) {
				for (int i = 0; i < boolArray.GetLength(0); ++i) {
					if (!boolArray[i, j]) continue;
					if (onBoard[boardMinPos.x + i, boardMinPos.y + j] != null) return true;
				}
			}

			return false;
		}
		#endregion


		#region Object Pool About BoardAction Functions

		public OnBoardBlock GetOnBoardBlock(OnBlockType blockType) {
			return blockPool.GetBlock(blockType);
		}

		/// <summary>
		/// Reads saveBlockData rather than onBoard and prefers cells off the border. It throws when
		/// no NormalBlock is saved.
		/// </summary>
		public IntVec2 GetRandomPosByNormalBlock() {
			List<IntVec2> normalBlockList = new List<IntVec2>();
			List<IntVec2> normalOutSideList = new List<IntVec2>();
			for (int y = 0; y < boardSize.y; y++) {
				for (int x = 0; x < boardSize.x; x++) {
					if (saveBlockData[x, y].onBlockType == OnBlockType.NormalBlock) {
						if (y == 0 || x == 0 || y == boardSize.y - 1 || x == boardSize.x - 1) {
							normalOutSideList.Add(new IntVec2(x, y));
						} else {
							normalBlockList.Add(new IntVec2(x, y));
						}
					}
				}
			}
			if (normalBlockList.Count == 0 && normalOutSideList.Count == 0) throw new Exception();
			Debug.Log($"normalBlockList.Count:{normalBlockList.Count},normalOutSideList.Count: {normalOutSideList.Count}");

			if (normalBlockList.Count > 0) return normalBlockList[UnityEngine.Random.Range(0, normalBlockList.Count)];
			else if (normalOutSideList.Count > 0) return normalOutSideList[UnityEngine.Random.Range(0, normalOutSideList.Count)];
			else throw new Exception();
		}

		public Vector2 GetBoardTrsPosByPos(IntVec2 pos) {
			if (pos.x < 0 || pos.x > boardSize.x - 1 || pos.y < 0 || pos.y > boardSize.y - 1) throw new Exception();

			return boardBlocks[pos.x, pos.y].transform.position;
		}
		public OnBoardBlock GetBlockByOnBoard(IntVec2 pos) {
			if (pos.x < 0 || pos.x > boardSize.x - 1 || pos.y < 0 || pos.y > boardSize.y - 1) return null;

			return onBoard[pos.x, pos.y];
		}
		public OnBoardBlock GetAnimationOnBoard(IntVec2 pos) {
			if (pos.x < 0 || pos.x > boardSize.x - 1 || pos.y < 0 || pos.y > boardSize.y - 1) return null;

			return animationBoard[pos.x, pos.y];
		}
		/// <summary>
		/// Changes only the saved type, and only for an occupied cell; PlayReplaceBlockAni swaps
		/// the visible block.
		/// </summary>
		public void ReplaceBlock(OnBlockType replaceType, IntVec2 pos) {
			if (pos.x < 0 || pos.x > boardSize.x - 1 || pos.y < 0 || pos.y > boardSize.y - 1) throw new Exception();
			OnBoardBlock block = onBoard[pos.x, pos.y];
			if (block == null) return;
			saveBlockData[pos.x, pos.y].onBlockType = replaceType;
		}
		/// <summary>
		/// The old block is read before its cell is overwritten so it can go back to the pool after
		/// the new block takes its place; with isInitReplace the new block takes the old block's
		/// shape ID and skin.
		/// </summary>
		public void PlayReplaceBlockAni(OnBoardBlock replaceBlock, IntVec2 pos, bool isInitReplace = true) {
			if (pos.x < 0 || pos.x > boardSize.x - 1 || pos.y < 0 || pos.y > boardSize.y - 1) throw new Exception();
			OnBoardBlock targetBlock = onBoard[pos.x, pos.y];
			if (targetBlock == null) return;
			onBoard[pos.x, pos.y] = null;

			replaceBlock.transform.SetParent(onBlockTrs, false);
			replaceBlock.transform.position = boardBlocks[pos.x, pos.y].transform.position;
			if(isInitReplace)
				replaceBlock.InitOnBoardBlock(targetBlock.shapeID, SkinManager.Instance.GetBlockSkin(OnBlockType.NormalBlock, targetBlock.shapeID));
			onBoard[pos.x, pos.y] = replaceBlock;

			blockPool.PushBlock(targetBlock, true);
		}

		/// <summary>
		/// Picks a random 5x5 window fully inside the board (0 to size - 5 inclusive on each axis,
		/// so the board must be at least 5 each way) and force-clears it. Every window cell is
		/// listed for the Revive animation, empty or not.
		/// </summary>
		public void ReviveBoard() {
			int checkSize = 5;
			IntVec2 reviveOrigin = new IntVec2();
			holeAnimationList.Clear();
			reviveOrigin.x = UnityEngine.Random.Range(0, boardSize.x - checkSize + 1);
			reviveOrigin.y = UnityEngine.Random.Range(0, boardSize.y - checkSize + 1);
			for (int y = reviveOrigin.y; y < reviveOrigin.y + checkSize; y++) {
				for (int x = reviveOrigin.x; x < reviveOrigin.x + checkSize; x++) {
					DestroyBlock(new IntVec2(x, y), BoomDir.Width, false, true);
					holeAnimationList.Add(new IntVec2(x, y));
				}
			}
			shapeGenerator.UpdateCanLandShapeData();
			if (holeAnimationList.Count == 0) return;
			StartCoroutine(PlayBoardAnimation(BoardActionAni.Revive));
		}
		#endregion

		public Transform GetBoardBlockTrs(IntVec2 pos){
			return boardBlocks[pos.x, pos.y].transform;
		}

		#region Util Functions

		public bool IsClear() {
			for (int y = 0; y < onBoard.GetLength(1); ++y) {
				for (int x = 0; x < onBoard.GetLength(0); ++x) {
					if (onBoard[x, y] != null) return false;
				}
			}

			return true;
		}

		/// <summary>
		/// Removes preview shadows and the line highlight sprites set by UpdateShape.
		/// </summary>
		public void ClearBoardAndBlockColor() {
			for (int j = 0; j < boardSize.y; j++) {
				for (int i = 0; i < boardSize.x; i++) {
					boardBlocks[i, j].DisableShadow();
					if (onBoard[i, j] != null)
						onBoard[i, j].SetDefaultSprite();
				}
			}
		}
		/// <summary>
		/// Fades the board in row by row, waiting lineDelay after each row, the last one included.
		/// </summary>
		public IEnumerator ActivateAllBlockEach(bool isActivate, float lineDelay, float blockFadeTime) {
			for (int j = 0; j < boardSize.y; j++) {
				for (int i = 0; i < boardSize.x; i++) {
					boardBlocks[i, j].ActivateBlock(isActivate, blockFadeTime);
					if (onBoard[i, j] != null) {
						onBoard[i, j].ActivateBlock(isActivate, blockFadeTime, false);
					}
				}
                yield return new WaitForSeconds(lineDelay);
			}
		}
		public void ActivateAllBlock(bool isActivate, float blockFadeTime, bool boardOnly = false) {
			for (int j = 0; j < boardSize.y; j++) {
				for (int i = 0; i < boardSize.x; i++) {
					boardBlocks[i, j].ActivateBlock(isActivate, blockFadeTime);
					if (boardOnly) continue;
                    if (onBoard[i, j] != null) {
                        onBoard[i, j].ActivateBlock(isActivate, blockFadeTime, false);
                    }
                }
			}
		}

		public void ShakeBoard(float delay = 0) {
			// Earlier shake tweens are completed and killed first, so punches do not add up and
			// push the board away from its resting spot.
			transform.DOKill(true);
			// Random punch of up to 50 units on x and y, lasting 0.4 seconds with 8 vibrations.
			transform.DOPunchPosition(new Vector3(UnityEngine.Random.Range(-50f, 50f), UnityEngine.Random.Range(-50f, 50f), 0f), 0.4f, 8).SetDelay(delay);
		}

		public IntVec2 GetBoardSize() {
			return boardSize;
		}

        #endregion

        /// <summary>
        /// Unity passes false when the app resumes; any preview left from the interrupted drag is
        /// then cleared and all shapes are canceled, but only once the controller is initialized.
        /// </summary>
        public void OnApplicationPause(bool isFocusOut) {
            if (!Singleton<InGameController>.Instance.isInit) return;
            if (!isFocusOut) {
                ClearBoardAndBlockColor();
                shapeGenerator.AllCancelShpaes();
            }
        }


    }
}
