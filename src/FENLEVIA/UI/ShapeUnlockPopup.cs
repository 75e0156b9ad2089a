/*
 * Popup that shows the newly unlocked shape and closes itself 2.5 s after appearing. PreInit
 * caches the shape table. Init looks up InGameData.unlockShowShapeID in that table, builds blocks
 * for the shape through the generator and passes them, with the normal-block skin, to showShape.
 * Release returns those blocks to blockPool. ShowPopup starts the celebration particles before the
 * base show animation and then schedules the automatic close.
 */
using FENLEVIA.Base;
using FENLEVIA.Logic;
using FENLEVIA.Sdb;
using FENLEVIA.Util;
using System.Collections;
using UnityEngine;

namespace FENLEVIA.UI
{
    public class ShapeUnlockPopup : PopupBase
    {
        [SerializeField] private ShapeGenerator shapeGene;
        [SerializeField] private DynamicOnBoardBlockPool blockPool;
        [SerializeField] private Shape showShape;
        [SerializeField] private ParticleSystem[] congParticles;

        private TestDefaultSkinData defualtSkin;
        private ShapeData[] shapeDatas;

        private Coroutine waitCo;

        public override void PreInit()
        {
            base.PreInit();

            shapeDatas = SdbInstance<ShapeArray>.Get().shapes;
            defualtSkin = SdbInstance<TestDefaultSkinData>.Get();
        }
        
        public override void Init()
        {
            base.Init();

            int unlockShowShapeID = InGameData.Instance.unlockShowShapeID;

            // unlockShowShapeID is used directly as an array index, so it must lie within the
            // shapes array.
            ShapeData showShapeData = shapeDatas[unlockShowShapeID];
            OnBoardBlock[] showBlocks = shapeGene.GetBlocksByShape(showShapeData.shapeArr, null, true, OnBlockType.None);
            shapeGene.AllCancelShpaes();
            showShape.InitShape(showShapeData.shapeArr, showShapeData.shapeId ,showBlocks, Singleton<SkinManager>.Instance.GetBlockSkin(OnBlockType.NormalBlock, showShapeData.shapeId), false);
        }

        public override void Release()
        {
            base.Release();
            showShape.ReleaseShape(blockPool);
        }

        public override IEnumerator ShowPopup()
        {
            for(int i=0;i<congParticles.Length;i++)
            {
                congParticles[i].Play();
            }

            yield return base.ShowPopup();

            waitCo = RestartCo(waitCo, WaitForClose());
        }

        private IEnumerator WaitForClose()
        {
            yield return new WaitForSeconds(2.5f);

            OnPressedCloseButton();
        }
    }
}
