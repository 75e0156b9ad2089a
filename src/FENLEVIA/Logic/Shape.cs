/*
 * A draggable piece built from pooled OnBoardBlocks laid out by an ArrayLayout, shown small in its
 * slot and lifted above the finger while dragged. InitShape sizes it and places the blocks;
 * ShowShape moves it to its slot and records that slot as the return point. Pointer down starts
 * PressDownUpdate, which lifts the shape once the finger moves and then follows the pointer each
 * frame calling OnUpdateShape; pointer up runs OnCheckingBoard, then reports a drop through
 * OnDestoryShape if isAttached, or slides back via CancelShape. In item mode a press goes to
 * OnClickedShape instead.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using FENLEVIA.Sdb;
using FENLEVIA.UI;
using FENLEVIA.Util;
using UnityEngine;
using UnityEngine.EventSystems;

namespace FENLEVIA.Logic
{
public class Shape : MonoBehaviour, IPointerDownHandler,IPointerUpHandler
{
    [SerializeField] [Range(0f, 1f)]
    private float initSclae = 0.7f;
    [SerializeField] [Range(0f, 1f)]
    private float pressScale = 0.9f;
    [SerializeField] private Transform _graphic;
    [SerializeField] private Transform views;
    [SerializeField] private float fingerMargin; //손가락에 가려지는(부모롤? 마진)것을 방지하기위함.
    [SerializeField] private float shapeMargin; //블락 마진 (겹침방지)

    public bool isCanMove;
    public bool isCanRotate;
    public bool isCanDrag;
    public bool isAttached;

    /// <summary>
    /// OnDestoryShape, OnUpdateShape, OnClickedShape and OnCheckingBoard are invoked without null
    /// checks, so they must be assigned again after ReleaseShape sets them to null.
    /// </summary>
    public Action<Shape, bool, bool> OnDestoryShape;
    public Action<Shape> OnUpdateShape;
    public Action<Shape> OnClickedShape;
    public Action OnCancelItemUse;
    public bool isUsingItem = false;
    public bool isDragging = false; //드래그중이면  top입니다.

    /// <summary>
    /// Indexed [column, row]; empty layout cells stay null. RotateShape replaces it with a rotated
    /// copy.
    /// </summary>
    public OnBoardBlock[,] blockArr { get; private set; } //블락 배열

    public ArrayLayout shapeArrLayout { get; private set; }

    private int blockArrIdx; //블락 배열 위치

    public int shapeID { get; private set; } //모양의 타입

    private float blockSize; //블락 한변의 길이

    //드래그중인 Shape 포지션 조정 및 보는 스크립트
    public Action<Shape> OnCheckingBoard = (_) => { };

    private Vector3 originalScale; //기본 크기 m0.6 l0.5 fe0.4

    /// <summary>
    /// Return target of CancelShape, set by ShowShape.
    /// </summary>
    public Vector2 originalLocalPos { get; private set; } //처음위치
    public bool isFingerDown { get; private set; } //손가락 닿음

    private DG.Tweening.Tweener moveTweener; //이동
    private Camera cam; //카메라 pos용

    private Coroutine pressDown_Co;
    /// <summary>
    /// Vertical lift applied while dragging; AcceptShape and RotateShape recompute it from the
    /// current row count.
    /// </summary>
    private float fingerShowHeight;
    private bool isTuto = false;

    /// <summary>
    /// The full block list passed to InitShape; SetDefaultColor walks all of it.
    /// </summary>
    private OnBoardBlock[] _onBoardBlocks;

    public List<Transform> blockTrsList { get; private set; }//List는 합체피버블럭에만 사용합니다.
    public List<OnBlockType> blockTypeList { get; private set; } //합체피버를 위해 블록 타입을 넣었습니다.
    private RectTransform canvasTrs;
    private Vector2 canvasSize;
    private Vector2 canvasScale;

    public Coroutine showRoutine;

    private Vector2 firstFingerPos;
    
    void Awake()
    {
        cam = Camera.main;
        blockTrsList = new List<Transform>();
        blockTypeList = new List<OnBlockType>();
        
        // Canvas size and scale are read once here; later canvas changes are not seen by
        // GetCurrMousePoint.
        canvasTrs = InGameController.Instance.canvas;
        canvasSize = InGameController.Instance.canvas.sizeDelta;
        canvasScale = InGameController.Instance.canvas.localScale;
    }
    
    public void InitShape(ArrayLayout shapeArr, int shapeID, OnBoardBlock[] blockPoolList, Sprite shapeSprite, bool isTuto = false)
    {
        this.shapeArrLayout = shapeArr;

        this.shapeID = shapeID;
        this.isTuto = isTuto;

        this._onBoardBlocks = blockPoolList;
        // Tutorial shapes keep whatever isCanRotate and isCanDrag already hold; only non-tutorial
        // init sets them true.
        if (!isTuto)
        {
            isCanRotate = true;
            isCanDrag = true;
        }

        blockTrsList.Clear();
        blockTypeList.Clear();
        
        isCanMove = true;
        blockArrIdx = 0;
        transform.rotation = new Quaternion(0,0,0,0);

        // The larger side picks the scale: e.g. a 5x1 layout gets 0.4, 4x2 gets 0.5, 3x3 gets 0.6.
        if (shapeArr.width >= 5 || shapeArr.height >= 5)
        {
            originalScale = new Vector3(0.4f, 0.4f, 0.4f);
        }
        else if (shapeArr.width >= 4 || shapeArr.height >= 4)
        {
            originalScale = new Vector3(0.5f, 0.5f, 0.5f);
        }
        else
        {
            originalScale = new Vector3(0.6f, 0.6f, 0.6f);
            
        }
        _graphic.localScale = originalScale; //Shape 사이즈 조정
        

        // With a null or empty list blockSize keeps its earlier value.
        if (blockPoolList != null && blockPoolList.Length > 0)
        {
            blockSize = blockPoolList[0].rectTrs.rect.width;
        }

        // blockArrIdx was reset above, so blocks are taken from the start of the list.
        AcceptShape(blockPoolList, shapeSprite);
        
        isAttached = false;
        isUsingItem = false;
        isDragging = false;
        
        // Kills any running views tween before resetting to the slot scale.
        views.DOKill();
        views.localScale = new Vector3(initSclae, initSclae, initSclae);
        
    }

 

    private void AcceptShape(OnBoardBlock[] blockPoolList, Sprite shapeSprite)
    {
        IntVec2 shapeSize = new IntVec2(shapeArrLayout.width, shapeArrLayout.height);
        Vector2 defaultLeftTopPos =  new Vector2(GameUtil.GetDivideStartPos(blockSize, shapeMargin, shapeSize.x), GameUtil.GetDivideStartPos(blockSize, shapeMargin, shapeSize.y, false));
        Vector2 spawnPos = defaultLeftTopPos;
        // For instance blockSize 100 and shapeMargin 10 give a step of 110 between neighbouring
        // block positions.
        float blockStep = blockSize + shapeMargin;

        blockArr = new OnBoardBlock[shapeSize.x , shapeSize.y];
        // Lifts the shape above the finger by the fixed margin plus 55% of its height. Example:
        // blockStep 100 and 3 rows give fingerMargin*100 + 165.
        fingerShowHeight = (fingerMargin * 100f) + (blockStep * (shapeSize.y * 0.55f));

        // Rows run top to bottom, lowering y one step each; the layout's rows and row arrays must
        // fit within height and width, or the blockArr write goes out of range.
        for (int y = 0; y < shapeArrLayout.rows.Length; y++)
        {
            ArrayLayout.rowData tmpRowData = shapeArrLayout.rows[y];
            spawnPos.x = defaultLeftTopPos.x;
            for (int x = 0; x < tmpRowData.row.Length; x++)
            {
                blockArr[x, y] = null; //생성 전에 일단 초기화.
                if (tmpRowData.row[x] == true)
                {
                    // Pool blocks are consumed in row-major order, one per true cell, so
                    // blockPoolList needs at least as many entries as true cells.
                    OnBoardBlock block = blockPoolList[blockArrIdx];
                    block.transform.SetParent(this.views);
                    block.transform.localPosition = spawnPos;
                    block.InitOnBoardBlock(this.shapeID,shapeSprite);
                    blockArrIdx++;
                    blockArr[x, y] = block;
                    blockTrsList.Add(block.transform);
                    blockTypeList.Add(block.blockType);
                }
                spawnPos.x += blockStep;
            }
            spawnPos.y -= blockStep;
        }
    }

    public IEnumerator ShowShape(Vector2 spawnLocalPos)
    {
        // Finishes any earlier move first so two tweens do not drive the position at once.
        CompleteTweener(moveTweener); 
        this.originalLocalPos = spawnLocalPos;
        moveTweener = this.transform.DOLocalMove(spawnLocalPos, 0.3f);  
        yield return moveTweener.WaitForCompletion();
        // Lets callers see that the show animation has ended.
        showRoutine = null;
    }
    public void ReleaseShape(DynamicOnBoardBlockPool blockPool = null)
    {
        // Cancels a pending item selection before its callback is dropped.
        OnCancelItemUse?.Invoke();
        OnCancelItemUse = null;
        OnCheckingBoard = null;
        OnDestoryShape = null;
        OnUpdateShape = null;
        CompleteTweener(moveTweener);

        // Without a pool only the callbacks and tween are cleared; blocks stay parented to this
        // shape.
        if (blockPool == null)
            return;
        for (int j = 0; j < blockArr.GetLength(1); j++)
        {
            for (int i = 0; i < blockArr.GetLength(0); i++)
            {
                if (blockArr[i, j] != null)
                {
                    // The default listRemove true also drops each block from the pool's record.
                    blockPool.PushBlock(blockArr[i, j]);
                }
            }
        }
    }

    public void SetActivate(bool isActivate, float fadeTime = 0.2f)
    {
        for (int j = 0; j < blockArr.GetLength(1); j++)
        {
            for (int i = 0; i < blockArr.GetLength(0); i++)
            {
                if (blockArr[i, j] != null)
                {
                    blockArr[i, j].ActivateBlock(isActivate, fadeTime, true);
                }
            }
        }
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        // Input is ignored while the show animation plays or movement is locked.
        if(Singleton<InGameController>.Instance.IsShowingAnimating)
            return;
        if (!isCanMove)
            return;
        
        // In item mode a press selects this shape and no drag starts.
        if (isUsingItem)
        {
            OnClickedShape(this);
            return;
        }

        // World-space press point, compared against later pointer positions to tell a drag from a
        // tap.
        firstFingerPos = (Vector2)this.cam.ScreenToWorldPoint(Input.mousePosition);
        isFingerDown = true;
        isDragging = false;
        
        // Without isCanDrag no coroutine runs, so the shape never lifts.
        if (isCanDrag == true)
            pressDown_Co = StartCoroutine(PressDownUpdate());
    }

    private void FingerStart(bool isUseItem = false)
    {
        if (isUseItem == true)
            return;
        
        // Moved last among siblings so it draws above the other shapes.
        transform.SetAsLastSibling();
        CompleteTweener(moveTweener);
        this.transform.DOComplete();
        views.DOScale(pressScale, 0.1f); //shape 키우는 애니메이션

        // Jumps directly to the pointer, raised by fingerShowHeight.
        transform.position = GetCurrMousePoint(new Vector2(0, fingerShowHeight));
        SetScaleBlockList(0.95f, 0.1f);

        isDragging = true; //손가락으로 들어올렸다.

        // Full size while dragging; CancelShape restores originalScale.
        _graphic.localScale = Vector3.one;
    }

    private IEnumerator PressDownUpdate()
    {
        while (isFingerDown == true && isDragging == false)
        {
            // Movement above 0.05 world units turns the press into a drag; smaller jitter keeps it
            // a press.
            float distance = GameUtil.GetVector2Distance(firstFingerPos, (Vector2)this.cam.ScreenToWorldPoint(Input.mousePosition));
            if (distance > 0.05f)
            {
                FingerStart();
            }
            yield return null;
        }

        // Runs until OnPointerUp stops the coroutine or clears isDragging.
        while (isDragging)
        {
            // Block sprites are reset each frame before OnUpdateShape re-evaluates the board
            // position.
            SetDefaultColor();
            CompleteTweener(moveTweener);
            transform.position = GetCurrMousePoint(new Vector2(0, fingerShowHeight)); //shape 마우스 따라다니기
            OnUpdateShape(this); //1. 충돌체크 2. 투명하게
            yield return null;
        }
    }

    //손가락이 없어지면 Shape는 보드를 침범하지 않음
    public void OnPointerUp(PointerEventData eventData)
    {
        if (isCanMove == false)
            return;
        
        if(!isFingerDown)
            return;
        
        if (isUsingItem)
        {
            return;
        }

        // Stopping the coroutine first keeps it from moving the shape after release.
        if (pressDown_Co != null)
            StopCoroutine(pressDown_Co);
        SetScaleBlockList(1f, 0.1f);
       

        if (isDragging)
        {
            // The board check runs before isAttached is read below, so the decision uses the state
            // after the drop check.
            OnCheckingBoard(this);
        }


        if (isAttached)
        {
            views.DOScale(1f, 0.1f);
            // Reports the drop with both flags false, unlike the item path.
            OnDestoryShape(this,false, false);
        }
        else if (isDragging)
        {
            // A drag that did not attach returns to its slot.
            CancelShape();
        }

        isFingerDown = false;
        isDragging = false;
    }

    public void CancelShape()
    {
        views.DOKill();
        views.localScale = new Vector3(initSclae,initSclae,initSclae);
        // Tweens back over 0.2s to the slot recorded by ShowShape.
        this.transform.DOLocalMove(this.originalLocalPos, 0.2f);
        _graphic.localScale = originalScale;
        isFingerDown = false;
        isDragging = false;
        
    }

    private void CompleteTweener(DG.Tweening.Tweener tween)
    {
        if (tween == null)
            return;
        
        if (tween.IsActive())
        {
            // Complete jumps an active tween to its end values; null or inactive tweens are
            // skipped.
            tween.Complete();
        }
    }

    //마우스 좌표 가져오기
    private Vector2 GetCurrMousePoint(Vector2 overPos = default(Vector2))
    {
        Vector2 viewportPoint = cam.ScreenToViewportPoint(Input.mousePosition); //기준 0.5, 0.5 기준, 0~1
        Vector2 tmpCanvasSize = new Vector2(canvasSize.x * canvasScale.x, canvasSize.y * canvasScale.y); //1080,1920
        // Example: canvas 1080x1920 at scale 0.01 gives a 10.8 by 19.2 area, and viewport (0.25,
        // 0.5) maps to (2.7, 9.6).
        Vector2 canvasPos = new Vector2(viewportPoint.x * tmpCanvasSize.x, viewportPoint.y * tmpCanvasSize.y); //540, 960 * (-0.5 ~ 0.5)
        
        // The offset is scaled the same way, so (0, 300) becomes (0, 3) and the result is (2.7,
        // 12.6).
        overPos = new Vector2(overPos.x * canvasScale.x , overPos.y * canvasScale.y);
        canvasPos += overPos;

        return canvasPos;
    }

    /// <summary>
    /// 블럭들 커지기
    /// </summary>
    private void SetScaleBlockList(float newScale, float time = 0.1f)
    {
        for (int i = 0; i < blockTrsList.Count; i++)
        {
            blockTrsList[i].DOScale(newScale, time);
        }
    }

    private void SetDefaultColor()
    {
        foreach (OnBoardBlock block in _onBoardBlocks)
        {
            block.SetDefaultSprite();
        }
    }

    public void RotateShape(bool isShow = true)
    {
        if (isShow == true)
        {
            this.transform.DOComplete();
        }
        blockArr = GameUtil.RotateToRightArray<OnBoardBlock>(blockArr);
        // shapeSize is read back from the rotated array so the lift uses its new row count.
        var shapeSize = new IntVec2(blockArr.GetLength(0), blockArr.GetLength(1));

        var blockStep = blockSize + shapeMargin;
        fingerShowHeight = (fingerMargin * 100f) + (blockStep * (shapeSize.y * 0.55f));

        if (isShow == true)
        {
            // Relative -90 on z adds to the current angle, so each call turns a further quarter;
            // with isShow false only blockArr and the lift change.
            this.transform.DORotate(new Vector3(0, 0, -90f), 0.3f).SetRelative(true);
        }
        if (this.isTuto == true)
        {
            // Counts rotations for the tutorial.
            InGameData.Instance.currTutoRotateCnt += 1;
        }
    }
}
}
